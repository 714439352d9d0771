using System;
using System.Threading;
using System.Linq;
using System.IO;
using PixelEngine;

#if PLATFORM_PSM
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
#endif

namespace Comic
{
    public class ImageCache
    {
        Thread loadThread;

        public PixImage Image { get; set; }
        public ComicPage CurrentPage { get; set; }
        public bool Loaded { get; private set; }
        public byte[] ImageData { get; set; }

        public ImageCache()
        {
            Image = new PixImage();
            Image.Texture = new Sce.PlayStation.Core.Graphics.Texture2D(960, 1475, false, Sce.PlayStation.Core.Graphics.PixelFormat.Rgb565);
        }

        public void SetPage(ComicPage page)
        {
            CurrentPage = page;
            ComicViewer.Instance.SetDebugText("Loading image from cache");
            GetImage();
        }

        void GetImage()
        {
            while (!CurrentPage.IsCached)
            {
                Thread.Sleep(10);
            }
            using (Stream imageFile = PixGame.Instance.OpenSaveFile(CurrentPage.SaveFileName, true, false))
            {
                byte[] buff = new byte[4];
                imageFile.Read(buff, 0, 4);
                Image.Width = BitConverter.ToInt32(buff, 0);
                imageFile.Read(buff, 0, 4);
                Image.Height = BitConverter.ToInt32(buff, 0);

                ImageData = new byte[Image.Width * Image.Height * 2];
                imageFile.Read(ImageData, 0, ImageData.Length);
            }

            Loaded = true;
        }

        public void Dispose()
        {
            if (!Loaded && loadThread != null) loadThread.Join();
            CurrentPage = null;
            Loaded = false;
            ImageData = null;
            System.GC.Collect();
        }
    }
}
