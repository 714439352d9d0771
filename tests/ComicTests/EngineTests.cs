/*
 * Exercises the engine's services through the program's game and host, mostly inside a Driver, so
 * each test starts on an emptied /Documents and a freshly started game. Input tests send lines to
 * InputLines and step single frames. They then read PixInputManager state, or the gestures
 * gathered by a GestureRecorder that fills the screen. Drawing tests read pixel data, font
 * rectangles or the host's vertex buffer, and sound tests read the console output the Driver
 * captures. The sequence, random bucket, random number and list tests build their objects and step
 * them by hand, with no Driver.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using PixelEngine;
using PSMHelper;
using Sce.PlayStation.Core.Environment;
using Xunit;

namespace ComicTests
{
    /// <summary>
    /// The engine's own services, on the program's game and host.
    /// </summary>
    public class EngineTests
    {
        /// <summary>
        /// Stands in for a screen that takes every gesture.
        /// </summary>
        class GestureRecorder : UIElement
        {
            /// <summary>
            /// Every gesture handed to the element, in the order it arrived.
            /// </summary>
            public List<PixGesture> Gestures = new List<PixGesture>();

            /// <summary>
            /// Returning true marks each gesture as handled.
            /// </summary>
            public override bool HandleGesture(PixGesture gesture)
            {
                Gestures.Add(gesture);
                return true;
            }
        }

        [Fact]
        public void ButtonsDriveMappingsAndAxes()
        {
            using (Driver driver = new Driver())
            {
                PixInputManager input = PixGameBase.InputManager;

                // The line queues two frames: one with Down held and one with nothing held.
                InputLines.Send("Down");
                // Plays the held frame, so the mappings see a fresh press and the vertical axis
                // reads -1.
                driver.Frames(1);
                Assert.True(input.WasPressed("MenuNext"));
                Assert.True(input.IsDown("MenuDown"));
                Assert.Equal(-1f, input.GetAxis("MoveUpDown"));
                Assert.Equal(0f, input.GetAxis("MoveLeftRight"));

                // Plays the frame with nothing held: the button goes from down to up, which reads
                // as a release.
                driver.Frames(1);
                Assert.True(input.WasReleased("MenuNext"));
                Assert.False(input.IsDown("MenuNext"));
                Assert.Equal(0f, input.GetAxis("MoveUpDown"));

                // The stick's axis reads the d-pad; the second axis under the name reads mappings
                // by name, such as a name pressed by the program.
                InputLines.Send("Left");
                // Plays Left's held frame; the next frame below is its released frame.
                driver.Frames(1);
                Assert.Equal(-1f, input.GetAxis("MoveLeftRight"));
                // Queues the name by hand before a frame. The assertion after shows that a name
                // added this way is gone once that frame has been updated.
                input.AddPressed("Right");
                driver.Frames(1);
                Assert.False(input.IsDown("Right"));
                // Added again and read before any frame, the name counts at once for the axis.
                // After the next frame it is reported as clicked.
                input.AddPressed("Right");
                Assert.Equal(1f, input.GetAxis("MoveLeftRight"));
                driver.Frames(1);
                Assert.True(input.WasClicked("Right"));
            }
        }

        [Fact]
        public void TouchesMakeGestures()
        {
            using (Driver driver = new Driver())
            {
                // Stretched over the whole screen, so every touch lands on it.
                GestureRecorder recorder = new GestureRecorder() { HorizontalAlignment = EHorizontalAlignment.Stretch, VerticalAlignment = EVerticalAlignment.Stretch };
                driver.ShowAlone(recorder);

                // Each tap is a press frame and a release frame followed by two quiet frames,
                // close enough for the second tap to make a double tap.
                driver.Input("tap 100 200", "tap 100 200");
                // Twenty quiet frames keep the hold apart from the double tap.
                driver.Frames(20);
                // The hold is one press frame, 72 frames held still and one release frame.
                driver.Input("hold 300 300");
                // Frame 0 presses, frames 1 to 10 move 40 each, frame 11 releases.
                List<float> seconds = new List<float>();
                // A drag queues 12 frames: a press at x 100, ten moves of (500 - 100) / 10 = 40,
                // then a release at x 500.
                InputLines.Send("drag 100 300 500 300");
                for (int frame = 0; frame < 12; frame++)
                {
                    driver.Frames(1);
                    // The time of each frame is kept so the flick speed below can be worked out
                    // from the same frame times.
                    seconds.Add(PixGame.Instance.SecondsElapsed);
                }

                List<PixGesture> gestures = recorder.Gestures;
                // The tap positions come back in screen pixels, even though InputLines sends
                // touches as fractions of the screen from -0.5 to 0.5.
                Assert.Equal(new[] { EPixGestureType.Tap, EPixGestureType.DoubleTap, EPixGestureType.Hold },
                             gestures.Take(3).Select(gesture => gesture.GestureType));
                Assert.True(Vector2.Distance(new Vector2(100, 200), gestures[0].Position) < 0.01f);
                Assert.True(Vector2.Distance(new Vector2(300, 300), gestures[2].Position) < 0.01f);

                // The drag scrolls ten steps of 40, then the release flicks from where it started,
                // at the speed sampled on the 4th and 8th moves: 160 over frames 5 to 8.
                List<PixGesture> drags = gestures.Skip(3).Take(10).ToList();
                Assert.All(drags, gesture => Assert.Equal(EPixGestureType.Drag, gesture.GestureType));
                // The ten drag deltas add up to the whole 400 pixel move.
                Assert.Equal(400, drags.Sum(gesture => gesture.Delta.X), 2);
                PixGesture flick = gestures.Last();
                Assert.Equal(EPixGestureType.Flick, flick.GestureType);
                Assert.True(Vector2.Distance(new Vector2(100, 300), flick.Position) < 0.01f);
                // Dividing by the summed times of those four frames keeps the check correct
                // whatever time step the host uses.
                float speed = 160 / (seconds[5] + seconds[6] + seconds[7] + seconds[8]);
                Assert.Equal(speed, flick.Delta.X, speed * 0.001f);
                Assert.Equal(0, flick.Delta.Y);
                // 14 gestures: tap, double tap, hold, ten drags and one flick.
                Assert.Equal(14, gestures.Count);
            }
        }

        [Fact]
        public void GeneratedImagesAreRowMajor()
        {
            using (Driver driver = new Driver())
            {
                PixColor red = new PixColor(255, 0, 0), blue = new PixColor(0, 0, 255);
                // 5 by 3 is 15 pixels read row by row: the middle row starts at index 5, so its
                // inner columns 1 to 3 are indexes 6 to 8.
                PixColor[] rectangle = PixImageGen.CreateRectangleImage(5, 3, red, blue).GetData();
                // Only the middle row's inner three pixels are filled.
                for (int i = 0; i < rectangle.Length; i++)
                {
                    Assert.Equal(i >= 6 && i <= 8 ? blue : red, rectangle[i]);
                }

                // Expected to alternate red and blue over all six pixels.
                PixImage grid = PixImageGen.CreateGridImage(1, 3, 2, red, blue);
                Assert.Equal(new[] { red, blue, red, blue, red, blue }, grid.GetData());

                PixImage wide = PixImageGen.CreateGridImage(2, 2, 1, red, blue);
                // Pixelating by 2 is expected to leave one pixel from each two-pixel colour block.
                Assert.Equal(new[] { red, blue }, PixImageGen.GetPixelatedImage(wide, 2).GetData());
                // A sub-image reads its own region of the shared data.
                PixImage right = new PixImage(wide) { XOffset = 2, Width = 2 };
                Assert.Equal(new[] { blue }, PixImageGen.GetPixelatedImage(right, 2).GetData());
            }
        }

        [Fact]
        public void ManifestPrefixNamesSheetsAndSprites()
        {
            using (Driver driver = new Driver())
            {
                ImageManifest manifest = new ImageManifest();
                ImageManifestSpriteSheet sheet = new ImageManifestSpriteSheet() { SpriteSheetName = "ButtonCross" };
                sheet.Sprites.Add(new ImageManifestSprite() { ImageName = "Corner", XOffset = 4, Width = 2, Height = 3 });
                manifest.SpriteSheets.Add(sheet);
                // The prefix is expected to go in front of both the sheet name and the sprite
                // name.
                PixGame.Instance.LoadImageManifest(manifest, "Hd");

                PixImage corner = PixGame.Instance.GetImage("HdCorner");
                // The sprite shares its sheet's texture and keeps its own offset within it.
                Assert.Equal(PixGame.Instance.GetImage("HdButtonCross").Texture, corner.Texture);
                Assert.Equal(4, corner.XOffset);
            }
        }

        [Fact]
        public void FontMeasuresAndDrawsText()
        {
            using (Driver driver = new Driver())
            {
                // The placeholder font is the 8x8 grid; the reader narrows its spacing by 2.
                PixFont font = PixGame.Instance.DefaultFont;
                // Without glyph markers, letters share row 0, digits row 1, and the rest the last
                // cell of the 208 by 16 image.
                Assert.Equal(new Rectangle(8, 0, 8, 8), font.GetGlyph('B'));
                // Upper and lower case resolve to the same glyph.
                Assert.Equal(new Rectangle(8, 0, 8, 8), font.GetGlyph('b'));
                Assert.Equal(new Rectangle(16, 8, 8, 8), font.GetGlyph('2'));
                Assert.Equal(new Rectangle(200, 8, 8, 8), font.GetGlyph('!'));

                float width, height;
                font.MeasureString(new StringBuilder("Ab\nc"), out width, out height);
                Assert.Equal(12, width);
                Assert.Equal(16, height);

                TextBlock text = new TextBlock("Abc") { HorizontalPadding = 1 };
                driver.ShowAlone(text);
                driver.Frames(1);
                // 18 is three advances of 6; the padding shows up as the text's x position of 1,
                // not in this width.
                Assert.Equal(18, text.ContentLayout.Width);
                Assert.Equal(new Vector2(1, 0), new Vector2(text.PixText.X, text.PixText.Y));
            }
        }

        [Fact]
        public void WrappedTextStartsALineForEachWordPastTheEdge()
        {
            using (Driver driver = new Driver())
            {
                PSMHost host = PixGame.Instance.GameHost;
                // The empty string is drawn first to check that it adds nothing before the wrapped
                // string's quads.
                host.BeginDrawImages(false);
                PixGame.Instance.DefaultFont.DrawString(new StringBuilder(), 0, 28, 0, 0, PixColor.White, 1);
                PixGame.Instance.DefaultFont.DrawString(new StringBuilder("aaa bbb c"), 0, 28, 0, 0, PixColor.White, 1);
                host.EndDrawImages();

                // Glyphs are 8 wide and 6 apart, lines 8 apart: "bbb" from 24 would pass 28, and
                // so would "c", so each starts a line. Its quad's fourth corner is the top left.
                VertexPositionColorTexture[] drawn = (VertexPositionColorTexture[])host.GraphicsContext.GetVertexBuffer(0).Vertices;
                // Each glyph quad takes 4 vertices. Index 3 is the first "b" and index 6 is the
                // "c", so these indexes assume the spaces draw no quad.
                Assert.Equal(new Vector3(0, 8, 0), drawn[3 * 4 + 3].Position);
                Assert.Equal(new Vector3(0, 16, 0), drawn[6 * 4 + 3].Position);
            }
        }

        [Fact]
        public void SoundsAndBackgroundMusicPlay()
        {
            using (Driver driver = new Driver())
            {
                PixGame.Instance.PlaySound("Swipe");
                // The second call, given 0, is expected to print nothing.
                PixGame.Instance.PlaySound("Swipe", 0);
                Assert.Equal("Sound: Swipe\n", driver.Output.ToString());

                PixGame.Instance.AddMusic("Theme", "Audio/MenuMove");
                // Both requests for the same track succeed, yet only one MenuMove line appears, so
                // asking for the playing track again does not print it a second time.
                Assert.True(PixGame.Instance.PlayBackgroundMusic("Theme", 0, 0.2f));
                Assert.True(PixGame.Instance.PlayBackgroundMusic("Theme"));
                driver.Frames(20);
                Assert.Equal("Sound: Swipe\nSound: MenuMove\n", driver.Output.ToString());

                PixGame.Instance.MusicEnabled = false;
                // With music turned off, a request is refused.
                Assert.False(PixGame.Instance.PlayBackgroundMusic("Theme"));
            }
        }

        [Fact]
        public void BackgroundMusicSwitchesTracks()
        {
            using (Driver driver = new Driver())
            {
                PixGame.Instance.AddMusic("One", "Audio/MenuMove");
                PixGame.Instance.AddMusic("Two", "Audio/Swipe");
                // With nothing playing there is nothing to fade out: the track starts and plays on.
                PixGame.Instance.PlayBackgroundMusic("One", 0.1f, 0);
                // Twelve frames are expected to be enough for the 0.1 second fade to finish before
                // the output is read.
                driver.Frames(12);

                // No fade out: the new track starts at once.
                Assert.True(PixGame.Instance.PlayBackgroundMusic("Two"));
                Assert.Equal("Sound: MenuMove\nSound: Swipe\n", driver.Output.ToString());

                // A fade out and no fade in: the new track starts after the fade.
                PixGame.Instance.PlayBackgroundMusic("One", 0.1f, 0);
                driver.Frames(12);
                Assert.Equal("Sound: MenuMove\nSound: Swipe\nSound: MenuMove\n", driver.Output.ToString());
            }
        }

        [Fact]
        public void ParticlesAreEmittedMovedAndExpired()
        {
            using (Driver driver = new Driver())
            {
                // A single white pixel image is used for the particles; the test relies on no
                // drawing beyond it.
                PixParticleSystem system = new PixParticleSystem(PixImageGen.CreateSinglePixelImage(PixColor.White), 1, 1, 4);
                system.AddParticleType("spark", new SimplePhysicsParticle() { DX = 120, Duration = 0.25f });
                PixGame.Instance.AddObject(system);

                PixParticle particle = system.Emit("spark", 10, 20, 0.5f);
                // After six frames the particle has moved right only, since it has no vertical
                // speed. It has faded and is still alive within its 0.25 second life.
                driver.Frames(6);
                Assert.True(particle.X > 10);
                Assert.Equal(20, particle.Y);
                Assert.True(particle.Alpha < 1);
                Assert.Equal(1, system.ActiveParticles.CurrentCount);

                // Twenty-one frames in all are expected to pass its life, so it leaves the active
                // list.
                driver.Frames(15);
                Assert.Equal(0, system.ActiveParticles.CurrentCount);

                // A type with no duration never expires, and its particles keep the first frame.
                system.AddParticleType("glow", new SimplePhysicsParticle() { Frames = new[] { 0, 1 } });
                PixParticle glow = system.Emit("glow", 10, 20, 0.5f);
                driver.Frames(2);
                // With two frames listed and no duration, the frame stays at index 0.
                Assert.Equal(0, glow.CurrentFrame);
            }
        }

        [Fact]
        public void ScriptedSequenceStepsByTimeAndByFinishCheck()
        {
            using (Driver driver = new Driver())
            {
                List<string> started = new List<string>();
                bool finished = false;
                ScriptedSequence sequence = new ScriptedSequence()
                {
                    Steps = new[]
                    {
                        new SequenceStep() { StartAction = () => started.Add("timed"), StepLengthSeconds = 0.1f },
                        new SequenceStep() { StartAction = () => started.Add("checked"), FinishCheck = s => finished },
                        new SequenceStep() { StartAction = () => started.Add("last"), StepLengthSeconds = 10 }
                    }
                };
                PixGame.Instance.AddObject(sequence);
                sequence.Start();

                // Three frames are expected to be too short for the 0.1 second step to end; nine
                // frames are enough.
                driver.Frames(3);
                Assert.Equal(new[] { "timed" }, started);
                driver.Frames(6);
                Assert.Equal(new[] { "timed", "checked" }, started);
                // A step with a finish check waits, however many frames pass, until the check
                // returns true.
                driver.Frames(10);
                Assert.Equal(2, started.Count);
                finished = true;
                driver.Frames(1);
                Assert.Equal(new[] { "timed", "checked", "last" }, started);
            }
        }

        [Fact]
        public void ZeroLengthStepLastsUntilNextStep()
        {
            List<string> started = new List<string>();
            ScriptedSequence sequence = new ScriptedSequence()
            {
                Steps = new[]
                {
                    new SequenceStep() { StartAction = () => started.Add("waiting") },
                    new SequenceStep() { StartAction = () => started.Add("next") }
                }
            };
            sequence.Start();
            // A step with neither a length nor a check is expected to stay current through any
            // update, until NextStep is called.
            sequence.Update(1);
            Assert.Equal(new[] { "waiting" }, started);
            sequence.NextStep();
            Assert.Equal(new[] { "waiting", "next" }, started);

            // Past the last step the sequence stays finished.
            sequence.NextStep();
            sequence.NextStep();
            sequence.Update(1);
            Assert.Equal(2, started.Count);
        }

        [Fact]
        public void RandomBucketDrawsEveryItemOnceACycle()
        {
            // A fixed seed makes the draws repeatable. Adding 3 with a count of 2 puts it in the
            // bucket twice, so one cycle is four draws.
            RandomBucket<int> bucket = new RandomBucket<int>(new PixRandom(7)).Add(1).Add(2).Add(3, 2);
            // Three cycles check that the bucket refills once it is empty.
            for (int cycle = 0; cycle < 3; cycle++)
            {
                List<int> drawn = new List<int>();
                for (int i = 0; i < 4; i++) drawn.Add(bucket.Choose());
                drawn.Sort();
                Assert.Equal(new[] { 1, 2, 3, 3 }, drawn);
            }
        }

        [Fact]
        public void RandomNumbersAreExactModularProductsBelowOne()
        {
            // 2^31 times 16807, modulo 2^32 - 1, is 2^31 + 8403; wrapped in 32 bits it stayed 2^31.
            PixRandom random = new PixRandom(2147483648);
            // One step moves the seed, and GetSeed returns the new state.
            random.Next();
            Assert.Equal(2147492051u, random.GetSeed());

            // The next state, 4294967290, is just under the modulus and still draws below 10.
            Assert.Equal(9, new PixRandom(3707466265).Next(10));
        }

        [Fact]
        public void ThreadSafeListsKeepOrderWhileItemsAreRemoved()
        {
            PixObject far = new PixObject() { Depth = 9 }, middle = new PixObject() { Depth = 5 };
            PixObject newMiddle = new PixObject() { Depth = 5 }, near = new PixObject() { Depth = 2 };
            OrderedThreadSafeList<PixObject> list = new OrderedThreadSafeList<PixObject>();
            // Added out of order, so sorting by depth is what puts them in place.
            foreach (PixObject obj in new[] { near, middle, far, newMiddle }) list.AddSorted(obj);

            // Deepest first; an equal depth goes before the one already there.
            Assert.Equal(new[] { far, newMiddle, middle, near }, Enumerate(list));

            List<PixObject> visited = new List<PixObject>();
            // Items are removed while the list is being enumerated.
            foreach (PixObject obj in list)
            {
                visited.Add(obj);
                if (obj.Depth == 5) list.Remove(obj);
            }
            // The enumeration still visits all four items, including the two removed during it.
            Assert.Equal(new[] { far, newMiddle, middle, near }, visited);
            Assert.Equal(new[] { far, near }, Enumerate(list));
            // The count follows the removals.
            Assert.Equal(2, list.CurrentCount);
        }

        static List<PixObject> Enumerate(OrderedThreadSafeList<PixObject> list)
        {
            List<PixObject> items = new List<PixObject>();
            foreach (PixObject obj in list) items.Add(obj);
            return items;
        }

        [Fact]
        public void SaveStateIsKeptAcrossSaveAndLoad()
        {
            using (Driver driver = new Driver())
            {
                // The value 42 is saved before being changed to 1, so Load has to restore it.
                PixSaveState.SetInt("Answer", 42);
                PixSaveState.Save();
                Assert.True(File.Exists("/Documents/SaveState.xml"));

                PixSaveState.SetInt("Answer", 1);
                PixSaveState.Load();
                int answer = 0;
                Assert.True(PixSaveState.TryGetInt("Answer", ref answer));
                Assert.Equal(42, answer);
                // A missing key returns false and leaves the ref value as it was.
                Assert.False(PixSaveState.TryGetInt("Missing", ref answer));
                Assert.Equal(42, answer);
            }
        }

        [Fact]
        public void StorageKeepsFilesAndFoldersUnderDocuments()
        {
            using (Driver driver = new Driver())
            {
                StorageManager storage = PixGame.Instance.StorageManager;
                // Paths are relative to /Documents, which the Driver has emptied, so the listings
                // below are exact.
                storage.CreateDirectory("Shelf/Box");
                using (Stream file = PixGame.Instance.OpenSaveFile("Shelf/note.bin", false, true)) file.WriteByte(7);

                Assert.True(File.Exists("/Documents/Shelf/note.bin"));
                Assert.Equal(new[] { "note.bin" }, storage.GetFileNames("Shelf"));
                Assert.Equal(new[] { "Box" }, storage.GetDirectoryNames("Shelf"));
                // The byte written earlier is read back.
                using (Stream file = PixGame.Instance.OpenSaveFile("Shelf/note.bin", true, false)) Assert.Equal(7, file.ReadByte());

                PixGame.Instance.DeleteSaveFile("Shelf/note.bin");
                storage.DeleteDirectory("Shelf/Box");
                // Both the file and the subfolder are gone after deleting.
                Assert.False(PixGame.Instance.SaveFileExists("Shelf/note.bin"));
                Assert.Empty(storage.GetDirectoryNames("Shelf"));
            }
        }
    }
}
