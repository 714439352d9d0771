/*
 * Turns each image entry of a comic archive into a raw 16-bit file on save storage and tracks
 * which pages are done. CachePages walks every page of ComicViewer.Instance, always taking the one
 * nearest the viewer's current position next. It calls SaveImage for that page and records it in a
 * per-comic list file. SaveImage decodes the entry, scales it to fit 960 by 1475 and writes width,
 * height and RGB565 pixels, then sets IsCached, which ImageCache waits on before reading the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using PixelEngine;
using BitMiracle.LibJpeg;
using SharpCompress.Archives;

namespace Comic
{
    public class ComicPage : IComparable
    {
        /// <summary>
        /// Checked after each page; setting it ends CachePages once the page in progress is done,
        /// and it is reset to false there and at the start of each run.
        /// </summary>
        public static bool StopCaching { get; set; }
        public static int PageCaching { get; set; }

        public static bool SafeMode { get; set; }

        public IArchiveEntry ArchiveEntry { get; set; }

        public bool IsCached { get; private set; }
        public string Directory { get; set; }
        public int PageNumber { get; set; }

        public string SaveFileName
        {
            get
            {
                // Example: PageNumber 7 gives 00007.raw inside Directory; the padding keeps five
                // digits up to page 99999.
                return (Path.Combine(Directory, PageNumber.ToString("00000") + ".raw"));
            }
        }

        #region Caching

        /// <summary>
        /// Maps SaveFileName to true for pages known to be fully written; only the keys matter, and
        /// the set is shared by all pages of the comic being cached.
        /// </summary>
        static Dictionary<string, bool> cachedPages = new Dictionary<string, bool>();

        public static void CachePages()
        {
            List<int> pagesToLoad = new List<int>();

            ComicPage.StopCaching = false;

            for (int i = 0; i < ComicViewer.Instance.Pages.Count; i++)
            {
                pagesToLoad.Add(i);
            }

            ComicPage.PageCaching = 0;

            try
            {
                LoadCachedPages();

                while (pagesToLoad.Count > 0)
                {
                    ComicPage.PageCaching++;
                    var currentPage = ComicViewer.Instance.PagePos;
                    // Re-sorted on every pass with the viewer's position read fresh, so pages
                    // nearest wherever the reader has moved come first; with PagePos 5 the order
                    // is 5, then 4 or 6, then 3 or 7, with ties in either order since List.Sort is
                    // unstable.
                    pagesToLoad.Sort((a, b) => (Math.Abs(a - currentPage).CompareTo(Math.Abs(b - currentPage))));
                    int page = pagesToLoad[0];
                    pagesToLoad.RemoveAt(0);

                    try
                    {
                        // Forces a rewrite when the page is not in the list, so a raw file left by
                        // an interrupted run without a record is rebuilt instead of reused.
                        ComicViewer.Instance.Pages[page].SaveImage(!cachedPages.ContainsKey(ComicViewer.Instance.Pages[page].SaveFileName));
                        cachedPages[ComicViewer.Instance.Pages[page].SaveFileName] = true;
                        // The whole list file is rewritten after every page, so progress survives
                        // if caching stops midway.
                        SaveCachedPages();
                    }
                    catch
                    {
                        // A page that fails, such as one that does not decode, stays uncached, and
                        // the pages after it are still cached.
                    }

                    if (ComicPage.StopCaching)
                    {
                        ComicPage.StopCaching = false;
                        break;
                    }
                }
            }
            catch
            {
                // cache is not required
            }
        }

        private static void LoadCachedPages()
        {
            cachedPages.Clear();

            if (!PixGame.Instance.SaveFileExists(System.IO.Path.Combine(ComicViewer.Instance.ComicDirectory, "_cachedpages")))
            {
                return;
            }

            try
            {
                using (Stream saveFile = PixGame.Instance.OpenSaveFile(System.IO.Path.Combine(ComicViewer.Instance.ComicDirectory, "_cachedpages"), true, false))
                using (StreamReader reader = new StreamReader(saveFile))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        // One saved file name per line, as SaveCachedPages writes them; a read
                        // error keeps whatever lines were read before it.
                        cachedPages[line] = true;
                    }
                }
            }
            catch
            {

            }
        }

        private static void SaveCachedPages()
        {
            try
            {
                using (Stream saveFile = PixGame.Instance.OpenSaveFile(System.IO.Path.Combine(ComicViewer.Instance.ComicDirectory, "_cachedpages"), false, true))
                using (StreamWriter writer = new StreamWriter(saveFile))
                {
                    foreach (var cachedPage in cachedPages.Keys)
                    {
                        writer.WriteLine(cachedPage);
                    }
                }
            }
            catch
            {

            }
        }
        #endregion

        #region IComparable implementation
        public int CompareTo(object obj)
        {
            // Orders pages by their archive entry key string, so sorting follows the file names in
            // the archive; obj must be a ComicPage or this throws.
            return ArchiveEntry.Key.CompareTo((obj as ComicPage).ArchiveEntry.Key);
        }
        #endregion

        public void SaveImage(bool force)
        {
            if (force || !PixGame.Instance.SaveFileExists(SaveFileName))
            {
                ComicViewer.Instance.SetDebugText("UnRar Image");

                string ext = Path.GetExtension(ArchiveEntry.Key).ToLower();

                if (ComicPage.SafeMode && (ext == ".jpg" || ext == ".jpeg"))
                {
                    using (var s = PixGame.Instance.OpenSaveFile(SaveFileName, false, true))
                    {
                        var jpeg = new Jpeg();
                        // Fast integer DCT, ordered dither, no fancy upsampling and one-pass
                        // quantizing trade image quality for less time and memory.
                        jpeg.DecompressionParameters.DCTMethod = DCTMethod.IntFast;
                        jpeg.DecompressionParameters.DitherMode = DitherMode.Ordered;
                        jpeg.DecompressionParameters.DoFancyUpsampling = false;
                        jpeg.DecompressionParameters.TwoPassQuantize = false;

                        byte[] imageBytes = new byte[ArchiveEntry.Size];
                        using (MemoryStream memStream = new MemoryStream(imageBytes))
                        {
                            ComicViewer.Instance.SetDebugText("Write to memory stream");
                            ArchiveEntry.WriteTo(memStream);
                            memStream.Seek(0, SeekOrigin.Begin);

                            try
                            {
                                ComicViewer.Instance.SetDebugText("Decompressing jpeg");
                                // RawImageSaver streams decoded rows straight into the save file
                                // under the 960 by 1475 limit; decode errors are swallowed here,
                                // so the page is still marked cached below.
                                jpeg.Decompress(memStream, new RawImageSaver(s, 960, 1475));
                            }
                            catch (Exception)
                            {
                                // ignore exception here
                            }
                        }
                    }
                }
                else
                {
                    Sce.PlayStation.Core.Imaging.Image image = null;

                    ComicViewer.Instance.SetDebugText("Allocating memory");
                    byte[] imageBytes = new byte[ArchiveEntry.Size];
                    using (MemoryStream memStream = new MemoryStream(imageBytes))
                    {
                        ComicViewer.Instance.SetDebugText("Write to memory stream");
                        ArchiveEntry.WriteTo(memStream);

                        ComicViewer.Instance.SetDebugText("Create image");
                        image = new Sce.PlayStation.Core.Imaging.Image(imageBytes);
                    }

                    imageBytes = null;

                    image.Decode();
                    byte[] imageData = new byte[image.Size.Width * image.Size.Height * 4];
                    image.ReadBuffer(imageData);

                    // Downsize
                    bool resize = false;

                    int maxWidth = Math.Min(Math.Max(ComicGame.Instance.ScreenWidth, ComicGame.Instance.ScreenHeight), 960);
                    float newWidth = image.Size.Width;
                    float newHeight = image.Size.Height;

                    // Example: a 1200 by 1800 page scales by 0.8 to 960 by 1440, which fits; 1000
                    // by 2000 becomes 960 by 1920, then the height check scales it to about 737 by
                    // 1475.
                    if (newWidth > maxWidth)
                    {
                        float scale = maxWidth / newWidth;
                        newWidth = maxWidth;
                        newHeight *= scale;
                        resize = true;
                    }

                    int maxHeight = 1475;
                    if (newHeight > maxHeight)
                    {
                        float scale = maxHeight / newHeight;
                        newHeight = maxHeight;
                        newWidth *= scale;
                        resize = true;
                    }

                    ComicViewer.Instance.SetDebugText("Got image buffer");

                    int width = image.Size.Width;
                    int height = image.Size.Height;

                    image.Dispose();
                    image = null;

                    ComicViewer.Instance.SetDebugText("Resize image");
                    float xScale = width / newWidth;
                    float yScale = height / newHeight;

                    int srcWidth = width * 4;
                    // Output pixels take 2 bytes and are written back into imageData from the
                    // start. Each output pixel's offset is at most half its source's offset, so
                    // later source pixels are read before they are overwritten.
                    int dstWidth = ((int)(newWidth)) * 2;
                    int dstIndex = 0;
                    for (int y = 0; y < (int)newHeight; y++)
                    {
                        for (int x = 0; x < (int)newWidth; x++)
                        {
                            int sx = (int)(x * xScale);
                            int sy = (int)(y * yScale);
                            int ind = sy * srcWidth + sx * 4;

                            // Packs RGBA bytes into RGB565 with red from byte 0 in the top five
                            // bits; pure red 255,0,0 gives 0xF800, which is stored low byte first
                            // as 00 then F8.
                            UInt16 px = (UInt16)((imageData[ind + 2] >> 3) | ((imageData[ind + 1] >> 2) << 5) | ((imageData[ind] >> 3) << 11));
                            imageData[dstIndex] = (byte)px;
                            imageData[dstIndex + 1] = (byte)(px >> 8);
                            dstIndex += 2;
                        }
                    }

                    width = (int)newWidth;
                    height = (int)newHeight;

                    ComicViewer.Instance.SetDebugText("Save image");

                    using (var s = PixGame.Instance.OpenSaveFile(SaveFileName, false, true))
                    {
                        // File layout is width and height as 4-byte BitConverter integers, then
                        // width times height 2-byte pixels, the same layout ImageCache reads and
                        // RawImageSaver writes.
                        s.Write(BitConverter.GetBytes(width), 0, 4);
                        s.Write(BitConverter.GetBytes(height), 0, 4);
                        s.Write(imageData, 0, width * height * 2);                        
                    }

                    imageData = null;
                }
            }

            ComicViewer.Instance.SetDebugText("Image is cached");
            // Set on every path, including when the file already existed, so anything waiting on
            // IsCached can go on.
            IsCached = true;
        }
    }
}
