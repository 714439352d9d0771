using System.Linq;

namespace PixelEngine
{
    /// <summary>
    /// Static helpers that build PixImage color arrays. All pixel access goes through
    /// SetTexturePixel and GetTexturePixel, which index row by row as x + y * width, as
    /// PixImage.GetData and FromColorData do, so the width passed in must match the array's.
    /// </summary>
    public class PixImageGen
    {
        /// <summary>
        /// Creates an image that is one pixel and the provided color.
        /// </summary>
        /// <returns>The single pixel image.</returns>
        /// <param name="color">The color of the image.</param>
        public static PixImage CreateSinglePixelImage(PixColor color)
        {
            // A one-element array with width 1 puts (0, 0) at index 0.
            PixColor[] colorData = new PixColor[1];
            SetTexturePixel(ref colorData, 1, 0, 0, color);

            return PixImage.FromColorData(colorData, 1, 1);
        }

        /// <summary>
        /// Creates an image in the form of a rectangle with the provided size, outline color, outline width (1px), and fill color.
        /// </summary>
        /// <returns>The rectangle image.</returns>
        /// <param name="width">The width of the resulting image.</param>
        /// <param name="height">The height of the resulting image.</param>
        /// <param name="outlineColor">The color of the one pixel wide outline rectangle.</param>
        /// <param name="fillColor">The color of the fill color inside the rectangle.</param>
        public static PixImage CreateRectangleImage(int width, int height, PixColor outlineColor, PixColor fillColor)
        {
            return CreateRectangleImage(width, height, outlineColor, 1, fillColor);
        }

        /// <summary>
        /// Creates an image in the form of a rectangle with the provided size, outline color, outline width, and fill color.
        /// </summary>
        /// <returns>The rectangle image.</returns>
        /// <param name="width">Width.</param>
        /// <param name="height">Height.</param>
        /// <param name="outlineColor">Outline color.</param>
        /// <param name="outlineWidth">Outline width.</param>
        /// <param name="fillColor">Fill color.</param>
        public static PixImage CreateRectangleImage(int width, int height, PixColor outlineColor, int outlineWidth, PixColor fillColor)
        {
            // The array holds width * height entries. Zero or negative sizes give an empty image
            // or an exception at allocation.
            PixColor[] colorData = new PixColor[width * height];

            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // A pixel is part of the outline if it lies within outlineWidth of any edge.
                    // If 2 * outlineWidth is at least the width or the height, the whole image is
                    // outline color.
                    if (x < outlineWidth || x >= width - outlineWidth || y < outlineWidth || y >= height - outlineWidth)
                    {
                        SetTexturePixel(ref colorData, width, x, y, outlineColor);
                    }
                    else
                    {
                        SetTexturePixel(ref colorData, width, x, y, fillColor);
                    }
                }
            }

            return PixImage.FromColorData(colorData, width, height);
        }

        /// <summary>
        /// Creates a checkerboard of two colors.
        /// </summary>
        /// <returns>The grid image.</returns>
        /// <param name="gridSize">The size of a grid square within the larger checkerboard.</param>
        /// <param name="gridWidth">The number of horizontal grid squares in the resulting image.</param>
        /// <param name="gridHeight">The number of vertical grid squares in the resulting image.</param>
        /// <param name="color1">The first color.</param>
        /// <param name="color2">The second color.</param>
        public static PixImage CreateGridImage(int gridSize, int gridWidth, int gridHeight, PixColor color1, PixColor color2)
        {
            // Pixel size is the square count times the square size. For example, 4 squares of 8px
            // across gives an image 32 pixels wide.
            int width = gridWidth * gridSize;
            int height = gridHeight * gridSize;

            PixColor[] colorData = new PixColor[width * height];

            for (int x = 0; x < gridWidth; x++)
            {
                for (int y = 0; y < gridHeight; y++)
                {
                    // The square's color alternates by the parity of x + y, so square (0,0) is
                    // color1 and its neighbours are color2.
                    bool isFirstColor = (x + y) % 2 == 0;

                    for (int px = 0; px < gridSize; px++)
                    {
                        for (int py = 0; py < gridSize; py++)
                        {
                            if (isFirstColor)
                            {
                                SetTexturePixel(ref colorData, width, x * gridSize + px, y * gridSize + py, color1);
                            }
                            else
                            {
                                SetTexturePixel(ref colorData, width, x * gridSize + px, y * gridSize + py, color2);
                            }
                        }
                    }
                }
            }

            return PixImage.FromColorData(colorData, width, height);
        }

        /// <summary>
        /// Get an image that has been pixelated by a certain decimation factor.
        /// </summary>
        /// <returns>The pixelated image.</returns>
        /// <param name="sourceImage">Source image.</param>
        /// <param name="decimationFactor">Decimation factor. (e.g., 2 = 2x decimation)</param>
        public static PixImage GetPixelatedImage(PixImage sourceImage, int decimationFactor)
        {
            PixColor[] sourceImageData = sourceImage.GetData();

            // Integer division drops the leftover edge pixels. For example, a 33px source with
            // factor 2 gives 16px. A factor of zero throws DivideByZeroException.
            int destWidth = sourceImage.Width / decimationFactor;
            int destHeight = sourceImage.Height / decimationFactor;

            PixColor[] colorData = new PixColor[destWidth * destHeight];

            for (int x = 0; x < destWidth; x++)
            {
                for (int y = 0; y < destHeight; y++)
                {
                    // Each destination pixel copies the top-left source pixel of its block, with
                    // no averaging. The source data is as wide as the source texture, and a
                    // sub-image's region starts at its offset.
                    SetTexturePixel(ref colorData, destWidth, x, y, GetTexturePixel(ref sourceImageData, sourceImage.ActualWidth, sourceImage.XOffset + x * decimationFactor, sourceImage.YOffset + y * decimationFactor));
                }
            }

            return PixImage.FromColorData(colorData, destWidth, destHeight);
        }


        /// <summary>
        /// Sets a texel within a texture.
        /// </summary>
        /// <param name="data">The texture data array.</param>
        /// <param name="width">Width.</param>
        /// <param name="x">Texel X.</param>
        /// <param name="y">Texel Y.</param>
        /// <param name="color">Color.</param>
        public static void SetTexturePixel(ref PixColor[] data, int width, int x, int y, PixColor color)
        {
            // Callers must pass the width the array was laid out with, or writes land in the
            // wrong place or out of range.
            data[x + (y * width)] = color;
        }


        /// <summary>
        /// Gets a texel from a texture.
        /// </summary>
        /// <returns>The texture pixel.</returns>
        /// <param name="data">The texture data array.</param>
        /// <param name="width">Image width.</param>
        /// <param name="x">Texel X.</param>
        /// <param name="y">Texel Y.</param>
        public static PixColor GetTexturePixel(ref PixColor[] data, int width, int x, int y)
        {
            // Uses the same x + y * width layout as SetTexturePixel, so reads and writes agree.
            return data[x + (y * width)];
        }
    }
}
