/*
 * Entry point that gets screen dimensions from the host, builds the game with them, starts it,
 * then alternates system events and host updates until the host stops.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;

namespace Comic
{
	public class AppMain
	{
		static void Main(string[] args)
		{
			PSMHost host = new PSMHost();

            int screenWidth, screenHeight;
            host.SetScreenScale(960, out screenWidth, out screenHeight);
            ComicGame game = new ComicGame(screenWidth, screenHeight);

            host.StartGame(game);

            bool running;
            do
            {
                // Events are handled before each update; the loop ends once Update returns false.
                SystemEvents.CheckEvents();
                running = host.Update();
            } while (running);
		}
	}
}
