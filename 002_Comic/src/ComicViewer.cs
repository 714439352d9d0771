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
    public partial class ComicViewer : PopupGameState
    {
        public static ComicViewer Instance { get; private set; }

        private PixSprite currentSprite;

        private ImageCache previousCache;
        private ImageCache currentCache;
        private ImageCache nextCache;

        private PixelEngine.Dock mainDock;
        TextBlock debugText;

        Thread cacheAllThread;
        bool firstViewing;

        /// <summary>
        /// Compared in lower case; the order also sets which archive is opened when a folder holds
        /// several, ".cbr" first.
        /// </summary>
        public static string[] SupportedArchiveTypes = { ".cbr", ".cbz", ".cb7", ".rar", ".zip", ".7z" };

        public List<ComicPage> Pages { get; private set; }
        public int PagePos { get; private set; }
        public bool AllPagesLoaded { get; private set; }

        public string ComicName { get; private set; }
        public string ComicDirectory { get; private set; }
        private Stream archiveFile;
        private PixSpriteScene scene;
        private ComicMenuBar menuBar;
        private float velocity;

        public ComicViewer() : base(PixGame.Instance.GetImage("PopupOutline"))
        {
            Instance = this;

            PopupTextColor = PixColor.Black;
            Pages = new List<ComicPage>();
            currentCache = new ImageCache();
            currentSprite = new PixSprite();


            // Main dock
            mainDock = new PixelEngine.Dock();
            Element = mainDock;

            // Debug text
            debugText = new TextBlock() { TextColor = new PixColor(0.75f, 0.75f, 0.75f), Visible = true };
            mainDock.Children.Add(debugText);

            // Menu bar
            menuBar = new ComicMenuBar();
            menuBar.HorizontalAlignment = EHorizontalAlignment.Stretch;
            menuBar.VerticalAlignment = EVerticalAlignment.Stretch;
            menuBar.Visible = false;
            mainDock.Children.Add(menuBar);

            GestureOverlay gestureOverlay = new GestureOverlay();
            gestureOverlay.HorizontalAlignment = EHorizontalAlignment.Stretch;
            gestureOverlay.VerticalAlignment = EVerticalAlignment.Stretch;
            mainDock.Children.Add(gestureOverlay);

            // This is the scene that will hold all the comic objects while we read
            scene = new PixSpriteScene();
        }

        /// <summary>
        /// Matching ignores case, so ".CBZ" and ".cbz" both count.
        /// </summary>
        public static bool IsSupportedArchiveType(string extension)
        {
            string extLower = extension.ToLower();
            foreach (var ext in SupportedArchiveTypes)
            {
                if (extLower == ext) return true;
            }
            return false;
        }

        /// <summary>
        /// Camera Y limit that keeps the page edge at the screen edge. Example: a 2000 high image,
        /// 544 screen, zoom 1 gives -1000 + 272 = -728, and ScreenBottom 728.
        /// </summary>
        public float ScreenTop {
            get {
                // With no image yet there is nothing to scroll, so both limits collapse to 0.
                if (currentSprite.Image == null) return 0; 
                return -(currentSprite.Image.Height / 2) + PixGame.Instance.ScreenHeight / 2 / PixGame.Instance.Camera.Zoom;
            }
        }

        public float ScreenBottom
        {
            get {
                // A page shorter than the screen gives a positive ScreenTop, and the camera stays
                // there, the page's top at the screen's top.
                return Math.Max(ScreenTop, -ScreenTop);
            }
        }


        public override void Start()
        {
            base.Start();

            // The comic has just been opened. Push our scene to the
            // front of the render stack
            PixGame.Instance.PushScene(scene);

            menuBar.Visible = false;
            currentSprite.Image = null;
            // Set to -1 so GoToPage below never treats the bookmark as the page already shown and
            // always loads it.
            PagePos = -1;
            AllPagesLoaded = false;

            // Resume at the last page read
            int bookmarkedPage = 0;
			// The bookmark is keyed by comic name, so folders with the same name share it; if none
			// is stored, reading starts at page 0.
			PixSaveState.TryGetInt(ComicName + "-LastRead", ref bookmarkedPage);
			// A bookmark past the last page was kept for another archive under this name, so
			// reading starts over.
			if (bookmarkedPage >= Pages.Count) bookmarkedPage = 0;

            GoToPage(bookmarkedPage);
            scene.AddObject(currentSprite);

            // A comic never cached before waits behind the caching progress until every page is in.
            if (firstViewing)
            {
                ShowPopup(new ImageCachePopup() { CloseAction = ClosePopup });
            }

            if (!PixSaveState.HasKey("InitialCacheInfo"))
            {
                ShowPopup("Note that comic archives are extracted and\ncached on first viewing. This makes page\nnavigation slower than normal at first.",
                          new DialogInput() { Text = "Continue", ButtonName = "ContinueOrBack" });
                PixSaveState.SetBool("InitialCacheInfo", true);
            }

        }


        /// <summary>
        /// Caching is told to stop and joined before the archive stream is disposed, because the
        /// worker still reads entries from it.
        /// </summary>
        public override void Stop()
        {
            base.Stop();

            // Stop any threads that could still be running
            ComicPage.StopCaching = true;
            if (cacheAllThread != null)
            {
                cacheAllThread.Join();
                cacheAllThread = null;
            }

            // We were just in a comic. Pop the view stack and dispose our objects
			archiveFile.Dispose();
			DisposeCache();
            scene.RemoveAllObjects();
            PixGame.Instance.PopScene();            
        }


        public bool ViewComic(string comicPath, bool safeMode)
        {
            ComicDirectory = comicPath;
            ComicName = Path.GetFileName(comicPath);
            Pages.Clear();

            string archivePath = null;
            // If no file matches, archivePath ends as the last extension tried and the open below
            // fails, giving zero pages.
            foreach (string extension in SupportedArchiveTypes)
            {
                archivePath = Path.Combine(ComicDirectory, ComicName + extension);
                if (PixGame.Instance.SaveFileExists(archivePath)) break;
            }


            // Open the archive and collect all the pages
            try
            {
				archiveFile = PixGame.Instance.OpenSaveFile(archivePath, true, false);
                // Streams are kept open because pages read their entries later, after this method
                // returns; archiveFile is disposed in Stop.
                var archive = SharpCompress.Archives.ArchiveFactory.Open(archiveFile, new SharpCompress.Readers.ReaderOptions { LeaveStreamOpen = true });
                foreach (var entry in archive.Entries)
                {
                    // Skip directories
                    if (entry.IsDirectory) continue;

                    // Make sure this appears to be an image file we can read
                    string extUpper = Path.GetExtension(entry.Key).ToUpper();
                    // Only these image extensions become pages; other entries in the archive are
                    // ignored.
                    if (extUpper != ".JPG" && extUpper != ".JPEG" && extUpper != ".PNG" && extUpper != ".GIF" && extUpper != ".BMP") continue;


					var newPage = new ComicPage() { ArchiveEntry = entry, Directory = ComicDirectory };
					Pages.Add(newPage);
                }
            }
            catch { }

            // Uh, shucks. Entry might not have been an archive at all, or an invalid one
            if (Pages.Count == 0)
            {
                return false;
            }                

            // Sort the entries, then assign them their actual page number
            Pages.Sort();
            int page = 1;
            foreach (ComicPage comicPage in Pages)
            {
                comicPage.PageNumber = page++;
            }


            firstViewing = !PixGame.Instance.SaveFileExists(Path.Combine(ComicDirectory, "_cachedpages"));
            ComicPage.SafeMode = safeMode;
            // Caching runs on its own thread so the viewer can open while the rest of the pages
            // are extracted.
            cacheAllThread = new Thread(ComicPage.CachePages);
            cacheAllThread.Start();


            return true;
        }

        public void SetDebugText(string text)
        {
        }

        private void SetPage()
        {
            velocity = 0;
			// Every page change rewrites the bookmark, so reopening resumes exactly here.
			PixSaveState.SetInt(ComicName + "-LastRead", PagePos);
            menuBar.UpdatePage();
        }


        public bool GoToNextPage()
        {
            // Bounds checks return false at either end so callers can tell nothing happened.
            if (PagePos == Pages.Count - 1) return false;
            currentSprite.Image = null;
            PagePos++;
            GoToPage(PagePos, true);
            return true;
        }

        public bool GoToPreviousPage()
        {
            if (PagePos == 0) return false;
            currentSprite.Image = null;
            PagePos--;
            GoToPage(PagePos, true);
            return true;
        }

        public void GoToPage(int pos)
        {
            GoToPage(pos, false);
        }

        public void GoToPage(int pos, bool forceReload)
        {
            // If we're already here, and we don't need to force a reload, just leave
            if (!forceReload && pos == PagePos) return;

            // Blow away our old cache (if any)
            DisposeCache();

            PagePos = pos;
            SetPage();
            currentCache.SetPage(Pages[PagePos]);


            // Wait until we finish
            while (!currentCache.Loaded) { Thread.Sleep(10); }
            UpdatePage();
        }

        void DisposeCache()
        {
            // Dispose our cache
            currentSprite.Image = null;

            if (currentCache.CurrentPage != null)
            {
                currentCache.Dispose();
            }            
        }

		/// <summary>
		/// Scrolls the camera vertically, clamped to the page; hitting a limit also kills any fling
		/// momentum.
		/// </summary>
		public void MoveY(float y)
		{
			float newY = PixGame.Instance.Camera.Position.Y + y;

			if (newY < ScreenTop)
			{
				newY = ScreenTop;
				velocity = 0;
			}
			else if (newY > ScreenBottom)
			{
				newY = ScreenBottom;
				velocity = 0;
			}
			PixGame.Instance.Camera.Position = new Vector2(PixGame.Instance.Camera.Position.X, newY);
		}


        public void SetVelocity(float velocity)
        {
            this.velocity = velocity;
        }

        public void ToggleMenuBar()
        {
            menuBar.Visible = !menuBar.Visible;         
            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
        }
        

        public override void Update(float secondsElapsed)
        {
            base.Update(secondsElapsed);

            // Set once the caching thread has ended, every page cached but any that failed;
            // ImageCachePopup waits for it.
            if (!AllPagesLoaded)
            {
                AllPagesLoaded = !cacheAllThread.IsAlive;
            }

			if (velocity != 0)
            {
                MoveY(velocity * secondsElapsed);
                // Momentum decays to 80% each frame, independent of frame time, so a fling of 1000
                // is 800 the next frame.
                velocity *= 0.8f;
            }

            // Bring up the nav overlay
            if (PixGameBase.InputManager.WasClicked("ToggleComicMenu"))
            {
                ToggleMenuBar();
            }


            // Page navigation with buttons
            if (PixGameBase.InputManager.WasClicked("Continue"))
            {
                PixGame.Instance.PlaySound("MenuSelect");
                GoToNextPage();
            }
            else if (PixGameBase.InputManager.WasClicked("MenuBack"))
            {
                PixGame.Instance.PlaySound("MenuBack");
                GoToPreviousPage();
            }

            // Check for a pending page
            if (currentSprite.Image == null)
            {
                // Picks up a page whose image was not ready when navigation returned.
                if (currentCache.Loaded)
                {
                    // Cache appears to be done loading the new image
                    UpdatePage();
                }
            }

        }

    }
}
