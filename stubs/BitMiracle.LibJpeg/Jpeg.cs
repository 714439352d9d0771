// Stand-in for the members of BitMiracle.LibJpeg.NET that the package keeps internal (Jpeg,
// DecompressionParameters, IDecompressDestination, LoadedImageAttributes, DCTMethod, DitherMode)
// and that the reader calls. The decoding itself is the package's public classic API, read row by
// row into the destination with the decompression settings applied.
using System.IO;
using BitMiracle.LibJpeg.Classic;

namespace BitMiracle.LibJpeg
{
    /// <summary>
    /// In the order of the package's J_DCT_METHOD.
    /// </summary>
    public enum DCTMethod { IntSlow, IntFast, Float }

    /// <summary>
    /// In the order of the package's J_DITHER_MODE.
    /// </summary>
    public enum DitherMode { None, Ordered, FloydSteinberg }

    /// <summary>
    /// Starts at the library's own defaults.
    /// </summary>
    public class DecompressionParameters
    {
        public DCTMethod DCTMethod { get; set; }
        public DitherMode DitherMode { get; set; }
        public bool DoFancyUpsampling { get; set; }
        public bool TwoPassQuantize { get; set; }

        public DecompressionParameters()
        {
            DCTMethod = DCTMethod.IntSlow;
            DitherMode = DitherMode.FloydSteinberg;
            DoFancyUpsampling = true;
            TwoPassQuantize = true;
        }
    }

    public class LoadedImageAttributes
    {
        public Colorspace Colorspace { get; internal set; }
        public int Width { get; internal set; }
        public int Height { get; internal set; }
    }

    public interface IDecompressDestination
    {
        Stream Output { get; }
        void SetImageAttributes(LoadedImageAttributes parameters);
        void BeginWrite();
        void ProcessPixelsRow(byte[] row);
        void EndWrite();
    }

    public class Jpeg
    {
        public DecompressionParameters DecompressionParameters { get; private set; }

        public Jpeg()
        {
            DecompressionParameters = new DecompressionParameters();
        }

        /// <summary>
        /// Each row handed on holds the samples of one output line: 3 bytes per pixel for RGB, 1 for
        /// grayscale.
        /// </summary>
        public void Decompress(Stream jpeg, IDecompressDestination destination)
        {
            jpeg_decompress_struct decompressor = new jpeg_decompress_struct();
            decompressor.jpeg_stdio_src(jpeg);
            decompressor.jpeg_read_header(true);

            decompressor.Dct_method = (J_DCT_METHOD)DecompressionParameters.DCTMethod;
            decompressor.Dither_mode = (J_DITHER_MODE)DecompressionParameters.DitherMode;
            decompressor.Do_fancy_upsampling = DecompressionParameters.DoFancyUpsampling;
            decompressor.Two_pass_quantize = DecompressionParameters.TwoPassQuantize;

            decompressor.jpeg_start_decompress();
            destination.SetImageAttributes(new LoadedImageAttributes
            {
                Colorspace = (Colorspace)decompressor.Out_color_space,
                Width = decompressor.Output_width,
                Height = decompressor.Output_height
            });

            destination.BeginWrite();
            byte[][] row = { new byte[decompressor.Output_width * decompressor.Output_components] };
            while (decompressor.Output_scanline < decompressor.Output_height)
            {
                decompressor.jpeg_read_scanlines(row, 1);
                destination.ProcessPixelsRow(row[0]);
            }
            destination.EndWrite();

            decompressor.jpeg_finish_decompress();
        }
    }
}
