using System;

namespace PixelEngine
{
    /// <summary>
    /// A bordered touch button whose content is an ImageElement, centred inside default padding.
    /// </summary>
    public class ImageTouchButton : BorderedTouchButton
    {
        /// <summary>
        /// Default image padding applied when creating new buttons.
        /// </summary>
        public static float DefaultImageHorizontalPadding = 20;
        /// <summary>
        /// These are read only when a button is constructed, so changing them affects later buttons
        /// only.
        /// </summary>
        public static float DefaultImageVerticalPadding = 20;

        /// <summary>
        /// Our image element.
        /// </summary>
        private ImageElement imageElement;

        /// <summary>
        /// Property wrapper for the underlying image element...
        /// </summary>
        public PixImage Image
        {
            // The element is reached through the NinePatch on every access. If the inner child is
            // not an ImageElement, "as" yields null and this throws NullReferenceException.
            get { return (((NinePatch)Child).Child as ImageElement).Image; }
            set { (((NinePatch)Child).Child as ImageElement).Image = value; }
        }

        /// <summary>
        /// Property wrapper for the underlying image element...
        /// </summary>
        public PixColor Color
        {
            get { return (((NinePatch)Child).Child as ImageElement).Color; }
            set { (((NinePatch)Child).Child as ImageElement).Color = value; }
        }

        /// <summary>
        /// Horizontal padding available due to image.
        /// </summary>
        public float ImageHorizontalPadding
        {
            get { return imageElement.HorizontalPadding; }
            set { imageElement.HorizontalPadding = value; }
        }

        /// <summary>
        /// Vertical padding available due to image.
        /// </summary>
        public float ImageVerticalPadding
        {
            get { return imageElement.VerticalPadding; }
            set { imageElement.VerticalPadding = value; }
        }

        /// <summary>
        /// Constructor looks up the image by name.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="imageName"></param>
        public ImageTouchButton(String name, String imageName)
            : this(name, PixGame.Instance.GetImage(imageName))
        {
        }

        /// <summary>
        /// Constructor applies default paddings and alignment settings.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="image"></param>
        public ImageTouchButton(String name, PixImage image)
            : base(
            name, 
            new ImageElement()
            {
                Image = image,
                HorizontalPadding = DefaultImageHorizontalPadding,
                HorizontalAlignment = EHorizontalAlignment.Center,
                VerticalPadding = DefaultImageVerticalPadding,
                VerticalAlignment = EVerticalAlignment.Center
            }
            )
        {
            // Cached for the padding properties. This relies on the same NinePatch nesting as the
            // Image and Color wrappers.
            imageElement = (ImageElement)((NinePatch)Child).Child;
        }
    }
}
