/*
 * Draws a frame that scales to any size from one image. The image is split into a 3 by 3 grid, and
 * only the edges and the centre stretch to fit the layout; the child is then drawn over it.
 * Setting Image also sets the insets that keep the child inside the corners.
 */
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// An image stretched around its child: cut in thirds each way, the corners keep their size,
    /// the edges stretch along their length and the middle both ways. The child sits inside the
    /// corners.
    /// </summary>
    public class NinePatch : UIElementWrapper
    {
        private PixImage image;

        public PixImage Image
        {
            get { return image; }
            set
            {
                image = value;
                // Each inset is a third of the image's size, by integer division, so a 30 by 30
                // image gives 10 on every side.
                leftWrapWidth = rightWrapWidth = image.Width / 3;
                topWrapHeight = bottomWrapHeight = image.Height / 3;
            }
        }

        public NinePatch(PixImage image)
        {
            Image = image;
        }

        protected override void DrawContents()
        {
            // Source cuts: a 31-wide image gives {0, 10, 21, 31}, so the middle third takes any
            // remainder.
            int[] srcX = { 0, image.Width / 3, image.Width - image.Width / 3, image.Width };
            int[] srcY = { 0, image.Height / 3, image.Height - image.Height / 3, image.Height };
            int left = (int)contentLayout.Offset.X, top = (int)contentLayout.Offset.Y;
            int right = left + (int)contentLayout.Width, bottom = top + (int)contentLayout.Height;
            // Corners keep their source size. A 200-wide layout at x 100 with a 30-wide image
            // gives {100, 110, 290, 300}, so the middle column stretches from 10 to 180 pixels.
            int[] destX = { left, left + srcX[1], right - srcX[1], right };
            int[] destY = { top, top + srcY[1], bottom - srcY[1], bottom };
            // The tint is white, so the image keeps its colours, scaled by the layout's alpha and
            // the element's own alpha.
            PixColor color = PixColor.White * (contentLayout.Alpha * alpha);

            for (int column = 0; column < 3; column++)
            {
                for (int row = 0; row < 3; row++)
                {
                    Rectangle src = new Rectangle(srcX[column], srcY[row], srcX[column + 1] - srcX[column], srcY[row + 1] - srcY[row]);
                    Rectangle dest = new Rectangle(destX[column], destY[row], destX[column + 1] - destX[column], destY[row + 1] - destY[row]);
                    PixGame.Instance.UIScene.DrawImageAbsolute(image, 0.5f, ref src, ref dest, color);
                }
            }

            // The child is drawn after the nine pieces, so it appears over them.
            base.DrawContents();
        }
    }
}
