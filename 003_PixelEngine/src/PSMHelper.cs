using System.Runtime.InteropServices;
using Sce.PlayStation.Core.Graphics;
using PixelEngine;

namespace PSMHelper
{
    /// <summary>
    /// The shader the sprite batch draws with: each vertex goes through the WorldViewProj uniform,
    /// and its colour tints the texture.
    /// </summary>
    public static class PSMShader
    {
        public static ShaderProgram GetSpriteEffect()
        {
            return new ShaderProgram("/Application/shaders/Sprite.vcg", "/Application/shaders/Sprite.fcg");
        }
    }

    /// <summary>
    /// One sprite vertex, laid out as the sprite batch's vertex format: Float3, UByte4N, Float2.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct VertexPositionColorTexture
    {
        public Microsoft.Xna.Framework.Vector3 Position;
        public PixColor Color;
        public Microsoft.Xna.Framework.Vector2 TextureCoordinate;
    }
}
