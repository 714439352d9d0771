using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// An image drawn with its top left corner at X, Y: under the camera, or in screen pixels when
    /// DrawAbsolute is set.
    /// </summary>
    public class PixDrawable : PixObject
    {
        private PixImage image;
        private PixScene scene;

        public float X { get; set; }
        public float Y { get; set; }
        public PixColor Color { get; set; }
        public float Scale { get; set; }
        public bool DrawAbsolute { get; set; }

        /// <summary>
        /// The part of the image drawn; setting the image resets it to the whole image.
        /// </summary>
        public Rectangle SrcRectangle { get; set; }

        public PixImage Image
        {
            get { return image; }
            set
            {
                image = value;
                SrcRectangle = image == null ? Rectangle.Empty : new Rectangle(0, 0, image.Width, image.Height);
            }
        }

        public float Width
        {
            get { return SrcRectangle.Width * Scale; }
        }

        public float Height
        {
            get { return SrcRectangle.Height * Scale; }
        }

        public PixDrawable()
        {
            Color = PixColor.White;
            Scale = 1f;
        }

        /// <summary>
        /// The scene this draws through; without one it draws through the game's current scene.
        /// </summary>
        public void SetScene(PixScene scene)
        {
            this.scene = scene;
        }

        public override void Draw()
        {
            DrawAt(X, Y);
        }

        protected void DrawAt(float x, float y)
        {
            if (image == null) return;

            PixScene drawScene = scene ?? PixGame.Instance.Scene;
            Rectangle srcRectangle = SrcRectangle;
            if (DrawAbsolute)
            {
                drawScene.DrawImageAbsolute(image, x, y, Depth, ref srcRectangle, Color, Scale);
            }
            else
            {
                drawScene.DrawImage(image, x, y, Depth, ref srcRectangle, Color, Scale);
            }
        }
    }

    /// <summary>
    /// A drawable centred on its position. The image may be null, and then nothing is drawn.
    /// </summary>
    public class PixSprite : PixDrawable
    {
        public override void Draw()
        {
            DrawAt(X - Width / 2, Y - Height / 2);
        }
    }
}
