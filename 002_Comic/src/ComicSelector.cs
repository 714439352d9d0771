/*
 * Shows, as a full-screen popup state, one list row for each subdirectory of the "Comics" storage
 * folder, each taken to be one comic. Start creates the folder if needed and refills the list;
 * Update offers a Dropbox download once when the list is empty and handles the title-bar buttons.
 * A tap opens the comic through ComicViewer.Instance.ViewComic and pushes the viewer state only
 * when pages were found; a hold opens a menu for safe-mode viewing and deleting. Every list action
 * works by row index into comics, so that list's order is what the indexes mean.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using System.Threading;
using PixelEngine;
using Sce.PlayStation.Core.Input;
namespace Comic
{
    public class ComicSelector : PopupGameState
    {
        PixelEngine.Dock mainDock;
        SwipeList comicList;
        List<string> comics = new List<string>();
        /// <summary>
        /// Keeps the empty-list offer to one showing per Start.
        /// </summary>
        bool showedDropboxPopup = false;

        public ComicSelector() : base(PixGame.Instance.GetImage("PopupOutline"))
        {
            PopupTextColor = PixColor.Black;

            ComicPanel panel = new ComicPanel();
            panel.HorizontalAlignment = EHorizontalAlignment.Stretch;
            panel.VerticalAlignment = EVerticalAlignment.Stretch;
            Element = panel;

            mainDock = new PixelEngine.Dock();
            mainDock.BackgroundColor = ComicGame.YellowBackgroundColor;
            panel.Children.Add(mainDock);

            VerticalStack mainStack = new VerticalStack();
            mainStack.DrawInReverse = true;
            mainStack.HorizontalAlignment = EHorizontalAlignment.Stretch;
            mainStack.VerticalAlignment = EVerticalAlignment.Stretch;
            mainDock.Children.Add(mainStack);

            HorizontalStack titleBar = new HorizontalStack();
            titleBar.HorizontalAlignment = EHorizontalAlignment.Stretch;
            titleBar.HorizontalPadding = 10;
            titleBar.VerticalPadding = 10;
            mainStack.Children.Add(titleBar);
			titleBar.Children.Add(new TextBlock("Comic List") { TextColor = PixColor.Black });
			HorizontalStack titleButtons = new HorizontalStack() { HorizontalAlignment = EHorizontalAlignment.Right, Greedy = true };
			titleBar.Children.Add(titleButtons);
			titleButtons.Children.Add(new DialogButton("ShowHelp", "Help"));
			titleButtons.Children.Add(new DialogButton("MainMenu", "Main Menu"));

			// A two-pixel stretched separator between the title bar and the list.
			NinePatch separator = new NinePatch(PixGame.Instance.GetImage("Separator")) { HorizontalAlignment = EHorizontalAlignment.Stretch, Height = 2 };
			mainStack.Children.Add(separator);

			// SelectAction and HoldAction get the row index, which ComicSelected and
			// ShowComicOptions use directly as an index into comics.
			comicList = new SwipeList() 
			{ 
				TextColor = PixColor.Black, 
				SelectAction = ComicSelected, 
				HoldAction = ShowComicOptions,
				ItemHeight = PixGame.Instance.DefaultFont.RowHeight * 2,
				HorizontalAlignment = EHorizontalAlignment.Stretch,
				VerticalAlignment = EVerticalAlignment.Stretch
			};
			mainStack.Children.Add(comicList);
		}

        public override void Start()
        {
            base.Start();

            // Reset so the empty-list offer can appear again each time this state is entered.
            showedDropboxPopup = false;

            // Make sure the comics directory exists
            if (!PixGame.Instance.StorageManager.DirectoryExists("Comics")) {
                PixGame.Instance.StorageManager.CreateDirectory("Comics");
            }

			// The same comics list is cleared and refilled in place, in the order the storage
			// manager returns the folder names.
			comics.Clear();
			foreach (string s in PixGame.Instance.StorageManager.GetDirectoryNames("Comics"))
			{
				comics.Add(s);
			}

			comicList.Items = comics;
		}

        public override void Update(float secondsElapsed)
        {
            base.Update(secondsElapsed);

            // Tested every frame; the flag stops repeats. "Go to Dropbox" switches to the
            // "StorageViewer" state through its Action, while "No, Thanks" leaves the empty list
            // shown.
            if (comics.Count == 0 && !showedDropboxPopup)
            {
                showedDropboxPopup = true;
				string text = "You don't have any comics downloaded.\n\nComics must be dowloaded from your\nDropbox account.";
				ShowPopup(text,
						  new DialogInput() { Text = "Go to Dropbox", ButtonName = "Continue", Action = () => PixGame.Instance.SetGameState("StorageViewer") },
						  new DialogInput() { Text = "No, Thanks", ButtonName = "MenuBack" });
            }

            // Main Menu wins over Help when both are seen in one frame, because of the else.
            if (PixGameBase.InputManager.WasClicked("MainMenu"))
            {
                PixGame.Instance.PlaySound("MenuSelect");
                PixGame.Instance.SetGameState("MainMenu");
				PixGameBase.InputManager.ClearPressed();
			}
			else if (PixGameBase.InputManager.WasClicked("ShowHelp"))
			{
				PixGame.Instance.PlaySound("MenuSelect");
				ShowPopup("Click a comic from the list to view it.\n\nFor more options, tap a comic and hold\nuntil a menu appears.",
						  new DialogInput() { Text = "Continue", ButtonName = "ContinueOrBack" });
			}
		}

        void ComicSelected(int index)
        {
            PixGame.Instance.PlaySound("MenuSelect");
            // A plain tap always opens in normal mode; safe mode is reached only through the hold
            // menu.
            ViewComic(index, false);
        }

        void ViewComic(int index, bool safeMode)
        {
            // The viewer looks in "Comics/<name>" for an archive named after the folder and
            // returns false when it finds no image pages, in which case this state stays and shows
            // the error.
            if (ComicViewer.Instance.ViewComic(Path.Combine("Comics", comics[index]), safeMode))
            {
                PixGame.Instance.PushGameState("ComicViewer", false);
            }
            else
            {
                ShowPopup("Comic archive is corrupt,\nempty, or of wrong type.", new DialogInput() { Text = "Continue", ButtonName = "ContinueOrBack" });
            }
        }

        void ShowComicOptions(int index)
        {
            // Each item's AfterExitAction captures the index and runs after the menu closes; both
            // delete entries open a confirm popup whose "Delete" Action calls DeleteComic, and
            // "Close" only exits the menu.
            ShowPopup(new GameMenu(new List<GameMenuItem>() {
                            new GameMenuItem() {Name = "View in Safe Mode (slower)", AfterExitAction = () => ViewComic(index, true), ExitOnSelect = true},
                            new GameMenuItem() {Name = "Delete Local Content", AfterExitAction = () => ShowPopup("This will completely remove the comic\nfrom local storage.", 
                                                                                                               new DialogInput() { Text = "Delete", ButtonName = "Continue", Action = () => DeleteComic(index, false) },
                                                                                                               new DialogInput() { Text = "Cancel", ButtonName = "MenuBack" }), ExitOnSelect = true},
                            new GameMenuItem() {Name = "Delete Image Cache", AfterExitAction = () => ShowPopup("This will free up storage used by\ncached images. They will be re-creatd\nthe next time you read the comic.", 
                                                                                                               new DialogInput() { Text = "Delete", ButtonName = "Continue", Action = () => DeleteComic(index, true) },
                                                                                                               new DialogInput() { Text = "Cancel", ButtonName = "MenuBack" }), ExitOnSelect = true},
                            new GameMenuItem() {Name = "Close", ExitOnSelect = true}}, () => ClosePopup()));            
        }

        /// <summary>
        /// With cacheOnly, every file in the comic's folder is deleted except those whose extension
        /// IsSupportedArchiveType accepts (case-insensitive), so a folder with "x.cbz" and cached
        /// images keeps only "x.cbz". Without it, all files, the folder and the list entry go. Any
        /// exception is swallowed, so a failure part way leaves the remaining files and the comics
        /// entry as they were.
        /// </summary>
        void DeleteComic(int index, bool cacheOnly)
        {
            try
            {
                string comicName = comics[index];
                string comicPath = Path.Combine("Comics", comicName);
				string[] files = PixGame.Instance.StorageManager.GetFileNames(comicPath);
                foreach (string file in files)
                {
                    // Don't delete the archive on cache-only delete
                    if (cacheOnly && ComicViewer.IsSupportedArchiveType(Path.GetExtension(file)))
                        continue;
					PixGame.Instance.StorageManager.DeleteFile(Path.Combine(comicPath, file));
				}

                if (!cacheOnly)
                {
                    // The folder is removed only after the loop above has deleted its files.
                    PixGame.Instance.StorageManager.DeleteDirectory(comicPath);
                    // Removed from comics last, so index stays valid for every step above.
                    comics.RemoveAt(index);
                }
            }
            catch { }
        }
    }
}
