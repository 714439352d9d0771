/*
 * Receives decoded JPEG rows from LibJpeg and writes a downscaled RGB565 image to a stream, using
 * the same width, height, pixels layout as ComicPage's raw files. SetImageAttributes must come
 * first: it picks the output size, resets the row counters, allocates the row buffer and writes
 * the header. ProcessPixelsRow then keeps only the source rows that map to output rows and samples
 * columns by nearest neighbour.
 */
using System;
using System.IO;
using BitMiracle.LibJpeg;

namespace Comic
{
    public class RawImageSaver : BitMiracle.LibJpeg.IDecompressDestination
    {
        Stream outputStream;

        int maxWidth = 0;
        int maxHeight = 0;

        int saveWidth = 0;
        int saveHeight = 0;

        float xScale = 0;
        float yScale = 0;

        /// <summary>
        /// srcRow counts rows received, destRow counts rows written, and nextWriteRow is the next
        /// source row to keep.
        /// </summary>
        int srcRow = 0;
        int destRow = 0;
        int nextWriteRow = 0;

        byte[] destRowData = null;

        bool isGreyscale = false;

        public RawImageSaver(Stream outputStream, int maxWidth, int maxHeight)
        {
            this.outputStream = outputStream;
            this.maxWidth = maxWidth;
            this.maxHeight = maxHeight;
        }

        public void BeginWrite()
        {
        }

        public void EndWrite()
        {

        }

        public Stream Output
        {
            get { return outputStream; }
        }

        public void ProcessPixelsRow(byte[] rowData)
        {
            // Example: a 1920 by 2950 RGB page saves as 960 by 1475 with both scales 2, so rows 0,
            // 2, 4 and so on are kept; yScale is never below 1, so exactly saveHeight rows get
            // written.
            if (srcRow == nextWriteRow)
            {
                int currentCol = 0;
                UInt16 px;
                if (isGreyscale)
                {
                    for (int x = 0; x < saveWidth; x++)
                    {
                        int ind = (int)(x * xScale);
                        // Greyscale rows have one byte per pixel, copied into all three channels;
                        // grey 128 gives 16 | 32<<5 | 16<<11.
                        px = (UInt16)((rowData[ind] >> 3) | ((rowData[ind] >> 2) << 5) | ((rowData[ind] >> 3) << 11));


                        destRowData[currentCol] = (byte)px;
                        destRowData[currentCol + 1] = (byte)(px >> 8);
                        currentCol += 2;
                    }
                }
                else
                {
                    for (int x = 0; x < saveWidth; x++)
                    {
                        // RGB rows have three bytes per pixel with red first, so red lands in the
                        // top five bits.
                        int ind = (int)(x * xScale) * 3;
                        px = (UInt16)((rowData[ind + 2] >> 3) | ((rowData[ind + 1] >> 2) << 5) | ((rowData[ind] >> 3) << 11));


                        destRowData[currentCol] = (byte)px;
                        destRowData[currentCol + 1] = (byte)(px >> 8);
                        currentCol += 2;
                    }
                }


                outputStream.Write(destRowData, 0, destRowData.Length);

                destRow++;
                nextWriteRow = (int)(destRow * yScale);
            }

            srcRow++;
        }
        public void SetImageAttributes(LoadedImageAttributes parameters)
        {
            ComicViewer.Instance.SetDebugText("Got image parameters");

            switch (parameters.Colorspace)
            {
                case Colorspace.Grayscale: isGreyscale = true; break;
                case Colorspace.RGB: isGreyscale = false; break;
                default:
                    // Other colour spaces, such as CMYK, stop decoding with this exception.
                    throw new Exception("Unsupported color space");
            }

            float newWidth = parameters.Width;
            float newHeight = parameters.Height;

            if (newWidth > maxWidth)
            {
                float scale = maxWidth / newWidth;
                newWidth = maxWidth;
                newHeight *= scale;
            }

            if (newHeight > maxHeight)
            {
                float scale = maxHeight / newHeight;
                newHeight = maxHeight;
                newWidth *= scale;
            }

            saveWidth = (int)newWidth;
            saveHeight = (int)newHeight;

            xScale = (float)parameters.Width / saveWidth;
            yScale = (float)parameters.Height / saveHeight;

            nextWriteRow = destRow = srcRow = 0;

            destRowData = new byte[saveWidth * 2];

            outputStream.Write(BitConverter.GetBytes(saveWidth), 0, 4);
            outputStream.Write(BitConverter.GetBytes(saveHeight), 0, 4);
        }
    }
}
