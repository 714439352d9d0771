using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// Holds a list of children. Touches and gestures are offered to the visible children in order
    /// until one takes them; input goes to every visible child.
    /// </summary>
    public class ListUIElement : UIElement
    {
        protected List<UIElement> children = new List<UIElement>();

        public virtual List<UIElement> Children
        {
            get { return children; }
        }

        /// <summary>
        /// Draws the last child first, so the first is drawn over the rest.
        /// </summary>
        public bool DrawInReverse { get; set; }

        protected override void DrawContents()
        {
            for (int i = 0; i < children.Count; i++)
            {
                children[DrawInReverse ? children.Count - 1 - i : i].Draw();
            }
        }

        public override bool HandleTouch(PixTouch touch)
        {
            foreach (UIElement child in children.ToArray())
            {
                if (child.Visible && child.HandleTouch(touch)) return true;
            }
            return false;
        }

        public override bool HandleGesture(PixGesture gesture)
        {
            foreach (UIElement child in children.ToArray())
            {
                if (child.Visible && child.HandleGesture(gesture)) return true;
            }
            return false;
        }

        /// <summary>
        /// A child added while input is handled first gets input on the next frame.
        /// </summary>
        public override void HandleInput(PixInputManager inputManager)
        {
            foreach (UIElement child in children.ToArray())
            {
                if (child.Visible) child.HandleInput(inputManager);
            }
        }

        /// <summary>
        /// A stack's size: its visible children end to end along the stack, and the largest across.
        /// </summary>
        protected void GetStackSize(bool vertical, out float width, out float height)
        {
            float along = 0, across = 0;
            foreach (UIElement child in children)
            {
                if (!child.Visible) continue;
                float childWidth, childHeight;
                child.GetSize(out childWidth, out childHeight);
                along += vertical ? childHeight : childWidth;
                across = Math.Max(across, vertical ? childWidth : childHeight);
            }
            width = vertical ? across : along;
            height = vertical ? along : across;
        }

        /// <summary>
        /// Lays the visible children end to end, each across the whole stack. The room left over is
        /// shared out among the greedy children; when there is too little, the last ones get less.
        /// </summary>
        protected void LayoutStack(bool vertical)
        {
            List<UIElement> visible = children.FindAll(child => child.Visible);
            float[] sizes = new float[visible.Count];
            float room = vertical ? contentLayout.Height : contentLayout.Width;
            float used = 0;
            int greedyCount = 0;
            for (int i = 0; i < visible.Count; i++)
            {
                float childWidth, childHeight;
                visible[i].GetSize(out childWidth, out childHeight);
                sizes[i] = vertical ? childHeight : childWidth;
                used += sizes[i];
                if (visible[i].Greedy) greedyCount++;
            }

            float position = 0;
            for (int i = 0; i < visible.Count; i++)
            {
                float size = sizes[i];
                if (visible[i].Greedy && room > used) size += (room - used) / greedyCount;
                size = Math.Max(0, Math.Min(size, room - position));

                Vector2 offset = contentLayout.Offset + (vertical ? new Vector2(0, position) : new Vector2(position, 0));
                visible[i].SetLayout(new UILayout(offset, vertical ? contentLayout.Width : size,
                                                  vertical ? size : contentLayout.Height, contentLayout.Alpha * alpha));
                position += size;
            }
        }
    }

    /// <summary>
    /// Children one above another, the first at the top.
    /// </summary>
    public class VerticalStack : ListUIElement
    {
        protected override void GetContentSize(out float width, out float height)
        {
            GetStackSize(true, out width, out height);
        }

        public override void UpdateContentLayout()
        {
            LayoutStack(true);
        }
    }

    /// <summary>
    /// Children side by side, the first at the left.
    /// </summary>
    public class HorizontalStack : ListUIElement
    {
        protected override void GetContentSize(out float width, out float height)
        {
            GetStackSize(false, out width, out height);
        }

        public override void UpdateContentLayout()
        {
            LayoutStack(false);
        }
    }
}
