using System;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    public enum EHorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public enum EVerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }

    /// <summary>
    /// A rectangle in screen pixels and the alpha inherited with it.
    /// </summary>
    public struct UILayout
    {
        public Vector2 Offset;
        public float Width;
        public float Height;
        public float Alpha;

        public UILayout(Vector2 offset, float width, float height, float alpha)
        {
            Offset = offset;
            Width = width;
            Height = height;
            Alpha = alpha;
        }
    }

    /// <summary>
    /// A piece of the user interface. Its parent hands it a layout, the room it may use; it takes
    /// its own size there (content plus padding, or Width and Height when set, never more than
    /// the room) placed by its alignments, or all of the room where it stretches. Its content
    /// layout is that rectangle less the padding.
    /// </summary>
    public class UIElement
    {
        protected UILayout layout;
        protected UILayout contentLayout;
        protected float alpha = 1f;

        public EHorizontalAlignment HorizontalAlignment { get; set; }
        public EVerticalAlignment VerticalAlignment { get; set; }
        public float HorizontalPadding { get; set; }
        public float VerticalPadding { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public bool Visible { get; set; }

        /// <summary>
        /// A greedy element in a stack takes a share of the room the others leave.
        /// </summary>
        public bool Greedy { get; set; }

        /// <summary>
        /// Fills the element's rectangle behind its content; transparent draws nothing.
        /// </summary>
        public PixColor BackgroundColor { get; set; }

        public virtual float Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }

        public UILayout ContentLayout
        {
            get { return contentLayout; }
        }

        public UIElement()
        {
            Visible = true;
            BackgroundColor = PixColor.Transparent;
        }

        public void SetLayout(UILayout room)
        {
            float width, height;
            GetSize(out width, out height);

            float x = room.Offset.X;
            float y = room.Offset.Y;
            width = HorizontalAlignment == EHorizontalAlignment.Stretch ? room.Width : Math.Min(width, room.Width);
            height = VerticalAlignment == EVerticalAlignment.Stretch ? room.Height : Math.Min(height, room.Height);

            if (HorizontalAlignment == EHorizontalAlignment.Center) x += (room.Width - width) / 2;
            else if (HorizontalAlignment == EHorizontalAlignment.Right) x += room.Width - width;
            if (VerticalAlignment == EVerticalAlignment.Center) y += (room.Height - height) / 2;
            else if (VerticalAlignment == EVerticalAlignment.Bottom) y += room.Height - height;

            layout = new UILayout(new Vector2(x, y), width, height, room.Alpha);
            contentLayout = new UILayout(new Vector2(x + HorizontalPadding, y + VerticalPadding),
                                         width - 2 * HorizontalPadding, height - 2 * VerticalPadding, room.Alpha);
            UpdateContentLayout();
        }

        /// <summary>
        /// The size the element asks for, padding included.
        /// </summary>
        public void GetSize(out float width, out float height)
        {
            GetContentSize(out width, out height);
            if (Width > 0) width = Width;
            if (Height > 0) height = Height;
            width += 2 * HorizontalPadding;
            height += 2 * VerticalPadding;
        }

        protected virtual void GetContentSize(out float width, out float height)
        {
            width = 0;
            height = 0;
        }

        public virtual void UpdateContentLayout()
        {
        }

        protected virtual void DrawContents()
        {
        }

        public void Draw()
        {
            if (!Visible) return;

            if (BackgroundColor.A > 0)
            {
                Rectangle rectangle = new Rectangle((int)layout.Offset.X, (int)layout.Offset.Y, (int)layout.Width, (int)layout.Height);
                PixGame.Instance.UIScene.DrawImageAbsolute(PixGame.Instance.SingleWhitePixelImage, 0.5f, ref rectangle, BackgroundColor * (layout.Alpha * alpha));
            }

            DrawContents();
        }

        /// <summary>
        /// Returns whether the element took the touch, so no other element gets it.
        /// </summary>
        public virtual bool HandleTouch(PixTouch touch)
        {
            return false;
        }

        public virtual bool HandleGesture(PixGesture gesture)
        {
            return false;
        }

        public virtual void HandleInput(PixInputManager inputManager)
        {
        }

        /// <summary>
        /// Whether a screen position lies on the element.
        /// </summary>
        protected bool Contains(Vector2 position)
        {
            return position.X >= layout.Offset.X && position.X < layout.Offset.X + layout.Width
                && position.Y >= layout.Offset.Y && position.Y < layout.Offset.Y + layout.Height;
        }
    }
}
