using PixelEngine;
using Microsoft.Xna.Framework;
using Sce.PlayStation.Core.Input;

namespace PixelEngine
{
    /// <summary>
    /// A struct representing a single touch.
    /// </summary>
    public struct PixTouch
    {
        /// <summary>
        /// The position of the touch.
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// The state of the touch.
        /// </summary>
        public EPixTouchState TouchState;

        /// <summary>
        /// The touch ID.
        /// </summary>
        public int TouchID;


        /// <summary>
        /// Change the PSM touch's position to map to the game's coordinate space.
        /// </summary>
        /// <returns>The touch struct.</returns>
        /// <param name="psmTouch">The PSM touch data.</param>
        public static PixTouch FromPSMTouch(TouchData psmTouch)
        {
            // Statuses not listed in the switch stay Invalid.
            EPixTouchState touchState = EPixTouchState.Invalid;

            switch (psmTouch.Status)
            {
                case TouchStatus.Canceled:
                    touchState = EPixTouchState.Invalid;
                    break;
                case TouchStatus.Down:
                    touchState = EPixTouchState.Pressed;
                    break;
                case TouchStatus.Move:
                    touchState = EPixTouchState.Moved;
                    break;
                case TouchStatus.None:
                    // TouchStatus.None is treated as a finger still down without movement.
                    touchState = EPixTouchState.Held;
                    break;
                case TouchStatus.Up:
                    touchState = EPixTouchState.Released;
                    break;
            }

            // PSM reports positions centred on zero, from -0.5 to 0.5. Adding 0.5 shifts them to 0
            // to 1 before scaling, so -0.5 maps to 0 and 0.5 maps to the full screen width or
            // height.
            Vector2 position = new Vector2((psmTouch.X + 0.5f) * PixGame.Instance.ScreenWidth, (psmTouch.Y + 0.5f) * PixGame.Instance.ScreenHeight);

            return new PixTouch() { Position = position, TouchState = touchState, TouchID = psmTouch.ID };
        }
    }
}
