using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Comic;
using PixelEngine;
using Sce.PlayStation.Core.Environment;
using StbImageWriteSharp;
using Xunit;

// The engine is one instance (PixGame.Instance) and the roots are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComicTests
{
    /// <summary>
    /// Empties /Documents for a test, and puts it back as it was when the test ends.
    /// </summary>
    public class FreshDocuments : IDisposable
    {
        readonly string backup = Path.Combine(Path.GetTempPath(), "Documents-" + Guid.NewGuid());

        public FreshDocuments()
        {
            CopyFolder("/Documents", backup);
            EmptyDocuments();
        }

        public virtual void Dispose()
        {
            EmptyDocuments();
            CopyFolder(backup, "/Documents");
            Directory.Delete(backup, true);
        }

        static void EmptyDocuments()
        {
            foreach (string entry in Directory.GetFileSystemEntries("/Documents"))
            {
                if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
            }
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from)) CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
    }

    /// <summary>
    /// Builds the host and the game as AppMain does, on fresh Documents, pumps frames, feeds input
    /// lines and keeps what the program prints.
    /// </summary>
    public sealed class Driver : FreshDocuments
    {
        public PSMHost Host;
        public StringWriter Output = new StringWriter();
        readonly TextWriter console = Console.Out;

        public Driver()
        {
            while (!InputLines.Idle) SystemEvents.CheckEvents();
            Console.SetOut(Output);

            Host = new PSMHost();
            int screenWidth, screenHeight;
            Host.SetScreenScale(960, out screenWidth, out screenHeight);
            Host.StartGame(new ComicGame(screenWidth, screenHeight));
            // A quarter second, so the first tap is not taken for the second of a double tap.
            Frames(16);
        }

        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                SystemEvents.CheckEvents();
                Host.Update();
            }
        }

        /// <summary>
        /// Shows an element as the interface root under a plain game state, for one frame.
        /// </summary>
        public void ShowAlone(UIElement root)
        {
            PixGame.Instance.SetGameState(new PixGameState() { Name = "Alone" }, true, true);
            PixGame.Instance.UserInterface.RootUIElement = root;
            Frames(1);
        }

        /// <summary>
        /// Plays each line out, then two quiet frames.
        /// </summary>
        public void Input(params string[] lines)
        {
            foreach (string line in lines)
            {
                InputLines.Send(line);
                do Frames(1); while (!InputLines.Idle);
                Frames(2);
            }
        }

        /// <summary>
        /// The elements of type T in the interface, popups included, in tree order.
        /// </summary>
        public static List<T> All<T>() where T : UIElement
        {
            List<T> found = new List<T>();
            List<UIElement> todo = new List<UIElement> { PixGame.Instance.UserInterface.RootUIElement };
            for (int i = 0; i < todo.Count; i++)
            {
                if (todo[i] is T) found.Add((T)todo[i]);
                if (todo[i] is ListUIElement) todo.AddRange(((ListUIElement)todo[i]).Children);
                if (todo[i] is UIElementWrapper && ((UIElementWrapper)todo[i]).Child != null) todo.Add(((UIElementWrapper)todo[i]).Child);
            }
            return found;
        }

        public static T Find<T>() where T : UIElement
        {
            List<T> found = All<T>();
            return found.Count > 0 ? found[0] : null;
        }

        /// <summary>
        /// Whether some text on screen holds the words.
        /// </summary>
        public static bool Shows(string words)
        {
            return All<TextBlock>().Exists(text => text.Text != null && text.Text.Contains(words));
        }

        /// <summary>
        /// The input line that taps the middle of an element.
        /// </summary>
        public static string TapOn(UIElement element)
        {
            UILayout layout = element.ContentLayout;
            return "tap " + (int)(layout.Offset.X + layout.Width / 2) + " " + (int)(layout.Offset.Y + layout.Height / 2);
        }

        /// <summary>
        /// A page image of one colour, as PNG or JPEG.
        /// </summary>
        public static byte[] Page(bool jpeg, int width, int height, byte red, byte green, byte blue)
        {
            byte[] pixels = new byte[width * height * 3];
            for (int i = 0; i < pixels.Length; i += 3)
            {
                pixels[i] = red;
                pixels[i + 1] = green;
                pixels[i + 2] = blue;
            }
            MemoryStream image = new MemoryStream();
            if (jpeg) new ImageWriter().WriteJpg(pixels, width, height, ColorComponents.RedGreenBlue, image, 95);
            else new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, image);
            return image.ToArray();
        }

        /// <summary>
        /// A zip of the entries, as an archive file's bytes.
        /// </summary>
        public static byte[] Zip(params (string path, byte[] data)[] entries)
        {
            MemoryStream zip = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
            {
                foreach (var entry in entries)
                {
                    using (Stream stream = archive.CreateEntry(entry.path).Open()) stream.Write(entry.data, 0, entry.data.Length);
                }
            }
            return zip.ToArray();
        }

        public override void Dispose()
        {
            Console.SetOut(console);
            base.Dispose();
        }
    }
}
