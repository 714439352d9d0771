// Stand-in for the PlayStation Mobile SDK's graphics (Sce.PlayStation.Core.Graphics). Headless:
// the screen is the Vita's 960x544, drawing calls are checked and accepted but shown nowhere, and
// SwapBuffers waits for the next 1/60 s tick as the device waits for vsync. Textures keep their
// pixels and vertex buffers their vertices, so what the program puts on screen can be read back.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using Sce.PlayStation.Core.Imaging;

namespace Sce.PlayStation.Core.Graphics
{
    public enum PixelFormat { None, Rgba, Rgb565 }

    public enum TextureFilterMode { Nearest, Linear }

    public enum TextureWrapMode { ClampToEdge, Repeat }

    [Flags]
    public enum ClearMask { None = 0, Color = 1, Depth = 2, All = 3 }

    public enum EnableMode { None, ScissorTest }

    public enum VertexFormat { None, Float2, Float3, UByte4N }

    public enum DrawMode { Triangles }

    public class FrameBuffer
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        internal FrameBuffer(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }

    public class GraphicsContext
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        VertexBuffer vertexBuffer;
        ShaderProgram shaderProgram;

        public FrameBuffer Screen { get; private set; }

        public GraphicsContext()
        {
            Screen = new FrameBuffer(960, 544);
        }

        public FrameBuffer GetFrameBuffer()
        {
            return Screen;
        }

        public void SetClearColor(int r, int g, int b, int a)
        {
        }

        public void Clear()
        {
            Clear(ClearMask.All);
        }

        public void Clear(ClearMask mask)
        {
        }

        public void Enable(EnableMode mode, bool status)
        {
        }

        public void SetScissor(int x, int y, int width, int height)
        {
        }

        public void SetShaderProgram(ShaderProgram program)
        {
            shaderProgram = program;
        }

        public void SetVertexBuffer(int index, VertexBuffer buffer)
        {
            vertexBuffer = buffer;
        }

        public VertexBuffer GetVertexBuffer(int index)
        {
            return vertexBuffer;
        }

        public void SetTexture(int index, Texture2D texture)
        {
        }

        /// <summary>
        /// Draws count indices from first: they must lie inside the bound vertex buffer.
        /// </summary>
        public void DrawArrays(DrawMode mode, int first, int count)
        {
            if (shaderProgram == null || vertexBuffer == null)
                throw new InvalidOperationException("No shader program or vertex buffer is set");
            if (first < 0 || first + count > vertexBuffer.IndexCount)
                throw new ArgumentOutOfRangeException("count", "Indices past the end of the vertex buffer");
        }

        public void SwapBuffers()
        {
            double next = (Math.Floor(clock.Elapsed.TotalSeconds * 60) + 1) / 60;
            while (clock.Elapsed.TotalSeconds < next)
            {
                Thread.Sleep(1);
            }
        }
    }

    public class Texture2D
    {
        public int Width { get; private set; }
        public int Height { get; private set; }
        public PixelFormat Format { get; private set; }

        /// <summary>
        /// The texture's pixels, row by row: 4 bytes per pixel for Rgba, 2 for Rgb565.
        /// </summary>
        public byte[] Pixels { get; private set; }

        public Texture2D(int width, int height, bool mipmap, PixelFormat format)
        {
            Width = width;
            Height = height;
            Format = format;
            Pixels = new byte[width * height * BytesPerPixel];
        }

        public Texture2D(string filename, bool mipmap)
            : this(File.ReadAllBytes(filename), mipmap, PixelFormat.Rgba)
        {
        }

        public Texture2D(byte[] fileImage, bool mipmap, PixelFormat format)
        {
            using (Image image = new Image(fileImage))
            {
                image.Decode();
                Width = image.Size.Width;
                Height = image.Size.Height;
                Format = PixelFormat.Rgba;
                Pixels = image.ToBuffer();
            }
        }

        int BytesPerPixel
        {
            get { return Format == PixelFormat.Rgb565 ? 2 : 4; }
        }

        public void SetFilter(TextureFilterMode filter)
        {
        }

        public void SetWrap(TextureWrapMode wrap)
        {
        }

        public void SetPixels(int level, byte[] pixels)
        {
            SetPixels(level, pixels, 0, 0, Width, Height);
        }

        /// <summary>
        /// Copies a dw x dh block of rows into the texture at (dx, dy).
        /// </summary>
        public void SetPixels(int level, byte[] pixels, int dx, int dy, int dw, int dh)
        {
            if (dx < 0 || dy < 0 || dx + dw > Width || dy + dh > Height || pixels.Length < dw * dh * BytesPerPixel)
                throw new ArgumentException("The pixels do not fit the texture");

            int rowBytes = dw * BytesPerPixel;
            for (int y = 0; y < dh; y++)
            {
                Buffer.BlockCopy(pixels, y * rowBytes, Pixels, ((dy + y) * Width + dx) * BytesPerPixel, rowBytes);
            }
        }
    }

    /// <summary>
    /// Reads the vertex and fragment shader sources, so a missing file fails as on the device, and
    /// knows the uniforms they declare.
    /// </summary>
    public class ShaderProgram
    {
        List<string> uniforms = new List<string>();

        public ShaderProgram(string vertexProgramFile, string fragmentProgramFile)
        {
            string source = File.ReadAllText(vertexProgramFile) + File.ReadAllText(fragmentProgramFile);
            foreach (Match match in Regex.Matches(source, @"uniform\s+\w+\s+(\w+)"))
            {
                uniforms.Add(match.Groups[1].Value);
            }
        }

        public int FindUniform(string name)
        {
            return uniforms.IndexOf(name);
        }

        public void SetUniformValue(int index, ref Matrix4 value)
        {
            if (index < 0 || index >= uniforms.Count)
                throw new ArgumentOutOfRangeException("index");
        }
    }

    public class VertexBuffer : IDisposable
    {
        public int VertexCount { get; private set; }
        public int IndexCount { get; private set; }

        /// <summary>
        /// The vertices last set, so where things are drawn can be read back.
        /// </summary>
        public Array Vertices { get; private set; }

        public VertexBuffer(int vertexCount, int indexCount, params VertexFormat[] formats)
        {
            VertexCount = vertexCount;
            IndexCount = indexCount;
        }

        public void SetIndices(ushort[] indices)
        {
            if (indices.Length > IndexCount)
                throw new ArgumentException("More indices than the buffer holds");
        }

        public void SetVertices(Array vertices)
        {
            if (vertices.Length > VertexCount)
                throw new ArgumentException("More vertices than the buffer holds");
            Vertices = vertices;
        }

        public void Dispose()
        {
        }
    }
}
