using System;

namespace PixelEngine
{
    /// <summary>
    /// A TouchButton that has a textblock inside it.
    /// </summary>
    public class TextTouchButton : BorderedTouchButton
    {
        /// <summary>
        /// Default text padding applied when creating new buttons.
        /// </summary>
        public static float DefaultTextHorizontalPadding = 20;
        /// <summary>
        /// These statics are read in the constructor, so changing them affects only buttons created
        /// afterwards.
        /// </summary>
        public static float DefaultTextVerticalPadding = 20;

        /// <summary>
        /// Default text color
        /// </summary>
        public static PixColor DefaultTextColor = PixColor.White;

        /// <summary>
        /// Our text block object, always stored.
        /// </summary>
        private TextBlock textBlock;

        /// <summary>
        /// You can get/set the text after construction.
        /// </summary>
        public string Text
        {
            get { return textBlock.Text; }
            set { textBlock.Text = value; }
        }

        /// <summary>
        /// You can get/set the string used to size the text of this button.
        /// </summary>
        public String SizeToText
        {
            get { return textBlock.SizeToText; }
            set { textBlock.SizeToText = value; }
        }

        /// <summary>
        /// You can change the font of this button after construction.
        /// </summary>
        public PixFont Font
        {
            get { return textBlock.Font; }
            set { textBlock.Font = value; }
        }

        /// <summary>
        /// You can change the tint of the font after construction.
        /// </summary>
        public PixColor TextColor
        {
            get { return textBlock.TextColor; }
            set { textBlock.TextColor = value; }
        }

        /// <summary>
        /// Horizontal padding available due to text.
        /// </summary>
        public float TextHorizontalPadding
        {
            // The padding sits on the inner TextBlock, so it is space between the text and the
            // bordered patch around it.
            get { return textBlock.HorizontalPadding; }
            set { textBlock.HorizontalPadding = value; }
        }

        /// <summary>
        /// Vertical padding available due to text.
        /// </summary>
        public float TextVerticalPadding
        {
            get { return textBlock.VerticalPadding; }
            set { textBlock.VerticalPadding = value; }
        }

        /// <summary>
        /// Constructor uses the name as the button text.
        /// </summary>
        /// <param name="name"></param>
        public TextTouchButton(String name)
            : this(name, name)
        {
        }

        /// <summary>
        /// Constructor applies default paddings and alignment settings.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="text"></param>
        public TextTouchButton(String name, String text)
            : base(
            name,
            new TextBlock()
            {
                Text = text,
                HorizontalPadding = DefaultTextHorizontalPadding,
                HorizontalAlignment = EHorizontalAlignment.Center,
                VerticalPadding = DefaultTextVerticalPadding,
                VerticalAlignment = EVerticalAlignment.Center
            }
            )
        {
            // This relies on the base class placing the content inside a NinePatch that becomes
            // Child. The casts throw InvalidCastException if that nesting differs.
            textBlock = (TextBlock)((NinePatch)Child).Child;
            // The TextBlock starts with PixUI.DefaultTextColor. Setting the button default through
            // the property also pushes it into the PixText.
            TextColor = DefaultTextColor;
        }
    }
}
