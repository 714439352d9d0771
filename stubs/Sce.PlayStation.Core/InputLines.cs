// Part of the stand-in for the PlayStation Mobile SDK: the input lines that stand for the Vita's
// buttons and touch screen. Lines come from standard input and from Send; each frame
// (SystemEvents.CheckEvents) plays the next frame of the current line:
//   a button name (Cross, Circle, Triangle, Square, Up, Down, Left, Right, L, R, Start, Select)
//     presses it for one frame;
//   tap X Y, hold X Y (held past one second), drag X1 Y1 X2 Y2 touch the screen in pixels;
//   wait SECONDS lets that many seconds of frames pass with nothing pressed;
//   quit closes the program as the system would.
// While a text input dialog is open, the next line is its text (cancel cancels it).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Sce.PlayStation.Core.Input;

namespace Sce.PlayStation.Core.Environment
{
    public static class InputLines
    {
        const int ScreenWidth = 960, ScreenHeight = 544;
        const int HoldFrames = 72, DragFrames = 10, FramesPerSecond = 60;

        struct Frame
        {
            public GamePadButtons Buttons;
            public TouchData[] Touches;
        }

        static ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
        static Queue<Frame> frames = new Queue<Frame>();
        static TextInputDialog dialog;
        static int touchID;

        internal static GamePadData GamePadData;
        internal static TouchData[] Touches = new TouchData[0];

        static InputLines()
        {
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) Send(line);
            });
            reader.IsBackground = true;
            reader.Start();
        }

        /// <summary>
        /// Queues one input line, as if typed at the terminal.
        /// </summary>
        public static void Send(string line)
        {
            lines.Enqueue(line);
        }

        /// <summary>
        /// True once every line sent has been played out.
        /// </summary>
        public static bool Idle
        {
            get { return lines.IsEmpty && frames.Count == 0; }
        }

        internal static void OpenDialog(TextInputDialog textInputDialog)
        {
            dialog = textInputDialog;
        }

        internal static void NextFrame()
        {
            string line;
            if (dialog != null)
            {
                if (lines.TryDequeue(out line))
                {
                    dialog.Answer(line.Trim());
                    dialog = null;
                }
            }
            else if (frames.Count == 0 && lines.TryDequeue(out line))
            {
                Parse(line.Trim());
            }

            Frame frame = frames.Count > 0 ? frames.Dequeue() : new Frame { Touches = new TouchData[0] };
            GamePadData = new GamePadData { Buttons = frame.Buttons, ButtonsPrev = GamePadData.Buttons };
            Touches = frame.Touches;
        }

        static void Parse(string line)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            float[] numbers = new float[words.Length];
            bool numeric = true;
            for (int i = 1; i < words.Length; i++)
            {
                numeric &= float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]);
            }

            GamePadButtons button;
            if (words.Length == 0)
            {
                return;
            }
            else if (words.Length == 1 && words[0] == "quit")
            {
                System.Environment.Exit(0);
            }
            else if (words.Length == 1 && !char.IsDigit(words[0][0]) && Enum.TryParse(words[0], true, out button))
            {
                frames.Enqueue(new Frame { Buttons = button, Touches = new TouchData[0] });
                // A frame with the button up, so the same button can be pressed again next.
                frames.Enqueue(new Frame { Touches = new TouchData[0] });
            }
            else if (numeric && words.Length == 3 && (words[0] == "tap" || words[0] == "hold"))
            {
                touchID++;
                AddTouch(TouchStatus.Down, numbers[1], numbers[2]);
                for (int i = 0; words[0] == "hold" && i < HoldFrames; i++)
                {
                    AddTouch(TouchStatus.Move, numbers[1], numbers[2]);
                }
                AddTouch(TouchStatus.Up, numbers[1], numbers[2]);
            }
            else if (numeric && words.Length == 5 && words[0] == "drag")
            {
                touchID++;
                AddTouch(TouchStatus.Down, numbers[1], numbers[2]);
                for (int i = 1; i <= DragFrames; i++)
                {
                    AddTouch(TouchStatus.Move, numbers[1] + (numbers[3] - numbers[1]) * i / DragFrames,
                             numbers[2] + (numbers[4] - numbers[2]) * i / DragFrames);
                }
                AddTouch(TouchStatus.Up, numbers[3], numbers[4]);
            }
            else if (numeric && words.Length == 2 && words[0] == "wait")
            {
                for (int i = 0; i < numbers[1] * FramesPerSecond; i++)
                {
                    frames.Enqueue(new Frame { Touches = new TouchData[0] });
                }
            }
            else
            {
                Console.WriteLine("Unknown input line: " + line);
            }
        }

        static void AddTouch(TouchStatus status, float x, float y)
        {
            TouchData touch = new TouchData { ID = touchID, Status = status, X = x / ScreenWidth - 0.5f, Y = y / ScreenHeight - 0.5f };
            frames.Enqueue(new Frame { Touches = new[] { touch } });
        }
    }
}
