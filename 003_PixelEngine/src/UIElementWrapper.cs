/*
 * Holds a single child inside a border of wrap sizes. The child's requested size plus the wraps
 * becomes the content size. SetLayout's call to UpdateContentLayout then places the child inside
 * the content layout less the wraps. Draw and input calls go on only to a set child, and input
 * only while that child is Visible.
 */
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// Holds one child, inset on each side by the wrap sizes that subclasses set for what they draw
    /// around it.
    /// </summary>
    public class UIElementWrapper : UIElement
    {
        protected float leftWrapWidth;
        protected float rightWrapWidth;
        protected float topWrapHeight;
        protected float bottomWrapHeight;

        public UIElement Child { get; set; }

        protected override void GetContentSize(out float width, out float height)
        {
            width = 0;
            height = 0;
            if (Child != null)
            {
                Child.GetSize(out width, out height);
            }
            // With a child asking 40 wide and wraps of 4 and 6, this gives 50; GetSize then adds
            // the wrapper's padding, or replaces the 50 when Width is set.
            width += leftWrapWidth + rightWrapWidth;
            height += topWrapHeight + bottomWrapHeight;
        }

        public override void UpdateContentLayout()
        {
            if (Child != null)
            {
                // Alphas multiply down the tree: a room alpha of 0.5 and a wrapper Alpha of 0.5
                // give the child 0.25.
                Child.SetLayout(new UILayout(contentLayout.Offset + new Vector2(leftWrapWidth, topWrapHeight),
                                             contentLayout.Width - leftWrapWidth - rightWrapWidth,
                                             contentLayout.Height - topWrapHeight - bottomWrapHeight,
                                             contentLayout.Alpha * alpha));
            }
        }

        protected override void DrawContents()
        {
            if (Child != null) Child.Draw();
        }

        public override bool HandleTouch(PixTouch touch)
        {
            return Child != null && Child.Visible && Child.HandleTouch(touch);
        }

        public override bool HandleGesture(PixGesture gesture)
        {
            return Child != null && Child.Visible && Child.HandleGesture(gesture);
        }

        public override void HandleInput(PixInputManager inputManager)
        {
            if (Child != null && Child.Visible) Child.HandleInput(inputManager);
        }
    }
}
