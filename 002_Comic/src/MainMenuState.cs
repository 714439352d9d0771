using System;
using System.Collections.Generic;
using PixelEngine;

namespace Comic
{
    /// <summary>
    /// The first screen: a menu leading to the comic list, to Dropbox and to the About dialog.
    /// </summary>
    public class MainMenuState : PopupGameState
    {
        public MainMenuState() : base(PixGame.Instance.GetImage("PopupOutline"))
        {
            PopupTextColor = PixColor.Black;

            ComicPanel panel = new ComicPanel();
            panel.HorizontalAlignment = EHorizontalAlignment.Stretch;
            panel.VerticalAlignment = EVerticalAlignment.Stretch;
            Element = panel;

            PixelEngine.Dock mainDock = new PixelEngine.Dock();
            mainDock.BackgroundColor = ComicGame.YellowBackgroundColor;
            panel.Children.Add(mainDock);

            // Nothing exits the main menu, so the items act without an exit action.
            mainDock.Children.Add(new GameMenu(new List<GameMenuItem>() {
                            new GameMenuItem() {Name = "Comic List", AfterExitAction = () => PixGame.Instance.SetGameState("ComicSelector")},
                            new GameMenuItem() {Name = "Dropbox", AfterExitAction = () => PixGame.Instance.SetGameState("StorageViewer")},
                            new GameMenuItem() {Name = "About", AfterExitAction = ShowAbout}}, null));
        }

        void ShowAbout()
        {
            ShowPopup(new AboutDialog() { CloseAction = ClosePopup });
        }
    }
}
