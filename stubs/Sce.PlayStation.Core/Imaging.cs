// Stand-in for the PlayStation Mobile SDK's images (Sce.PlayStation.Core.Imaging): PNG, JPEG, GIF
// and BMP files are decoded to RGBA by StbImageSharp. A missing file throws, as on the device.
using System;
using System.IO;
using StbImageSharp;

namespace Sce.PlayStation.Core.Imaging
{
    public struct ImageSize
    {
        public int Width;
        public int Height;
    }

    public class Image : IDisposable
    {
        byte[] fileImage;
        ImageResult decoded;

        public Image(string filename)
            : this(File.ReadAllBytes(filename))
        {
        }

        public Image(byte[] fileImage)
        {
            this.fileImage = fileImage;
        }

        public ImageSize Size
        {
            get
            {
                Decode();
                return new ImageSize { Width = decoded.Width, Height = decoded.Height };
            }
        }

        public void Decode()
        {
            if (decoded == null)
            {
                decoded = ImageResult.FromMemory(fileImage, ColorComponents.RedGreenBlueAlpha);
            }
        }

        /// <summary>
        /// Copies the RGBA pixels, row by row, into buffer.
        /// </summary>
        public void ReadBuffer(byte[] buffer)
        {
            Decode();
            Buffer.BlockCopy(decoded.Data, 0, buffer, 0, decoded.Data.Length);
        }

        public byte[] ToBuffer()
        {
            Decode();
            return (byte[])decoded.Data.Clone();
        }

        public void Dispose()
        {
            fileImage = null;
            decoded = null;
        }
    }
}
