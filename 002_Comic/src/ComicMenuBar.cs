/*
 * Builds the navigation overlay drawn over a comic page: a stretched greedy panel on top, and a
 * bottom panel holding page-jump buttons, a "current/total" label and Help and Exit buttons.
 * Buttons are known only by the names given to their constructors, and HandleInput checks those
 * names each frame and forwards page moves to ComicViewer.Instance. The label reads PagePos and
 * Pages from the same viewer, so UpdatePage must run after each page change for it to follow.
 */
using System;
using Microsoft.Xna.Framework;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using System.Threading;
using PixelEngine;
using Sce.PlayStation.Core.Input;

namespace Comic
{
    public class ComicMenuBar : VerticalStack
    {
        PixelEngine.Dock mainDock;
        PixelEngine.TextBlock pageText;

        public ComicMenuBar()
        {
            // Stretched on both axes and greedy, this empty panel takes the space above the bottom
            // panel.
            ComicPanel topPanel = new ComicPanel();
			topPanel.HorizontalAlignment = EHorizontalAlignment.Stretch;
			topPanel.VerticalAlignment = EVerticalAlignment.Stretch;
			topPanel.Greedy = true;
            Children.Add(topPanel);

            // Now the lower panel
            ComicPanel bottomPanel = new ComicPanel();
            bottomPanel.HorizontalAlignment = EHorizontalAlignment.Stretch;
            bottomPanel.VerticalAlignment = EVerticalAlignment.Bottom;
            Children.Add(bottomPanel);            
            mainDock = new PixelEngine.Dock();
            mainDock.HorizontalPadding = 2;
            mainDock.VerticalPadding = 2;
            mainDock.BackgroundColor = ComicGame.YellowBackgroundColor;
            bottomPanel.Children.Add(mainDock);

            HorizontalStack centerDock = new HorizontalStack();
            centerDock.HorizontalAlignment = EHorizontalAlignment.Stretch;
            mainDock.Children.Add(centerDock);

            // Footer
            HorizontalStack centerButtons = new HorizontalStack();
            centerButtons.HorizontalAlignment = EHorizontalAlignment.Left;
			centerButtons.VerticalAlignment = EVerticalAlignment.Center;
            centerButtons.Greedy = true;

		// The first string is the name HandleInput matches with WasClicked; the second is only the
		// text shown on the button.
		centerButtons.Children.Add(new TextTouchButton("MBFirstPage", " |<< ") {VerticalAlignment = EVerticalAlignment.Center});
		centerButtons.Children.Add(new TextTouchButton("MBPrevPage", " << ") { VerticalAlignment = EVerticalAlignment.Center});
		centerButtons.Children.Add(new TextTouchButton("MBNextPage", " >> ") { VerticalAlignment = EVerticalAlignment.Center });
		centerButtons.Children.Add(new TextTouchButton("MBLastPage", " >>| ") { VerticalAlignment = EVerticalAlignment.Center});
            centerDock.Children.Add(centerButtons);

			pageText = new TextBlock()
			{ HorizontalAlignment = EHorizontalAlignment.Center, VerticalAlignment = EVerticalAlignment.Center, Greedy = true };
            centerDock.Children.Add(pageText);

  			HorizontalStack rightButtons = new HorizontalStack() { HorizontalAlignment = EHorizontalAlignment.Right, VerticalAlignment = EVerticalAlignment.Center };
			rightButtons.Greedy = true;
			centerDock.Children.Add(rightButtons);
			// These names are matched in HandleInput below, in the same way as the page buttons.
			rightButtons.Children.Add(new DialogButton("ShowHelp", "Help"));
			rightButtons.Children.Add(new DialogButton("ExitViewer", "Exit"));
		}

        public void UpdatePage()
        {
            // PagePos is zero-based, so one is added for display; PagePos 0 in a 12-page comic
            // shows "1/12".
            pageText.Text = (ComicViewer.Instance.PagePos + 1).ToString() + "/" + ComicViewer.Instance.Pages.Count.ToString();
        }

        public override void HandleInput(PixInputManager inputManager)
        {
            base.HandleInput(inputManager);

            // Exit is tested first, and the else skips every other button in that frame, so no
            // page move follows the pop of the viewer state.
            if (inputManager.WasClicked("ExitViewer"))
            {
                PixSaveState.Save();
                PixGame.Instance.PlaySound("MenuSelect");
                PixGame.Instance.PopGameState();
            }
			else
			{
				if (inputManager.WasClicked("ShowHelp"))
				{
					PixGame.Instance.PlaySound("MenuSelect");
					ComicViewer.Instance.ShowPopup("To turn the pages, swipe left or right,\nor tap the left or right edges of the screen.\n\nTap the center of the screen to toggle the\nnaviation overlay.",
											  new DialogInput() { Text = "Continue", ButtonName = "ContinueOrBack" });
				}

				// Page navigation buttons
				if (inputManager.WasClicked("MBFirstPage"))
				{
					PixGame.Instance.PlaySound("MenuSelect");
					// GoToPage without a forced reload returns at once when already on page 0,
					// though the sound has played.
					ComicViewer.Instance.GoToPage(0);
				}

				if (inputManager.WasClicked("MBPrevPage"))
				{
					PixGame.Instance.PlaySound("MenuSelect");
					// At either end the viewer's Previous and Next calls return false and the page
					// stays, but the sound still plays.
					ComicViewer.Instance.GoToPreviousPage();
				}

				if (inputManager.WasClicked("MBNextPage"))
				{
					PixGame.Instance.PlaySound("MenuSelect");
					ComicViewer.Instance.GoToNextPage();
				}

				if (inputManager.WasClicked("MBLastPage"))
				{
					PixGame.Instance.PlaySound("MenuSelect");
					// Count - 1 is the last zero-based index.
					ComicViewer.Instance.GoToPage(ComicViewer.Instance.Pages.Count - 1);
				}
			}

		}
    }
}
