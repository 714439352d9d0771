using System.Collections.Generic;

namespace PixelEngine
{
    /// <summary>
    /// The list of images and sprite sheets to load, read from XML by LoadImageManifest.
    /// </summary>
    public class ImageManifest
    {
        public List<ImageManifestEntry> Entries = new List<ImageManifestEntry>();
        public List<ImageManifestSpriteSheet> SpriteSheets = new List<ImageManifestSpriteSheet>();
    }

    /// <summary>
    /// One image file, of which only UsedWidth by UsedHeight from the top left is drawn.
    /// </summary>
    public class ImageManifestEntry
    {
        public string ImageName;
        public int UsedWidth;
        public int UsedHeight;
    }

    public class ImageManifestSpriteSheet
    {
        public string SpriteSheetName;
        public List<ImageManifestSprite> Sprites = new List<ImageManifestSprite>();
    }

    /// <summary>
    /// A named part of a sprite sheet.
    /// </summary>
    public class ImageManifestSprite
    {
        public string ImageName;
        public int XOffset;
        public int YOffset;
        public int Width;
        public int Height;
    }
}
