namespace PixelEngine
{
    /// <summary>
    /// A button pressed by touch: a touch released on it counts as its name being clicked, for one
    /// frame, through the input manager. Gestures made on it are its own.
    /// </summary>
    public class TouchButton : UIElementWrapper
    {
        private bool pressed;

        public string Name { get; private set; }

        public bool Pressed
        {
            get { return pressed; }
            private set
            {
                if (pressed == value) return;
                pressed = value;
                PressedChanged();
            }
        }

        public TouchButton(string name)
        {
            Name = name;
        }

        protected virtual void PressedChanged()
        {
        }

        public override bool HandleTouch(PixTouch touch)
        {
            if (!Contains(touch.Position))
            {
                Pressed = false;
                return false;
            }

            if (touch.TouchState == EPixTouchState.Released)
            {
                if (Pressed) PixGameBase.InputManager.AddPressed(Name);
                Pressed = false;
            }
            else if (touch.TouchState != EPixTouchState.Invalid)
            {
                Pressed = true;
            }
            return true;
        }

        public override bool HandleGesture(PixGesture gesture)
        {
            return Contains(gesture.Position);
        }
    }

    /// <summary>
    /// A touch button drawn as the default nine-patch around its content, pressed or not.
    /// </summary>
    public class BorderedTouchButton : TouchButton
    {
        public BorderedTouchButton(string name, UIElement content)
            : base(name)
        {
            Child = new NinePatch(PixUI.DefaultUnpressedNinePatch) { Child = content };
        }

        protected override void PressedChanged()
        {
            base.PressedChanged();
            ((NinePatch)Child).Image = Pressed ? PixUI.DefaultPressedNinePatch : PixUI.DefaultUnpressedNinePatch;
        }
    }

    /// <summary>
    /// A button for a named input: the image of the game pad button that gives that input, then the
    /// text. Touching it gives the input too.
    /// </summary>
    public class DialogButton : BorderedTouchButton
    {
        public DialogButton(string input, string text)
            : base(input, new HorizontalStack()
            {
                Children =
                {
                    new ImageElement(PixGameBase.InputManager.GetInputImage(input)) { VerticalAlignment = EVerticalAlignment.Center },
                    new TextBlock(text) { VerticalAlignment = EVerticalAlignment.Center }
                }
            })
        {
        }
    }
}
