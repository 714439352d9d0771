/*
 * Checks the engine's layout, popup, menu and list elements. Each element is shown alone through
 * Driver or reached through the main menu, then the test checks laid-out rectangles, recorded
 * callbacks, output and game state. The expected numbers follow from a 960x544 screen.
 */
using System.Collections.Generic;
using Comic;
using PixelEngine;
using Xunit;

namespace ComicTests
{
    /// <summary>
    /// The engine's UI toolkit, through the program's screens or, where an element stands alone, as
    /// the root under a plain game state.
    /// </summary>
    public class UITests
    {
        [Fact]
        public void StackAndDockLayOutByPaddingAlignmentAndGreed()
        {
            using (Driver driver = new Driver())
            {
                UIElement top = new UIElement() { Width = 100, Height = 50, HorizontalAlignment = EHorizontalAlignment.Center };
                UIElement fill = new UIElement() { Height = 10, Greedy = true, HorizontalAlignment = EHorizontalAlignment.Stretch, VerticalAlignment = EVerticalAlignment.Stretch };
                UIElement bottom = new UIElement() { Width = 40, Height = 30, HorizontalAlignment = EHorizontalAlignment.Right };
                // The padding insets the stack by 10 on each side and 20 at top and bottom,
                // leaving 940x504 starting at (10, 20).
                VerticalStack stack = new VerticalStack() { HorizontalAlignment = EHorizontalAlignment.Stretch, VerticalAlignment = EVerticalAlignment.Stretch, HorizontalPadding = 10, VerticalPadding = 20 };
                stack.Children.AddRange(new[] { top, fill, bottom });
                UIElement corner = new UIElement() { Width = 200, Height = 100, HorizontalAlignment = EHorizontalAlignment.Center, VerticalAlignment = EVerticalAlignment.Bottom, HorizontalPadding = 5 };
                Dock dock = new Dock();
                dock.Children.AddRange(new[] { stack, corner });

                driver.ShowAlone(dock);

                // Centred: 10 + (940 - 100) / 2 = 430, at the stack's top, 20.
                Assert.Equal(new UILayout(new Microsoft.Xna.Framework.Vector2(430, 20), 100, 50, 1), top.ContentLayout);
                // The greedy child takes what the others leave of the 504 high stack.
                Assert.Equal(new UILayout(new Microsoft.Xna.Framework.Vector2(10, 70), 940, 424, 1), fill.ContentLayout);
                // Right aligned at 950 - 40 = 910, placed after the fill at 70 + 424 = 494.
                Assert.Equal(new UILayout(new Microsoft.Xna.Framework.Vector2(910, 494), 40, 30, 1), bottom.ContentLayout);
                // The dock lays this child out apart from the stack. It is centred at (960 - 200)
                // / 2 = 380, with equal padding on both sides, and sits at the bottom, 544 - 100 =
                // 444.
                Assert.Equal(new UILayout(new Microsoft.Xna.Framework.Vector2(380, 444), 200, 100, 1), corner.ContentLayout);
            }
        }

        [Fact]
        public void PopupTakesInputBeforeTheScreenAndCloses()
        {
            using (Driver driver = new Driver())
            {
                bool continued = false;
                // The popup is shown directly on the current main menu state, over the menu.
                MainMenuState mainMenu = (MainMenuState)PixGame.Instance.CurrentGameState;
                mainMenu.ShowPopup("Hello", new DialogInput() { Text = "OK", ButtonName = "Continue", Action = () => continued = true });

                // The menu below does not move while the popup is open.
                driver.Input("Down");
                // Down goes to the popup rather than the menu, so no MenuMove sound is output.
                Assert.DoesNotContain("MenuMove", driver.Output.ToString());
                Assert.True(Driver.Shows("Hello"));

                // Cross presses the popup's only button, which runs its Action and closes the
                // popup.
                driver.Input("Cross");
                Assert.True(continued);
                Assert.False(Driver.Shows("Hello"));
                Assert.Equal("MainMenu", PixGame.Instance.CurrentGameStateName);

                // With the popup gone, the menu below takes the same button.
                driver.Input("Cross");
                Assert.Equal("ComicSelector", PixGame.Instance.CurrentGameStateName);
            }
        }

        [Fact]
        public void GameMenuPicksByTap()
        {
            using (Driver driver = new Driver())
            {
                // Tapping the first menu child picks it as Cross would, opening the comic list.
                driver.Input(Driver.TapOn(Driver.Find<GameMenu>().Children[0]));
                Assert.Equal("ComicSelector", PixGame.Instance.CurrentGameStateName);
            }
        }

        [Fact]
        public void SwipeListSelectsOnTapHoldsAndScrolls()
        {
            using (Driver driver = new Driver())
            {
                List<string> events = new List<string>();
                List<string> items = new List<string>();
                for (int i = 0; i < 30; i++) items.Add("Item " + i);
                SwipeList list = new SwipeList()
                {
                    Items = items,
                    ItemHeight = 20,
                    SelectAction = index => events.Add("select " + index),
                    HoldAction = index => events.Add("hold " + index),
                    HorizontalAlignment = EHorizontalAlignment.Stretch,
                    VerticalAlignment = EVerticalAlignment.Stretch
                };
                driver.ShowAlone(list);

                // At 20 per row, y 50 falls in row 2 (40 to 60) and y 110 in row 5; the hold
                // reports through HoldAction.
                driver.Input("tap 100 50");
                driver.Input("hold 100 110");
                // 30 rows of 20 in 544: a drag up by 300 scrolls to the end, 56.
                driver.Input("drag 480 400 480 100");
                // Scrolled by 56, y 50 hits content y 106, row 5 again. Two Downs move the
                // selection from there to 7, and Cross selects it.
                driver.Input("tap 100 50");
                driver.Input("Down", "Down", "Cross");

                Assert.Equal(new[] { "select 2", "hold 5", "select 5", "select 7" }, events);
            }
        }
    }
}
