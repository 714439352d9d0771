using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// A dock takes a list of UIElements and lays out each visible
    /// one over the whole of its own content layout.
    /// </summary>
    public class Dock : ListUIElement
    {
        /// <summary>
        /// Constructor stretches this element in both directions.
        /// </summary>
        public Dock()
        {
            // Both axes stretch, so a parent hands the dock its whole space and every visible
            // child shares that one rectangle.
            HorizontalAlignment = EHorizontalAlignment.Stretch;
            VerticalAlignment = EVerticalAlignment.Stretch;
        }

        /// <summary>
        /// Content size is the maximum width and height of all
        /// children.
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected override void GetContentSize(out float width, out float height)
        {
            // Starting at zero makes an empty dock report a zero content size. Every child is
            // measured here, visible or not.
            width = 0;
            height = 0;

            float childWidth;
            float childHeight;

            foreach (UIElement element in children)
            {
                element.GetSize(out childWidth, out childHeight);

                if (childHeight > height)
                    height = childHeight;

                if (childWidth > width)
                    width = childWidth;
            }
        }

        /// <summary>
        /// Updates the layout of visible children, giving each the
        /// full content layout.
        /// </summary>
        public override void UpdateContentLayout()
        {
            foreach (UIElement element in children)
            {
                if (element.Visible)
                {
                    // Each visible child gets the same offset and size, and the alphas multiply:
                    // content alpha 0.5 with own alpha 0.8 gives 0.4. Hidden children keep
                    // whatever layout they had before.
                    element.SetLayout(new UILayout(ContentLayout.Offset, ContentLayout.Width, ContentLayout.Height, ContentLayout.Alpha * alpha));
                }
            }
        }
    }
}
