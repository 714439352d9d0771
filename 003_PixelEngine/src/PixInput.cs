using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// A named input that is down or up, read through the input manager each frame.
    /// </summary>
    public interface IInputMapping
    {
        bool IsDown(PixInputManager inputManager);
        bool WasPressed(PixInputManager inputManager);
        bool WasReleased(PixInputManager inputManager);
    }

    /// <summary>
    /// A named direction from -1 to 1.
    /// </summary>
    public interface IInputAxis
    {
        float GetValue(PixInputManager inputManager);
    }

    /// <summary>
    /// Which analog stick.
    /// </summary>
    public enum EGamePad
    {
        Left,
        Right
    }

    public enum EGamePadAxis
    {
        LeftRight,
        UpDown
    }

    public enum EPixTouchState
    {
        Invalid,
        Pressed,
        Moved,
        Held,
        Released
    }

    public enum EPixGestureType
    {
        Tap,
        DoubleTap,
        Hold,
        Drag,
        Flick,
        Pinch
    }

    /// <summary>
    /// A gesture made of touches; a pinch also has a second touch.
    /// </summary>
    public struct PixGesture
    {
        public EPixGestureType GestureType;
        public Vector2 Position;
        public Vector2 Delta;
        public int TouchID;
        public Vector2 Position2;
        public Vector2 Delta2;
        public int TouchID2;
    }

    /// <summary>
    /// What the input manager tracks of one touch from its press to its release.
    /// </summary>
    public struct PixTouchStatus
    {
        public Vector2 StartPosition;
        public Vector2 LastPosition;
        public Vector2 LastDelta;
        public float LastSecondsElapsed;
        public float TotalSecondsElapsed;
        public int NumSamples;
        public Vector2 Velocity;
        public Vector2 PositionOfLastVelocitySample;
        public float SecondsSinceLastVelocitySample;
        public bool Moved;
    }

    /// <summary>
    /// The last positions of the two touches of a pinch.
    /// </summary>
    public struct PixMultiTouchStatus
    {
        public Vector2 LastPosition;
        public Vector2 LastPosition2;
    }
}
