using System;
using System.Text;
using Microsoft.Xna.Framework;
using Sce.PlayStation.Core;

namespace PixelEngine
{
    /// <summary>
	/// A UIElement that draws text. Font can be tinted.
	/// </summary>
	public class TextBlock : UIElement 
	{
        /// <summary>
        /// The string we are drawing.
        /// </summary>
        protected PixText text;

        /// <summary>
        /// If set, guarantees the text block is at least the size
        /// this string would imply. Useful for keeping text elements
        /// consistent in size.
        /// </summary>
        protected String sizeToText;

        /// <summary>
        /// The color of our text 
        /// </summary>
        protected PixColor baseColor;

        /// <summary>
        /// Cached text dimensions.
        /// </summary>
        protected float textWidth;
        /// <summary>
        /// Holds the sizing string's measurement while SizeToText is set, otherwise the drawn
        /// text's measurement.
        /// </summary>
        protected float textHeight;

        /// <summary>
        /// Property wrapper for text.
        /// </summary>	
        public String Text
        {
            get { return text.Text; }
            set 
            {
                text.Text = value;
                // While a sizing string is set, a new text leaves the cached size alone, so the
                // block keeps the size of the sizing string.
                if (sizeToText == null)
                    CalculateTextSize();
            }
        }

        /// <summary>
        /// Get the PixText we draw with.
        /// </summary>
        public PixText PixText
        {
            get {return text;}
        }

        /// <summary>
        /// Get/set the string used to size this text block.
        /// </summary>
        public String SizeToText
        {
            get { return sizeToText; }
            set 
            {
                sizeToText = value;
                // Clearing the sizing string goes back to measuring the drawn text. Setting one
                // measures it with the font current at this moment. Later Font or FontScale
                // changes go through CalculateTextSize, which keeps this size while a sizing
                // string is set.
                if (value == null)
                    CalculateTextSize();
                else
                    Font.MeasureString(new StringBuilder(SizeToText), out textWidth, out textHeight);
            }
        }
        /// <summary>
        /// Property wrapper to the base color value.
        /// </summary>
        public PixColor TextColor
        {
            get { return baseColor; }
            set 
            {
                baseColor = value;
                UpdateTextColor();
            }
        }

        /// <summary>
        /// Property wrapper for font, just sets the font of our
        /// textblock.
        /// </summary>
        public PixFont Font
        {
            get { return text.Font; }
            set 
            {
                text.Font = value;
                CalculateTextSize();
            }
        }

        /// <summary>
        /// Property wrapper, returns scale of text.
        /// </summary>
        public float FontScale
        {
            get { return text.Scale; }
            set 
            { 
                text.Scale = value;
                CalculateTextSize();
            }
        }

		/// <summary>
		/// Constructor does some simple setup.
		/// </summary>
		public TextBlock()
		{
            baseColor = PixUI.DefaultTextColor;
            text = new PixText { DrawAbsolute = true };
            // Reads the global game instance, so one must exist before any TextBlock is built.
            text.SetScene(PixGame.Instance.UIScene);
		}

        /// <summary>
        /// Construct with a text string already.
        /// </summary>
        /// <param name="text"></param>
        public TextBlock(String text)
            : this()
        {
            this.text.Text = text;
            // The default constructor measures nothing, so the initial text is measured here.
            CalculateTextSize();
        }

        /// <summary>
        /// Override so we can update our text color when size changes.
        /// </summary>
        public override void UpdateContentLayout()
        {
            base.UpdateContentLayout();
            // A layout change can move the text and change the inherited alpha, so both are pushed
            // to the PixText after the base layout runs.
            UpdateTextColor();
        }

        /// <summary>
        /// Whenever font, size or layout changes, update our text draw settings
        /// </summary>
        private void UpdateTextColor()
        {
            // Only alpha is scaled and RGB passes through. Base alpha 200 with content alpha 0.5
            // gives 100. This method also sets the text position.
            text.Color = new PixColor(baseColor.R, baseColor.G, baseColor.B, (int)(baseColor.A * ContentLayout.Alpha));
            text.X = ContentLayout.Offset.X;
            text.Y = ContentLayout.Offset.Y;
        }

        /// <summary>
        /// Just renders our text.
        /// </summary>
        protected override void DrawContents()
        {
            text.Draw();
        }

        /// <summary>
        /// If text has been sized, we use the sizing text, otherwise
        /// return the size of the string we're drawing (minus any formatting control chars.)
        /// </summary>
        /// <returns></returns>
        protected override void GetContentSize(out float width, out float height)
        {
            width = textWidth;
            height = textHeight;
        }

        /// <summary>
        /// Updates text dimensions. This can be called externally if you want,
        /// but the element does not check during update to see if drawn text
        /// has changed. Text is expensive to measure (although quicker in a 
        /// monospaced font) so only call this function when the text has actually
        /// changed.
        /// </summary>
        public void CalculateTextSize()
        {
            // A sizing string fixes the size, so the values measured in the SizeToText setter
            // stay.
            if (SizeToText != null)
                return;

            textWidth = text.Width;
            textHeight = text.Height;
        }
    }
}
