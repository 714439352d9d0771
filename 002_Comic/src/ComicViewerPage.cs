using Microsoft.Xna.Framework;
using PixelEngine;

namespace Comic
{
    public partial class ComicViewer
    {
        /// <summary>
        /// Shows the page the cache has loaded: its RGB565 pixels go into the cache image's
        /// texture, the page's width fits the screen, and the camera starts at the top of the page.
        /// </summary>
        void UpdatePage()
        {
            PixImage image = currentCache.Image;
            image.Texture.SetPixels(0, currentCache.ImageData, 0, 0, image.Width, image.Height);
            currentSprite.Image = image;

            PixGame.Instance.Camera.Zoom = PixGame.Instance.ScreenWidth / (float)image.Width;
            PixGame.Instance.Camera.Position = new Vector2(0, ScreenTop);
        }
    }
}
