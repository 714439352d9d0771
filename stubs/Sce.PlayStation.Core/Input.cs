// Stand-in for the PlayStation Mobile SDK's input (Sce.PlayStation.Core.Input): the game pad and
// the touch screen report what the input lines asked for this frame (see InputLines).
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core.Environment;

namespace Sce.PlayStation.Core.Input
{
    [Flags]
    public enum GamePadButtons
    {
        Left = 1 << 0,
        Up = 1 << 1,
        Right = 1 << 2,
        Down = 1 << 3,
        Square = 1 << 4,
        Cross = 1 << 5,
        Circle = 1 << 6,
        Triangle = 1 << 7,
        L = 1 << 8,
        R = 1 << 9,
        Start = 1 << 10,
        Select = 1 << 11
    }

    public struct GamePadData
    {
        public GamePadButtons Buttons;
        public GamePadButtons ButtonsPrev;
        public float AnalogLeftX;
        public float AnalogLeftY;
        public float AnalogRightX;
        public float AnalogRightY;
    }

    public static class GamePad
    {
        public static GamePadData GetData(int deviceIndex)
        {
            return InputLines.GamePadData;
        }
    }

    public enum TouchStatus { None, Down, Up, Move, Canceled }

    /// <summary>
    /// X and Y run from -0.5 to 0.5 across the screen.
    /// </summary>
    public struct TouchData
    {
        public int ID;
        public TouchStatus Status;
        public float X;
        public float Y;
    }

    public static class Touch
    {
        public static List<TouchData> GetData(int deviceIndex)
        {
            return new List<TouchData>(InputLines.Touches);
        }
    }
}
