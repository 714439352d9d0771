/*
 * Draws one image at its natural size at the top-left of the content layout, tinted by Color, and
 * then calls the base wrapper's drawing; layout sizes the content from the image's own width and
 * height.
 */
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    public class ImageWrapper : UIElementWrapper
    {
        private PixImage image;
        private Rectangle drawRectangle;

        private PixColor color;
		public PixColor Color
		{
			get { 
                return color; 
            }
			set { color = value; }
		}

        public ImageWrapper(PixImage image)
        {
            this.image = image;
            Color = PixColor.White;
        }

        protected override void GetContentSize(out float width, out float height)
        {
            width = image.Width;
            height = image.Height;
        }

        protected override void DrawContents()
        {
            float depth = 0.5f;
            PixGame.Instance.UIScene.DrawImageAbsolute(image, ContentLayout.Offset.X, ContentLayout.Offset.Y, depth, Color);

            base.DrawContents();
        }
    }
}
