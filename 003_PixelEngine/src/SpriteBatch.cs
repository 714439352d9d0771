/*
 * Queues textured quads between Begin and End and sends them to the GPU in as few draw calls as it
 * can. Each Draw takes a pooled SpriteBatchItem and fills four vertices from the source rectangle,
 * position, scale and optional rotation. End optionally sorts the queue by depth, copies every
 * item's vertices into one shared array, sets the projection uniform and issues one DrawArrays per
 * run of equal textures. The index buffer is pre-filled for the whole capacity, two triangles per
 * quad, and grows through ResizeBuffer when a frame queues more quads than it holds. Queued items
 * go back to the pool at the next Begin, not at End.
 */
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core;

using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System;
using PixelEngine;
using PSMHelper;

using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;

namespace PixelEngine
{
    /// <summary>
    /// Queue entry for one quad: its texture, its sort depth and four ready-made vertices.
    /// </summary>
    internal class SpriteBatchItem : IInitializable
    {
        public Texture2D Texture;
        public float Depth;
        public VertexPositionColorTexture[] Vertices;

        static public ObjectPool<SpriteBatchItem> Pool = new ObjectPool<SpriteBatchItem>(1024);

        /// <summary>
        /// Empty: reused items are not reset, and every Draw overwrites Vertices, Depth and Texture
        /// before queuing.
        /// </summary>
        public void Initialize()
        {
        }
        
        /// <summary>
        /// Orders by depth first, then by texture hash, so that same-depth items with the same
        /// texture end up next to each other and End can draw them in one call.
        /// </summary>
        public int CompareDepthTexture(SpriteBatchItem other)
        {
            if(other.Depth != Depth)
            {
                return Depth.CompareTo(other.Depth);
            }
            else
            {
                return Texture.GetHashCode().CompareTo(other.Texture.GetHashCode());
            }
        }
    }

    public class SpriteBatch
    {
        const int InitialBatchSize = 1024;
        
        /// <summary>
        /// Per-vertex layout of three floats, four normalized bytes and two floats; it has to match
        /// the fields of VertexPositionColorTexture, whose arrays are uploaded as they are.
        /// </summary>
        private static readonly VertexFormat[] vertexFormat = {
            VertexFormat.Float3,
            VertexFormat.UByte4N,
            VertexFormat.Float2
        };

        /// <summary>
        /// Projection for the current frame buffer combined with the camera matrix; set in Begin
        /// and uploaded as WorldViewProj in End.
        /// </summary>
        private Matrix4 transform;

        GraphicsContext graphicsContext;

        VertexBuffer vertexBuffer;
        VertexPositionColorTexture[] vertices;
        ushort[] indices;

        ShaderProgram shaderProgram;

        /// <summary>
        /// Sine and cosine of the current rotation, set by the rotating Draw just before the
        /// RotatePoint calls that read them.
        /// </summary>
        float s;
        float c;
        
        bool sortByDepth = true;
        List<SpriteBatchItem> items = new List<SpriteBatchItem>();

        /// <summary>
        /// Number of quads the vertex and index arrays hold; it is 0 until the constructor's first
        /// ResizeBuffer.
        /// </summary>
        ushort currentBatchSize = 0;

        public SpriteBatch(GraphicsContext graphicsContext, ShaderProgram shaderProgram)
        {
            this.graphicsContext = graphicsContext;

            ResizeBuffer(InitialBatchSize);

            this.shaderProgram = shaderProgram;
        }

	private void ResizeBuffer(int newSize)
	{
		if (vertexBuffer != null)
		{
		    vertexBuffer.Dispose();
		}

		// Grows by at least 16 quads: from 1024, a request for 1030 gives 1040, while 1100 gives
		// 1100. The counters are ushort, so sizes stay exact only while roundedUpSize * 6 is at
		// most 65535, which is up to 10922 quads.
		ushort roundedUpSize = (ushort)Math.Max(newSize, currentBatchSize + 16);

		vertexBuffer = new VertexBuffer(roundedUpSize * 4, roundedUpSize * 6, vertexFormat);
		Array.Resize(ref vertices, roundedUpSize * 4);

		Array.Resize(ref indices, roundedUpSize * 6);

		// Array.Resize keeps the old entries, so indices are generated only for the new quads,
		// starting at the old capacity.
		ushort numIndices = (ushort)(currentBatchSize * 6);
		ushort face = (ushort)(currentBatchSize * 4);

		while (numIndices < roundedUpSize*6)
		{
		    // Quad vertices come in the order bottom-right, top-right, bottom-left, top-left, so
		    // (2,1,0) and (3,1,2) are its two triangles; for face 4 the indices are 6,5,4,7,5,6.
		    indices[numIndices++] = (ushort)(face + 2);
		    indices[numIndices++] = (ushort)(face + 1);
		    indices[numIndices++] = (ushort)(face + 0);

		    indices[numIndices++] = (ushort)(face + 3);
		    indices[numIndices++] = (ushort)(face + 1);
		    indices[numIndices++] = (ushort)(face + 2);

		    face += 4;
		}

		vertexBuffer.SetIndices(indices);

		currentBatchSize = roundedUpSize;
	}

        public void Begin(bool sortByDepth)
        {
            Begin(sortByDepth, Matrix.Identity);
        }

        public void Begin(bool sortByDepth, Matrix cameraTransform)
        {
            this.sortByDepth = sortByDepth;

            Matrix4 cameraMatrix;

            // Copies the XNA matrix into the platform Matrix4 element by element, keeping each row
            // and column position.
            cameraMatrix.M11 = cameraTransform.M11;
            cameraMatrix.M12 = cameraTransform.M12;
            cameraMatrix.M13 = cameraTransform.M13;
            cameraMatrix.M14 = cameraTransform.M14;
            cameraMatrix.M21 = cameraTransform.M21;
            cameraMatrix.M22 = cameraTransform.M22;
            cameraMatrix.M23 = cameraTransform.M23;
            cameraMatrix.M24 = cameraTransform.M24;
            cameraMatrix.M31 = cameraTransform.M31;
            cameraMatrix.M32 = cameraTransform.M32;
            cameraMatrix.M33 = cameraTransform.M33;
            cameraMatrix.M34 = cameraTransform.M34;
            cameraMatrix.M41 = cameraTransform.M41;
            cameraMatrix.M42 = cameraTransform.M42;
            cameraMatrix.M43 = cameraTransform.M43;
            cameraMatrix.M44 = cameraTransform.M44;

            FrameBuffer frameBuffer = graphicsContext.GetFrameBuffer();
            // The look-at from (0, height) with up (0, -1) flips the y axis, so y = 0 is the top
            // of the frame buffer and y grows downward.
            transform = Matrix4.Ortho(0, frameBuffer.Width, 0, frameBuffer.Height, 0.0f, 1.0f) * Matrix4.LookAt(new Sce.PlayStation.Core.Vector3(0, frameBuffer.Height, 0), new Sce.PlayStation.Core.Vector3(0, frameBuffer.Height, 1), new Sce.PlayStation.Core.Vector3(0, -1, 0));
            transform = transform*cameraMatrix;

            // Items queued for the previous frame return to the pool only here, because End leaves
            // them in the list.
            foreach(SpriteBatchItem item in items)
            {
                SpriteBatchItem.Pool.ReleaseObject(item);
            }

            items.Clear();
        }

        public void Draw(PixImage image, float x, float y, float depth, PixColor color, float scale)
        {
            Rectangle srcRectangle = new Rectangle(0, 0, image.Width, image.Height);
            Draw(image, x, y, ref srcRectangle, depth, color, scale);
        }

        public void Draw(PixImage image, float x, float y, ref Rectangle srcRectangle, float depth, PixColor color, float scale)
        {
            SpriteBatchItem item = SpriteBatchItem.Pool.ObtainObject();

            // Texture coordinates add the image's offset inside its texture and divide by the
            // texture's actual size: XOffset 0, Right 32 and ActualWidth 64 give u = 0.5. The
            // quad's size is the source size times scale, with (x, y) at its top-left.
            item.Vertices = new VertexPositionColorTexture[] 
            { 
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Right) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Bottom) / image.ActualHeight), Color = color, Position = new Vector3(x + srcRectangle.Width*scale, y + srcRectangle.Height*scale, depth) },
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Right) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Top) / image.ActualHeight), Color = color, Position = new Vector3(x + srcRectangle.Width*scale, y, depth) },
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Left) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Bottom) / image.ActualHeight), Color = color, Position = new Vector3(x, y + srcRectangle.Height*scale, depth) },
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Left) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Top) / image.ActualHeight), Color = color, Position = new Vector3(x, y, depth) }
            };

            item.Depth = depth;
            item.Texture = image.Texture;

            items.Add(item);
        }

        public void Draw(PixImage image, ref Rectangle destRectangle, ref Rectangle srcRectangle, float depth, PixColor color, float scale)
        {
            SpriteBatchItem item = SpriteBatchItem.Pool.ObtainObject();

            // Here the quad takes destRectangle's size times scale, while srcRectangle only picks
            // the texture area, so the source is stretched to fit.
            item.Vertices = new VertexPositionColorTexture[] 
            { 
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Right) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Bottom) / image.ActualHeight), Color = color, Position = new Vector3(destRectangle.X + destRectangle.Width*scale, destRectangle.Y + destRectangle.Height*scale, depth) },
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Right) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Top) / image.ActualHeight), Color = color, Position = new Vector3(destRectangle.X + destRectangle.Width*scale, destRectangle.Y, depth) },
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Left) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Bottom) / image.ActualHeight), Color = color, Position = new Vector3(destRectangle.X, destRectangle.Y + destRectangle.Height*scale, depth) },
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Left) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Top) / image.ActualHeight), Color = color, Position = new Vector3(destRectangle.X, destRectangle.Y, depth) }
            };

            item.Depth = depth;
            item.Texture = image.Texture;

            items.Add(item);
        }

        
        public void Draw(PixImage image, float x, float y, float depth, PixColor color, float rotation, Vector2 origin, float scale)
        {
            Rectangle srcRectangle = new Rectangle(0, 0, image.Width, image.Height);
            Draw(image, x, y, ref srcRectangle, depth, color, rotation, origin, scale);
        }

        public void Draw(PixImage image, float x, float y, ref Rectangle srcRectangle, float depth, PixColor color, float rotation, Vector2 origin, float scale)
        {
            // Origin is given in unscaled image pixels, so it is scaled with the quad before being
            // subtracted.
            origin *= scale;

            SpriteBatchItem item = SpriteBatchItem.Pool.ObtainObject();

            s = (float)Math.Sin(rotation);
            c = (float)Math.Cos(rotation);

            item.Vertices = new VertexPositionColorTexture[] 
            { 
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Right) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Bottom) / image.ActualHeight), Color = color, Position = RotatePoint(x, srcRectangle.Width*scale, y, srcRectangle.Height*scale, depth, origin) },
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Right) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Top) / image.ActualHeight), Color = color, Position = RotatePoint(x, srcRectangle.Width*scale, y, 0, depth, origin) },
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Left) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Bottom) / image.ActualHeight), Color = color, Position = RotatePoint(x, 0, y, srcRectangle.Height*scale, depth, origin) },
                new VertexPositionColorTexture() {TextureCoordinate = new Vector2((float)(image.XOffset + srcRectangle.Left) / image.ActualWidth, (float)(image.YOffset + srcRectangle.Top) / image.ActualHeight), Color = color, Position = RotatePoint(x, 0, y, 0, depth, origin) }
            };

            item.Depth = depth;
            item.Texture = image.Texture;

            items.Add(item);
        }
        
        /// <summary>
        /// Shifts the corner so the origin sits at zero, rotates it by the angle held in s and c,
        /// then places it at (xOffset, yOffset), so the origin lands on the drawing position. With
        /// a quarter turn (s = 1, c = 0) and origin 0, corner (32, 0) becomes (0, 32) before the
        /// offset.
        /// </summary>
        private Vector3 RotatePoint(float xOffset, float x, float yOffset, float y, float depth, Vector2 origin)
        {
            x -= origin.X;
            y -= origin.Y;

            float rx = x*c - y*s;
            float ry = x*s + y*c;
            
            return new Vector3(rx + xOffset, ry + yOffset, depth);
        }

        /// <summary>
        /// Draws what was queued since Begin: sorted largest depth first when sorting, in runs of
        /// quads that share a texture.
        /// </summary>
        public void End()
        {
            // An empty queue returns before anything is bound or drawn.
            if (items.Count == 0) return;

            if (sortByDepth)
            {
                // The furthest depth draws first. List.Sort is not stable, so items with the same
                // depth and texture may swap order.
                items.Sort(CompareItemsDescending);
            }

            // Growing has to come before the copy below, since vertices only has room for
            // currentBatchSize quads.
            if (items.Count > currentBatchSize)
            {
                ResizeBuffer(items.Count);
            }

            for (int i = 0; i < items.Count; i++)
            {
                Array.Copy(items[i].Vertices, 0, vertices, i * 4, 4);
            }
            vertexBuffer.SetVertices(vertices);

            graphicsContext.SetShaderProgram(shaderProgram);
            shaderProgram.SetUniformValue(shaderProgram.FindUniform("WorldViewProj"), ref transform);
            graphicsContext.SetVertexBuffer(0, vertexBuffer);

            // Each call draws one run of consecutive items that share a texture. With textures A,
            // A, B it draws 12 indices from 0 at i = 2, then 6 from 12 at i = 3; unsorted A, B, A
            // takes three calls.
            int runStart = 0;
            for (int i = 1; i <= items.Count; i++)
            {
                if (i == items.Count || items[i].Texture != items[runStart].Texture)
                {
                    graphicsContext.SetTexture(0, items[runStart].Texture);
                    graphicsContext.DrawArrays(DrawMode.Triangles, runStart * 6, (i - runStart) * 6);
                    runStart = i;
                }
            }
        }

        /// <summary>
        /// Swapping the arguments reverses CompareDepthTexture, putting larger depths first.
        /// </summary>
        private static int CompareItemsDescending(SpriteBatchItem x, SpriteBatchItem y)
        {
            return y.CompareDepthTexture(x);
        }
    }
}
