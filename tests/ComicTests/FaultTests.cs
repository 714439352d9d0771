using System.Collections.Generic;
using Microsoft.Xna.Framework;
using PixelEngine;
using Sce.PlayStation.Core.Environment;
using Xunit;

namespace ComicTests
{
    /// <summary>
    /// Faults of the first commit's engine, each seen to give a wrong result.
    /// </summary>
    public class FaultTests
    {
        static readonly PixColor Red = new PixColor(255, 0, 0), Blue = new PixColor(0, 0, 255);

        [Fact]
        public void GeneratedImagesAreRowMajor()
        {
            using (Driver driver = new Driver())
            {
                PixColor[] rectangle = PixImageGen.CreateRectangleImage(5, 3, Red, Blue).GetData();
                // Only the middle row's inner three pixels are filled.
                for (int i = 0; i < rectangle.Length; i++)
                {
                    Assert.Equal(i >= 6 && i <= 8 ? Blue : Red, rectangle[i]);
                }

                // Taller than wide.
                Assert.Equal(8, PixImageGen.CreateRectangleImage(2, 4, Red, Blue).GetData().Length);

                PixImage grid = PixImageGen.CreateGridImage(1, 3, 2, Red, Blue);
                Assert.Equal(new[] { Red, Blue, Red, Blue, Red, Blue }, grid.GetData());

                PixImage wide = PixImageGen.CreateGridImage(2, 2, 1, Red, Blue);
                Assert.Equal(new[] { Red, Blue }, PixImageGen.GetPixelatedImage(wide, 2).GetData());
            }
        }

        [Fact]
        public void FontWithoutMarkersGivesOtherGlyphsTheLastCell()
        {
            using (Driver driver = new Driver())
            {
                // The placeholder font is 208 by 16, without glyph markers.
                Assert.Equal(new Rectangle(200, 8, 8, 8), PixGame.Instance.DefaultFont.GetGlyph('!'));
            }
        }

        [Fact]
        public void BackgroundMusicSwitchesTracks()
        {
            using (Driver driver = new Driver())
            {
                PixGame.Instance.AddMusic("One", "Audio/MenuMove");
                PixGame.Instance.AddMusic("Two", "Audio/Swipe");
                PixGame.Instance.PlayBackgroundMusic("One");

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
        public void FlickSpeedCountsEveryFrameBetweenSamples()
        {
            using (Driver driver = new Driver())
            {
                List<PixGesture> flicks = new List<PixGesture>();
                GestureOverlayProbe probe = new GestureOverlayProbe(flicks);
                PixGame.Instance.SetGameState(new PixGameState() { Name = "Flick" }, true, true);
                PixGame.Instance.UserInterface.RootUIElement = probe;

                // Frame 0 presses, frames 1 to 10 move 40 each, frame 11 releases.
                List<float> seconds = new List<float>();
                InputLines.Send("drag 100 300 500 300");
                for (int frame = 0; frame < 12; frame++)
                {
                    driver.Frames(1);
                    seconds.Add(PixGame.Instance.SecondsElapsed);
                }

                // Velocity is sampled on the 4th and 8th moves: 160 over frames 5 to 8.
                float expected = 160 / (seconds[5] + seconds[6] + seconds[7] + seconds[8]);
                Assert.Single(flicks);
                Assert.Equal(expected, flicks[0].Delta.X, expected * 0.001f);
            }
        }

        class GestureOverlayProbe : UIElement
        {
            List<PixGesture> flicks;

            public GestureOverlayProbe(List<PixGesture> flicks)
            {
                this.flicks = flicks;
            }

            public override bool HandleGesture(PixGesture gesture)
            {
                if (gesture.GestureType == EPixGestureType.Flick) flicks.Add(gesture);
                return true;
            }
        }
    }
}
