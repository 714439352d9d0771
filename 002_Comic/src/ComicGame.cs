/*
 * Sets up the comic reader on top of the PixGame engine. Initialize installs a process-wide TLS
 * certificate check. LoadContent loads the save state, sprite sheet, font, sounds, input mappings,
 * button images and UI defaults, then registers the four screens and starts on the main menu.
 * Instance gives typed access to the engine's single game object.
 */
using System.Linq;
using System.IO;

using PixelEngine;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace Comic
{   
	public class ComicGame : PixGame
	{
		/// <summary>
		/// The cast throws if the engine's instance is some other PixGame type.
		/// </summary>
		public static new ComicGame Instance { get { return (ComicGame)PixGame.Instance; } } 

        public ComicGame(int screenWidth, int screenHeight) : base(screenWidth, screenHeight)
		{
			
		}

        public override void Initialize()
        {
            base.Initialize();
            // ServicePointManager's callback applies to every HTTPS request the process makes, not
            // only to requests made from this class.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = ComicGame.Validator;
        }

        public static bool Validator(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Accepts a certificate only when the platform reported no policy errors, so a name
            // mismatch, a missing certificate or a chain error rejects the connection.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        public static PixColor WhiteOutlineColor = new PixColor(251, 246, 243);
        public static PixColor YellowBackgroundColor = new PixColor(237, 232, 164);

		public override void LoadContent()
		{
			base.LoadContent();

            AboutDialog.GameNameAndVersion = "ComicStation v1.2";

            // Load the last save state
            PixSaveState.Load();

			// The readable-image requirement is lowered only while the sprite sheet manifest loads
			// and is turned back on right after, so images loaded later are back under the normal
			// setting.
			RequireReadableImages = false;
			DefaultImagePath = "Textures/SpriteSheet";
			// The manifest path is built from DefaultImagePath, so that must be set on the line
			// above first; the as cast yields null if the XML deserializes to another type.
			ImageManifest manifest = DeserializeXml(Path.Combine(DefaultImagePath, "ImageManifest.xml"), typeof(ImageManifest)) as ImageManifest;
			LoadImageManifest(manifest); 
			RequireReadableImages = true;

            DefaultFont = AddFont("MainFont");
			// Tightens the gap between characters by two units of the font's spacing.
			DefaultFont.Spacing -= 2;

            AddSound("MenuSelect");
            AddSound("MenuMove");
            AddSound("MenuBack");
			AddSound("Swipe");

            PixGameBase.InputManager.AddDefaultMappings();
            // Triangle is bound under several action names, while Square is bound only to
            // ShowHelp.
            PixGameBase.InputManager.AddMapping("VisitWebsite", new ButtonMapping(GamePadButtons.Triangle));
            PixGameBase.InputManager.AddMapping("MainMenu", new ButtonMapping(GamePadButtons.Triangle));
            PixGameBase.InputManager.AddMapping("ExitViewer", new ButtonMapping(GamePadButtons.Triangle));
            PixGameBase.InputManager.AddMapping("ShowHelp", new ButtonMapping(GamePadButtons.Square));
            PixGameBase.InputManager.AddMapping("ShowDropbox", new ButtonMapping(GamePadButtons.Triangle));
            PixGameBase.InputManager.AddMapping("ClearDropboxCredentials", new ButtonMapping(GamePadButtons.Triangle));
            PixGameBase.InputManager.AddMapping("OnlineHelp", new ButtonMapping(GamePadButtons.Triangle));
			PixGameBase.InputManager.AddMapping("PreviousPage", new ButtonMapping(GamePadButtons.L));
			PixGameBase.InputManager.AddMapping("NextPage", new ButtonMapping(GamePadButtons.R));
            PixGameBase.InputManager.AddMapping("ToggleComicMenu", new ButtonMapping(GamePadButtons.Select, GamePadButtons.Start));

            PixGameBase.InputManager.SetButtonImage(GamePadButtons.Cross, GetImage("ButtonCross"));
            PixGameBase.InputManager.SetButtonImage(GamePadButtons.Circle, GetImage("ButtonCircle"));
            PixGameBase.InputManager.SetButtonImage(GamePadButtons.Square, GetImage("ButtonSquare"));
            PixGameBase.InputManager.SetButtonImage(GamePadButtons.Triangle, GetImage("ButtonTriangle"));

            PixUI.DefaultPressedNinePatch = Instance.GetImage("ButtonPressed");
			PixUI.DefaultUnpressedNinePatch = Instance.GetImage("ButtonUnpressed");

			TextTouchButton.DefaultTextHorizontalPadding = 15;
			TextTouchButton.DefaultTextVerticalPadding = 15;
			TextTouchButton.DefaultTextColor = PixColor.Black;
			PixUI.DefaultTextColor = PixColor.Black;

            GameMenu.DefaultTextColor = new PixColor(75, 75, 75);
            GameMenu.DefaultTextHighlightColor = PixColor.Black;

			// Screens are registered by name before SetGameState picks MainMenu as the first one
			// shown.
			AddGameState("MainMenu", new MainMenuState());
			AddGameState("StorageViewer", new StorageViewer());
			AddGameState("ComicViewer", new ComicViewer());
			AddGameState("ComicSelector", new ComicSelector());
			SetGameState("MainMenu");
		}

	}

}
