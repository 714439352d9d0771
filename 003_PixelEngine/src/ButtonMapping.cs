using Sce.PlayStation.Core.Input;

namespace PixelEngine
{

    /// <summary>
    /// Represents a button mapping composed of one or more buttons being pressed.
    /// </summary>
    public class ButtonMapping : IInputMapping
    {
        /// <summary>
        /// The buttons that are used in this input.
        /// </summary>
        private GamePadButtons[] buttons;

        /// <summary>
        /// Gets the list of buttons backing the mapping.
        /// </summary>
        /// <value>The buttons.</value>
        public GamePadButtons[] Buttons
        {
            // Returns the internal array itself, not a copy. GetInputImage reads element 0 of it.
            get { return buttons; }
        }


        /// <summary>
        /// Determines whether this input is currently active.
        /// </summary>
        /// <param name="inputManager">Input manager.</param>
        public bool IsDown(PixInputManager inputManager)
        {
            // Any single listed button being down makes the whole mapping active, so the buttons
            // act as alternatives (OR), not a chord.
            for (int i = 0; i < buttons.Length; i++)
            {
                // The two frames of button state come from GamePadData.Buttons and ButtonsPrev, so
                // edges are measured against the previous poll.
                if ((inputManager.GamePadData.Buttons & buttons[i]) != 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Determines whether this input transitioned from up to down.
        /// </summary>
        /// <param name="inputManager">Input manager.</param>
        public bool WasPressed(PixInputManager inputManager)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                // Pressed means down now and up in the previous poll, for at least one of the
                // buttons.
                if ((inputManager.GamePadData.Buttons & buttons[i]) != 0 && (inputManager.GamePadData.ButtonsPrev & buttons[i]) == 0) return true;
            }
            return false;
        }


        /// <summary>
        /// Determines whether this input transitioned from down to up.
        /// </summary>
        /// <param name="inputManager">Input manager.</param>
        public bool WasReleased(PixInputManager inputManager)
        {
            for (int i = 0; i < buttons.Length; i++)
            {
                // Released means up now and down in the previous poll, for at least one of the
                // buttons.
                if ((inputManager.GamePadData.Buttons & buttons[i]) == 0 && (inputManager.GamePadData.ButtonsPrev & buttons[i]) != 0) return true;
            }
            return false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelEngine.ButtonMapping"/> class.
        /// </summary>
        /// <param name="buttons">A list of buttons that together constitute the mapping.</param>
        public ButtonMapping(params GamePadButtons[] buttons) { this.buttons = buttons; }

    }
}
