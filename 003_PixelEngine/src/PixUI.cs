using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// The user interface: a root element laid out over the screen, and a stack of elements that
    /// take input in its place, the newest popup on top. Touches, gestures and input go to that
    /// newest element, else to the root.
    /// </summary>
    public class PixUI
    {
        public static PixImage DefaultPressedNinePatch;
        public static PixImage DefaultUnpressedNinePatch;
        public static PixColor DefaultTextColor = PixColor.White;

        private UIElement rootUIElement;
        private Stack<UIElement> activeInputElements = new Stack<UIElement>();
        private float x;
        private float y;

        public float Width { get; set; }
        public float Height { get; set; }
        public bool NeedLayoutUpdate { get; set; }

        public UIElement RootUIElement
        {
            get { return rootUIElement; }
            set
            {
                rootUIElement = value;
                NeedLayoutUpdate = true;
            }
        }

        public PixUI(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            Width = width;
            Height = height;
        }

        private UIElement ActiveInputElement
        {
            get { return activeInputElements.Count > 0 ? activeInputElements.Peek() : rootUIElement; }
        }

        public void PushActiveInputElement(UIElement element)
        {
            activeInputElements.Push(element);
        }

        public void PopActiveInputElement()
        {
            activeInputElements.Pop();
        }

        public void HandleTouch(PixTouch touch)
        {
            UIElement active = ActiveInputElement;
            if (active != null && active.Visible) active.HandleTouch(touch);
        }

        public void HandleGesture(PixGesture gesture)
        {
            UIElement active = ActiveInputElement;
            if (active != null && active.Visible) active.HandleGesture(gesture);
        }

        /// <summary>
        /// Lays the root out when something asked for it, then hands the frame's input on.
        /// </summary>
        public void Update(float secondsElapsed)
        {
            if (rootUIElement == null) return;

            if (NeedLayoutUpdate)
            {
                NeedLayoutUpdate = false;
                rootUIElement.SetLayout(new UILayout(new Vector2(x, y), Width, Height, 1f));
            }

            UIElement active = ActiveInputElement;
            if (active.Visible) active.HandleInput(PixGameBase.InputManager);
        }

        public void Draw()
        {
            if (rootUIElement != null) rootUIElement.Draw();
        }
    }
}
