using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// The world point shown at the screen centre, and how much it is magnified.
    /// </summary>
    public class PixCamera
    {
        public Vector2 Position { get; set; }
        public float Zoom { get; set; }

        public PixCamera()
        {
            Zoom = 1f;
        }
    }

    /// <summary>
    /// The running game: one instance, reached through Instance. Each frame it updates the current
    /// scene's objects, and its host has it draw that scene under the camera with the user
    /// interface on top.
    /// </summary>
    public class PixGame : PixGameBase
    {
        public static PixGame Instance { get; private set; }

        /// <summary>
        /// Screen pixels per game pixel.
        /// </summary>
        public static float PixelScale = 1f;

        public PixCamera Camera { get; private set; }

        public PixGame(int screenWidth, int screenHeight)
            : base(screenWidth, screenHeight)
        {
            Instance = this;
            Camera = new PixCamera();
            scene = new PixScene();
        }

        public override void Update(float secondsElapsed)
        {
            base.Update(secondsElapsed);
            scene.Update(secondsElapsed);
        }

        /// <summary>
        /// The scene is sorted by depth; the user interface is drawn in its own order, each element
        /// over the ones before it.
        /// </summary>
        public void Draw()
        {
            ClearScreen(BackgroundColor);

            gameHost.BeginDrawImages(true);
            scene.Draw();
            gameHost.EndDrawImages();

            gameHost.BeginDrawImages(false);
            userInterface.Draw();
            gameHost.EndDrawImages();
        }
    }
}
