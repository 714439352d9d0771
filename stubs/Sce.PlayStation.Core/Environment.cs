// Stand-in for the PlayStation Mobile SDK's system services (Sce.PlayStation.Core.Environment):
// events advance the input lines one frame, a browser action prints the URL it would open, and
// the text input dialog takes the next input line as its text.
using System;

namespace Sce.PlayStation.Core.Environment
{
    public static class SystemEvents
    {
        public static void CheckEvents()
        {
            InputLines.NextFrame();
        }
    }

    public enum GamePadButtonMeaning { CircleIsEnter, CrossIsEnter }

    public static class SystemParameters
    {
        public static GamePadButtonMeaning GamePadButtonMeaning
        {
            get { return GamePadButtonMeaning.CrossIsEnter; }
        }
    }

    public static class Shell
    {
        public struct Action
        {
            internal string Url;

            public static Action BrowserAction(string url)
            {
                return new Action { Url = url };
            }
        }

        public static void Execute(ref Action action)
        {
            Console.WriteLine("Browser: " + action.Url);
        }
    }

    public enum CommonDialogState { None, Running, Finished }

    public enum CommonDialogResult { OK, Canceled }

    public class TextInputDialog : IDisposable
    {
        public string Text { get; set; }
        public CommonDialogState State { get; private set; }
        public CommonDialogResult Result { get; private set; }

        public void Open()
        {
            Console.WriteLine("Text input (type the text, or cancel): " + Text);
            State = CommonDialogState.Running;
            InputLines.OpenDialog(this);
        }

        internal void Answer(string line)
        {
            Result = line == "cancel" ? CommonDialogResult.Canceled : CommonDialogResult.OK;
            if (Result == CommonDialogResult.OK) Text = line;
            State = CommonDialogState.Finished;
        }

        public void Dispose()
        {
        }
    }
}
