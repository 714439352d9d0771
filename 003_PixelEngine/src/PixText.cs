/*
 * Draws one line of text through a scene at its depth and measures it with its font. The text is
 * kept in a single StringBuilder that is rewritten on each set and passed directly to the draw and
 * measure calls. The font and the scene are looked up each time they are used, falling back to the
 * game's default font and current scene.
 */
using System.Text;

namespace PixelEngine
{
    /// <summary>
    /// A line of text with its top left corner at X, Y, in the game's default font unless another
    /// is set.
    /// </summary>
    public class PixText : PixObject
    {
        private PixFont font;
        private PixScene scene;
        private StringBuilder text = new StringBuilder();

        public float X { get; set; }
        public float Y { get; set; }
        public PixColor Color { get; set; }
        public float Scale { get; set; }
        public bool DrawAbsolute { get; set; }

        public string Text
        {
            // Builds a new string on each read.
            get { return text.ToString(); }
            set
            {
                text.Clear();
                // Appending null adds nothing, so setting Text to null leaves it empty.
                text.Append(value);
            }
        }

        public PixFont Font
        {
            // With no font set, changing the game's default font later also changes this text's
            // font and measured size.
            get { return font ?? PixGame.Instance.DefaultFont; }
            set { font = value; }
        }

        public float Width
        {
            get
            {
                float width, height;
                // Width and Height each measure the whole text at the current scale on every read.
                Font.MeasureString(text, Scale, out width, out height);
                return width;
            }
        }

        public float Height
        {
            get
            {
                float width, height;
                Font.MeasureString(text, Scale, out width, out height);
                return height;
            }
        }

        public PixText()
        {
            Color = PixColor.White;
            Scale = 1f;
        }

        public void SetScene(PixScene scene)
        {
            this.scene = scene;
        }

        public override void Draw()
        {
            // The scene is chosen at draw time, so a text with no scene follows whichever scene is
            // current.
            PixScene drawScene = scene ?? PixGame.Instance.Scene;
            if (DrawAbsolute)
            {
                drawScene.DrawTextAbsolute(text, Font, X, Y, Depth, Color, Scale);
            }
            else
            {
                drawScene.DrawText(text, Font, X, Y, Depth, Color, Scale);
            }
        }
    }
}
