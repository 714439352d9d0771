/*
 * Drives the comic reader end to end. Tests put comic folders under /Documents/Comics, feed the
 * program input lines through Driver, and check the game state, text on screen, output lines and
 * the files left on disk. The input lines are button names, gestures such as tap, hold and drag
 * with screen coordinates, and frame waits. One test instead starts the built ComicApp.dll as a
 * child process and writes the same kind of lines to its standard input. OpenFirstComic expects to
 * start from the main menu or from a comic already opening. Row expects a SwipeList on screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using BitMiracle.LibJpeg.Classic;
using Comic;
using PixelEngine;
using StbImageWriteSharp;
using Xunit;

namespace ComicTests
{
    /// <summary>
    /// What the reader does, through the program as AppMain joins it, driven by input lines.
    /// </summary>
    public class ReaderTests
    {
        /// <summary>
        /// Red and green 480x1000 PNG pages and a blue 960x2000 JPEG, stored out of order.
        /// </summary>
        static void AddHero()
        {
            // The folder name is what the comic list shows, and the cache files are written beside
            // the archive, as the opening test checks.
            Directory.CreateDirectory("/Documents/Comics/Hero");
            // Entries are written as c, a, notes, b so tests can see the pages sorted by entry
            // key. The non-image notes.txt is skipped, leaving three pages.
            File.WriteAllBytes("/Documents/Comics/Hero/Hero.cbz", Driver.Zip(
                ("c/3.jpg", Driver.Page(true, 960, 2000, 0, 0, 255)),
                ("a/1.png", Driver.Page(false, 480, 1000, 255, 0, 0)),
                ("notes.txt", new byte[] { 1 }),
                ("b/2.png", Driver.Page(false, 320, 1000, 0, 255, 0))));
        }

        /// <summary>
        /// From the main menu: the comic list, the first comic, and past the first-viewing note and
        /// the caching popup.
        /// </summary>
        static void OpenFirstComic(Driver driver)
        {
            // From the main menu, the first Cross opens the list and the second picks its first
            // row. This is skipped when a tap on a row has already opened the viewer.
            if (PixGame.Instance.CurrentGameStateName != "ComicViewer") driver.Input("Cross", "Cross");
            // The note only appears on a first viewing; dismissing it leaves the caching popup
            // beneath.
            if (Driver.Shows("Note that")) driver.Input("Cross");
            // Waits one frame at a time, at most 300 frames, so a popup that never closes fails
            // the assert below instead of hanging the test.
            for (int frame = 0; frame < 300 && Driver.Shows("Caching"); frame++) driver.Frames(1);
            Assert.Equal("ComicViewer", PixGame.Instance.CurrentGameStateName);
            Assert.False(Driver.Shows("Caching"));
        }

        /// <summary>
        /// Aims a gesture at the middle of a list row: x is the list's horizontal centre, and y is
        /// its top plus (row + 0.5) item heights. For example, a top of 100 with item height 60
        /// puts row 1 at y 190.
        /// </summary>
        static string Row(string gesture, int row)
        {
            SwipeList list = Driver.Find<SwipeList>();
            return gesture + " " + (int)(list.ContentLayout.Offset.X + list.ContentLayout.Width / 2) + " " + (int)(list.ContentLayout.Offset.Y + (row + 0.5f) * list.ItemHeight);
        }

        static TextTouchButton MenuButton(string name)
        {
            // Single throws unless exactly one button has the name, so a missing or duplicated
            // menu-bar button fails here.
            return Driver.All<TextTouchButton>().Single(button => button.Name == name);
        }

        [Fact]
        public void StartReadsAComicByInputLines()
        {
            // A fresh documents folder wraps a separate process here instead of an in-process
            // Driver.
            using (new FreshDocuments())
            {
                AddHero();
                // The built program, started as the README starts it, given the README's example.
                ProcessStartInfo start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", "ComicApp.dll")
                {
                    WorkingDirectory = AppContext.BaseDirectory,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true
                };
                // DOTNET_HOST_PATH, when set, names the dotnet host; otherwise dotnet is looked up
                // on the path. ComicApp.dll is loaded from the test output folder.
                using (Process app = Process.Start(start))
                {
                    // The lines do the following in order: open the list, open the comic, dismiss
                    // the note, give caching time, turn to page 1, show the menu bar, pick Exit,
                    // then quit.
                    app.StandardInput.Write("Cross\nCross\nCross\nwait 2\nR\nStart\nTriangle\nquit\n");
                    // Closing standard input ends the lines. Reading all output before WaitForExit
                    // keeps a full output pipe from stalling the child.
                    app.StandardInput.Close();
                    // The list, the comic and Exit each sound as they are picked.
                    Assert.Equal("Sound: MenuSelect\nSound: MenuSelect\nSound: MenuSelect\n", app.StandardOutput.ReadToEnd());
                    app.WaitForExit();
                    Assert.Equal(0, app.ExitCode);
                }
                // R moved the bookmark from page 0 to 1, and exiting wrote it to the save file.
                Assert.Contains("Hero-LastRead\" Value=\"1\"", File.ReadAllText("/Documents/SaveState.xml"));
            }
        }

        [Fact]
        public void MainMenuLeadsToTheListDropboxAndAbout()
        {
            using (Driver driver = new Driver())
            {
                driver.Input("Cross");
                Assert.Equal("ComicSelector", PixGame.Instance.CurrentGameStateName);
                // Circle then Triangle take the comic list back to the main menu, with the cursor
                // still on the first entry.
                driver.Input("Circle", "Triangle");
                Assert.Equal("MainMenu", PixGame.Instance.CurrentGameStateName);

                // One Down moves the cursor to the second entry, the storage viewer; the line
                // cancel and then Circle come back out of it.
                driver.Input("Down", "Cross");
                Assert.Equal("StorageViewer", PixGame.Instance.CurrentGameStateName);
                driver.Input("cancel", "Circle");
                Assert.Equal("MainMenu", PixGame.Instance.CurrentGameStateName);

                // The cursor is still on the second entry, so this Down reaches the third, the
                // About dialog.
                driver.Input("Down", "Cross");
                Assert.True(Driver.Shows("ComicStation v1.2"));
                // Triangle opens one link and each logo tap another, in the asserted order. Only
                // lines starting with Browser are kept, since other output lines are mixed in.
                driver.Input("Triangle");
                driver.Input(Driver.TapOn(Driver.All<LogoTouchButton>()[0]));
                driver.Input(Driver.TapOn(Driver.All<LogoTouchButton>()[1]));
                Assert.Equal("Browser: http://www.studio.example/p/playstation-mobile.html\n" +
                             "Browser: http://facebook.com/brarafensoftware\n" +
                             "Browser: http://twitter.com/BrarafenSoft\n",
                             string.Concat(driver.Output.ToString().Split('\n').Where(line => line.StartsWith("Browser")).Select(line => line + "\n")));
                // Cross closes the dialog, leaving no AboutDialog to find.
                driver.Input("Cross");
                Assert.Null(Driver.Find<AboutDialog>());
            }
        }

        [Fact]
        public void ComicListShowsEachFolderAndOffersDropboxWhenEmpty()
        {
            using (Driver driver = new Driver())
            {
                // With no comic folders the list shows its empty message, and a Cross there leads
                // to the storage viewer.
                driver.Input("Cross");
                Assert.True(Driver.Shows("any comics"));
                driver.Input("Cross");
                Assert.Equal("StorageViewer", PixGame.Instance.CurrentGameStateName);
                driver.Input("cancel", "Circle");

                // The folders are made while the main menu is up, so entering the list reads them.
                // The list order isn't asserted, hence the sort.
                Directory.CreateDirectory("/Documents/Comics/Alpha");
                Directory.CreateDirectory("/Documents/Comics/Beta");
                driver.Input("Cross");
                Assert.Equal(new[] { "Alpha", "Beta" }, Driver.Find<SwipeList>().Items.OrderBy(name => name));
                Assert.False(Driver.Shows("any comics"));

                // Square shows the help text; Cross closes it and Triangle returns to the main
                // menu.
                driver.Input("Square");
                Assert.True(Driver.Shows("Click a comic"));
                driver.Input("Cross", "Triangle");
                Assert.Equal("MainMenu", PixGame.Instance.CurrentGameStateName);
            }
        }

        [Fact]
        public void OpeningCachesSortedPagesAndShowsTheFirst()
        {
            using (Driver driver = new Driver())
            {
                AddHero();
                // A first viewing: the note over the caching popup, which waits for every page.
                driver.Input("Cross", "Cross");
                Assert.True(Driver.Shows("Note that") && Driver.Shows("Caching Image Data"));
                OpenFirstComic(driver);

                ComicViewer viewer = ComicViewer.Instance;
                // Pages follow sorted entry keys whatever the zip order, and notes.txt is not
                // among them.
                Assert.Equal(new[] { "a/1.png", "b/2.png", "c/3.jpg" }, viewer.Pages.Select(page => page.ArchiveEntry.Key));
                Assert.True(viewer.AllPagesLoaded);
                // Ordinal order puts digits before uppercase letters and both before the
                // underscore. The folder holds one raw file per page, numbered from 00001, plus
                // _cachedpages.
                Assert.Equal(new[] { "00001.raw", "00002.raw", "00003.raw", "Hero.cbz", "_cachedpages" },
                             Directory.GetFiles("/Documents/Comics/Hero").Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));

                // Pages are cached at most 1475 high as RGB565: the blue page halves to 708x1475.
                using (BinaryReader raw = new BinaryReader(File.OpenRead("/Documents/Comics/Hero/00003.raw")))
                {
                    // Each raw file opens with two 32-bit integers, width then height. The 2000
                    // high page scales by 1475/2000, so its width becomes 960 × 0.7375 = 708.
                    Assert.Equal(708, raw.ReadInt32());
                    Assert.Equal(1475, raw.ReadInt32());
                }
                // Reading starts at page 0. The camera zooms 960/480 = 2 to fit the red page's
                // width and sits at the page's top.
                Assert.Equal(0, viewer.PagePos);
                Assert.Equal(2f, PixGame.Instance.Camera.Zoom);
                Assert.Equal(viewer.ScreenTop, PixGame.Instance.Camera.Position.Y);

                // A page that fails to decode is left uncached, and the wait still ends.
                driver.Input("Start", "Triangle");
                // Start then Triangle exits to the list, and the new comic is added before the
                // main menu is visited.
                Directory.CreateDirectory("/Documents/Comics/Torn");
                File.WriteAllBytes("/Documents/Comics/Torn/Torn.cbz", Driver.Zip(
                    ("01.png", Driver.Page(false, 480, 1000, 255, 0, 0)),
                    ("02.png", new byte[] { 7, 1, 9, 4 }),
                    ("03.png", Driver.Page(false, 480, 1000, 0, 0, 255))));
                // Through the main menu, so the list is read again.
                driver.Input("Triangle", "Cross");
                // IndexOf finds Torn's row because the list order isn't fixed. Tapping it opens
                // the comic, so OpenFirstComic only clears the note and waits.
                driver.Input(Row("tap", Driver.Find<SwipeList>().Items.IndexOf("Torn")));
                OpenFirstComic(driver);
                // The viewer switched to Torn, and caching ended despite the undecodable 02.png.
                Assert.Equal("Torn", viewer.ComicName);
                driver.Input("Start", "Triangle");
                Assert.Equal("ComicSelector", PixGame.Instance.CurrentGameStateName);
            }
        }

        [Fact]
        public void PagesTurnByButtonsTapsFlicksAndTheMenuBar()
        {
            using (Driver driver = new Driver())
            {
                AddHero();
                OpenFirstComic(driver);
                ComicViewer viewer = ComicViewer.Instance;
                // Each turn records PagePos after its input, so this list reads as the page
                // reached after each step.
                List<int> pages = new List<int>();
                // A quarter second between lines, so two taps are not a double tap.
                Action<string[]> turn = lines => { driver.Frames(16); driver.Input(lines); pages.Add(viewer.PagePos); };

                turn(new[] { "R" });
                // The camera's zoom fits the shown page's width: 960 over 320 for the second.
                Assert.Equal(3f, PixGame.Instance.Camera.Zoom);
                turn(new[] { "L" });
                // Cross and Circle turn forward and back like R and L.
                turn(new[] { "Cross" });
                turn(new[] { "Circle" });
                // A tap on the right of the 960 wide screen turns forward and one on the left
                // turns back; 272 is half the 544 high screen.
                turn(new[] { "tap 900 272" });
                turn(new[] { "tap 50 272" });
                // A leftward flick from x 800 to 100 turns forward and the rightward one back;
                // both should produce the swipe sound checked below.
                turn(new[] { "drag 800 272 100 272" });
                turn(new[] { "drag 100 272 800 272" });
                // Nothing before the first page.
                turn(new[] { "L" });
                Assert.Equal(new[] { 1, 0, 1, 0, 1, 0, 1, 0, 0 }, pages);
                Assert.Contains("Sound: Swipe", driver.Output.ToString());

                pages.Clear();
                // Start shows the menu bar before its buttons are tapped by name. Last page is
                // index 2 of three, and the label counts from 1, so page 1 reads 2/3.
                driver.Input("Start");
                turn(new[] { Driver.TapOn(MenuButton("MBLastPage")) });
                turn(new[] { Driver.TapOn(MenuButton("MBPrevPage")) });
                turn(new[] { Driver.TapOn(MenuButton("MBFirstPage")) });
                turn(new[] { Driver.TapOn(MenuButton("MBNextPage")) });
                Assert.Equal(new[] { 2, 1, 0, 1 }, pages);
                Assert.True(Driver.Shows("2/3"));
            }
        }

        [Fact]
        public void ScrollingStaysOnThePageAndTheMenuBarToggles()
        {
            using (Driver driver = new Driver())
            {
                AddHero();
                OpenFirstComic(driver);
                ComicViewer viewer = ComicViewer.Instance;
                // Page 2 is the blue page, cached 708x1475. At a zoom of 960/708 it is shown about
                // 2000 high, which leaves room to scroll.
                driver.Input("R", "R");
                float top = viewer.ScreenTop;
                Assert.Equal(top, PixGame.Instance.Camera.Position.Y);

                // Dragging up by 100 moves the view down the page, so the camera's Y grows.
                driver.Input("drag 480 500 480 400");
                float afterDrag = PixGame.Instance.Camera.Position.Y;
                Assert.True(afterDrag > top);
                // Six long drags overshoot the end, and 20 frames let motion settle before
                // checking that Y is clamped at ScreenBottom.
                for (int i = 0; i < 6; i++) driver.Input("drag 480 500 480 50");
                driver.Frames(20);
                Assert.Equal(viewer.ScreenBottom, PixGame.Instance.Camera.Position.Y);
                // Dragging down the same way clamps back at ScreenTop.
                for (int i = 0; i < 6; i++) driver.Input("drag 480 50 480 500");
                driver.Frames(20);
                Assert.Equal(top, PixGame.Instance.Camera.Position.Y);

                // The stick, or the d-pad standing in for it, scrolls too.
                driver.Input("Down");
                Assert.True(PixGame.Instance.Camera.Position.Y > top);

                ComicMenuBar menuBar = Driver.Find<ComicMenuBar>();
                // Start shows the bar and Select hides it; a tap on the page shows it and a hold
                // hides it.
                driver.Input("Start");
                Assert.True(menuBar.Visible);
                driver.Input("Select");
                Assert.False(menuBar.Visible);
                driver.Input("tap 480 100");
                Assert.True(menuBar.Visible);
                driver.Input("hold 480 100");
                Assert.False(menuBar.Visible);
            }
        }

        [Fact]
        public void PageShorterThanTheScreenStaysPut()
        {
            using (Driver driver = new Driver())
            {
                // 1200x500 is shown 960x400, less than the screen's 544.
                Directory.CreateDirectory("/Documents/Comics/Wide");
                File.WriteAllBytes("/Documents/Comics/Wide/Wide.cbz", Driver.Zip(("1.png", Driver.Page(false, 1200, 500, 255, 0, 0))));
                OpenFirstComic(driver);
                // The page has no scroll range, so camera Y stays where the page was first shown
                // for both Down and Up.
                float shown = PixGame.Instance.Camera.Position.Y;
                driver.Input("Down");
                Assert.Equal(shown, PixGame.Instance.Camera.Position.Y);
                driver.Input("Up");
                Assert.Equal(shown, PixGame.Instance.Camera.Position.Y);
            }
        }

        [Fact]
        public void ExitKeepsTheBookmarkAndReopeningResumesThere()
        {
            using (Driver driver = new Driver())
            {
                AddHero();
                OpenFirstComic(driver);
                // Two Rs reach page 2, the third page; Start and Triangle exit, which writes the
                // bookmark.
                driver.Input("R", "R", "Start", "Triangle");
                Assert.Equal("ComicSelector", PixGame.Instance.CurrentGameStateName);
                Assert.Contains("Hero-LastRead\" Value=\"2\"", File.ReadAllText("/Documents/SaveState.xml"));

                // The list is back on screen and takes input.
                driver.Input("Cross");
                // Cross picks Hero, the only row. With the cache already made there is no note or
                // popup, and reading resumes at page 2.
                Assert.Equal("ComicViewer", PixGame.Instance.CurrentGameStateName);
                Assert.Equal(2, ComicViewer.Instance.PagePos);
                Assert.False(Driver.Shows("Note that") || Driver.Shows("Caching"));

                // The archive replaced by a shorter one: the bookmark no longer fits, and reading
                // starts over.
                driver.Input("Start", "Triangle");
                // Only the archive is replaced; the cache files from before are left in the
                // folder.
                File.WriteAllBytes("/Documents/Comics/Hero/Hero.cbz", Driver.Zip(("1.png", Driver.Page(false, 480, 1000, 255, 0, 0))));
                driver.Input("Cross");
                Assert.Equal("ComicViewer", PixGame.Instance.CurrentGameStateName);
                Assert.Equal(0, ComicViewer.Instance.PagePos);
            }
        }

        [Fact]
        public void CorruptArchiveIsRefused()
        {
            using (Driver driver = new Driver())
            {
                Directory.CreateDirectory("/Documents/Comics/Broken");
                // Five bytes are not a zip archive, so opening fails and the game stays on the
                // list with an error message.
                File.WriteAllBytes("/Documents/Comics/Broken/Broken.cbz", new byte[] { 1, 2, 3, 4, 5 });
                driver.Input("Cross", "Cross");
                Assert.Equal("ComicSelector", PixGame.Instance.CurrentGameStateName);
                Assert.True(Driver.Shows("Comic archive is corrupt"));
            }
        }

        [Fact]
        public void SafeModeDecodesJpegPagesThroughLibJpeg()
        {
            using (Driver driver = new Driver())
            {
                // A 64x48 page of varied colours, whose pixels depend on the decoder.
                byte[] pixels = new byte[64 * 48 * 3];
                // Each byte is (i * 37) % 251, which changes from byte to byte and stays below
                // 251.
                for (int i = 0; i < pixels.Length; i++) pixels[i] = (byte)(i * 37 % 251);
                MemoryStream page = new MemoryStream();
                // A quality 75 JPEG is written into memory; the same bytes become the comic's only
                // page and the decoder's input below.
                new ImageWriter().WriteJpg(pixels, 64, 48, ColorComponents.RedGreenBlue, page, 75);
                Directory.CreateDirectory("/Documents/Comics/Safe");
                File.WriteAllBytes("/Documents/Comics/Safe/Safe.cbz", Driver.Zip(("1.jpg", page.ToArray())));

                driver.Input("Cross");
                // Holding row 0 opens a menu, and this test relies on its first entry, picked by
                // Cross, to put the comic in safe mode before opening it.
                driver.Input(Row("hold", 0), "Cross");
                OpenFirstComic(driver);

                // The package's own decoder, under the settings SaveImage sets, in RGB565.
                jpeg_decompress_struct decompressor = new jpeg_decompress_struct();
                decompressor.jpeg_stdio_src(new MemoryStream(page.ToArray()));
                decompressor.jpeg_read_header(true);
                decompressor.Dct_method = J_DCT_METHOD.JDCT_IFAST;
                decompressor.Do_fancy_upsampling = false;
                decompressor.jpeg_start_decompress();
                // The expected raw file starts with 64 and 48 as BitConverter bytes, followed by
                // one 16-bit value per pixel in row order.
                List<byte> expected = new List<byte>(BitConverter.GetBytes(64).Concat(BitConverter.GetBytes(48)));
                byte[][] row = { new byte[64 * 3] };
                // Output_scanline counts rows decoded so far, so one 64-pixel row is read per call
                // until all 48 are done.
                while (decompressor.Output_scanline < 48)
                {
                    decompressor.jpeg_read_scanlines(row, 1);
                    for (int x = 0; x < 64 * 3; x += 3)
                    {
                        // RGB565 keeps the top 5 bits of red, 6 of green and 5 of blue; pure red
                        // 255,0,0 gives 31 << 11 = 0xF800.
                        expected.AddRange(BitConverter.GetBytes((ushort)((row[0][x] >> 3) << 11 | (row[0][x + 1] >> 2) << 5 | row[0][x + 2] >> 3)));
                    }
                }
                // The comparison is byte for byte: 8 header bytes plus 64 × 48 × 2 = 6144 pixel
                // bytes. At 48 high the page is not scaled.
                Assert.Equal(expected, File.ReadAllBytes("/Documents/Comics/Safe/00001.raw"));
            }
        }

        [Fact]
        public void HoldingARowDeletesTheComicOrOnlyItsCache()
        {
            using (Driver driver = new Driver())
            {
                AddHero();
                OpenFirstComic(driver);
                // Opening the comic first creates the cache files; Start and Triangle then return
                // to the list.
                driver.Input("Start", "Triangle");

                // Delete Image Cache keeps only the archive.
                driver.Input(Row("hold", 0), "Down", "Down", "Cross", "Cross");
                // Down, Down, Cross picks the hold menu's third entry and the next Cross confirms.
                // GetFiles returns full paths, and only the archive's remains.
                Assert.Equal(new[] { "/Documents/Comics/Hero/Hero.cbz" }, Directory.GetFiles("/Documents/Comics/Hero"));

                // Delete Local Content removes the folder and its row.
                driver.Input(Row("hold", 0), "Down", "Cross", "Cross");
                // Down, Cross picks the second entry and Cross confirms; the folder goes, and the
                // list has no rows left.
                Assert.False(Directory.Exists("/Documents/Comics/Hero"));
                Assert.Empty(Driver.Find<SwipeList>().Items);
            }
        }
    }
}
