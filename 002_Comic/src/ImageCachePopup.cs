/*
 * Shows caching progress while ComicViewer's caching thread runs. DrawContents rewrites the "Page
 * n of total" text only when ComicPage.PageCaching has changed, and HandleInput closes the dialog
 * and goes to the first page once the viewer reports AllPagesLoaded.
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
    public class ImageCachePopup : InputDialog
    {
        TextBlock progressText;

        public ImageCachePopup() : base(PixGame.Instance.GetImage("PopupOutline"))
        {
            VerticalStack mainStack = new VerticalStack();

            mainStack.Children.Add(new TextBlock("Caching Image Data...\n") { TextColor = PixColor.Black });
            progressText = new TextBlock() { TextColor = PixColor.Black };
            mainStack.Children.Add(progressText);

            SetContents(mainStack);
        }

        public override void HandleInput(PixInputManager inputManager)
        {
            base.HandleInput(inputManager);

            if (ComicViewer.Instance.AllPagesLoaded)
            {
                // CloseAction is set by whoever opens the dialog; ComicViewer sets it to its
                // ClosePopup.
                CloseAction();
                ComicViewer.Instance.GoToPage(0);
            }
        }

        /// <summary>
        /// Starts at -1 so the first draw always writes the text.
        /// </summary>
        int page = -1;
        protected override void DrawContents()
        {
            if (page != ComicPage.PageCaching)
            {
                page = ComicPage.PageCaching;
                progressText.Text = "Page " + page + " of " + ComicViewer.Instance.Pages.Count;
            }
            base.DrawContents();
        }
    }
}
