/*
 * Hosts a PixGame on the PlayStation Mobile runtime. It owns the graphics context, shader and
 * sprite batch, and gives the game calls for loading, drawing, text input, store pages and audio.
 * StartGame must run first: it builds the sprite batch, binds the game to this host and runs the
 * game's Initialize and LoadContent. After that, each Update call times the frame, finishes any
 * pending text dialog, updates and draws the game, swaps buffers and reports whether to keep
 * running. Draw calls belong between BeginDrawImages and EndDrawImages, which bracket one
 * SpriteBatch pass.
 */
using System;
using System.IO;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

using Microsoft.Xna.Framework;

using System.Text;
using System.Diagnostics;

using PixelEngine;
using PSMHelper;

public class PSMHost
{
    /// <summary>
    /// Holds the image most recently built by LoadImage; each call overwrites it and returns that
    /// same object.
    /// </summary>
    private PixImage image;
    private PixGame pixGame;
    private ShaderProgram shaderProgram;

    private SpriteBatch spriteBatch;
    /// <summary>
    /// Non-null only while a text dialog is open: GetKeyboardInput sets it and CheckKeyboardInput
    /// clears it when the dialog finishes.
    /// </summary>
    private TextInputDialog textInputDialog;
    /// <summary>
    /// The callback and user data stored with the open dialog, handed back together when it
    /// finishes.
    /// </summary>
    private KeyboardInputCallback currentInputCallback;

    private object inputUserData;

    public GraphicsContext GraphicsContext { get; private set; }
    public bool IsTrialMode { get; set; }
    /// <summary>
    /// Read by BeginDrawImages at the start of each sprite pass, so a change takes effect at the
    /// next Begin.
    /// </summary>
    public Matrix CameraTransform { get; set; }
    /// <summary>
    /// Applied to each texture when LoadImage creates it; images loaded earlier keep the filter
    /// they were given.
    /// </summary>
    public TextureFilterMode TextureFilterMode { get; set; }

    /// <summary>
    /// Forwards to the static SoundEffect.MasterVolume, so it scales every SoundEffect and
    /// SoundEffectInstance at once.
    /// </summary>
    public float MasterVolume 
    {
        get { return PixelEngine.SoundEffect.MasterVolume; }
        set { PixelEngine.SoundEffect.MasterVolume = value; }
    }

    public int ScreenWidth
    {
        get { return GraphicsContext.Screen.Width; }
    }

    public int ScreenHeight
    {
        get { return GraphicsContext.Screen.Height; }
    }

    public int ScreenPPI
    {
        get { return 220; }
    }

    /// <summary>
    /// The system setting decides whether Cross or Circle confirms; NoButton returns the other one,
    /// so the two never match.
    /// </summary>
    public static GamePadButtons YesButton
    {
        get { return SystemParameters.GamePadButtonMeaning == GamePadButtonMeaning.CrossIsEnter ? GamePadButtons.Cross : GamePadButtons.Circle; }
    }

    public static GamePadButtons NoButton
    {
        get { return SystemParameters.GamePadButtonMeaning == GamePadButtonMeaning.CrossIsEnter ? GamePadButtons.Circle : GamePadButtons.Cross; }
    }

    /// <summary>
    /// Set by Exit and read at the end of Update; nothing sets it back to false.
    /// </summary>
    bool doExit = false;

    Stopwatch timer = new Stopwatch();
    float secondsElapsed = 0;

	/// <summary>
	/// The graphics context is created here, so ScreenWidth and ScreenHeight work even before
	/// StartGame.
	/// </summary>
	public PSMHost()
	{
                CameraTransform = Matrix.Identity;
                
                GraphicsContext = new GraphicsContext();
                TextureFilterMode = TextureFilterMode.Linear;

                AppStore.StoreType = EAppStore.PSM;

		PixGameBase.WebsiteURL = "http://www.studio.example/p/playstation-mobile.html";
        }
	
	/// <summary>
	/// Order matters: the sprite batch exists before the game is attached, and pixGame is set
	/// before Initialize and LoadContent, because LoadImage reads pixGame.RequireReadableImages
	/// while content loads.
	/// </summary>
	public virtual void StartGame(PixGame game)
	{
                shaderProgram = PSMShader.GetSpriteEffect();
                
                spriteBatch = new SpriteBatch(GraphicsContext, shaderProgram);
            
                pixGame = game;
                pixGame.SetGameHost(this);
                pixGame.Initialize();
                pixGame.LoadContent();
	}
	
	/// <summary>
	/// Finds the smallest whole divisor that brings the screen height below maxHeight. With a
	/// 544-pixel-high screen and maxHeight 300, scale 1 gives 544, which is not below; scale 2
	/// gives 272, so scale is 2 and both outputs are half the screen size. maxHeight must be
	/// positive, or the loop never ends.
	/// </summary>
	public void SetScreenScale(int maxHeight, out int newWidth, out int newHeight)
	{
                newWidth = 0;
                newHeight = 0;
                int scale = 0;

		do
		{
			scale++;
			newWidth = GraphicsContext.Screen.Width / scale;
			newHeight = GraphicsContext.Screen.Height / scale;
		} while(newHeight >= maxHeight);

		PixGameBase.ScreenScale = scale;
	}
	
	public void ResizeScreen(int newWidth, int newHeight)
	{
	}
        
	public void UpdateSpriteTransform()
	{
	}
	
	public void Run()
	{
	}
	
	public void Exit()
	{
                doExit = true;
	}

	public void OpenURL(string url)
	{
		// Hands the URL to the system browser through the shell; the store and company page
		// methods below all go through here.
		Shell.Action shellAction = Shell.Action.BrowserAction(url);
		Shell.Execute(ref shellAction);
	}
	
	public void Suspend()
	{
	}
	
	public void RateGame()
	{
                ShowGamePage(AppStore.AppID);
        }

	public void ShowGamePage(string appID)
	{
                // The app ID is inserted into the link's query as given.
                OpenURL("http://p0.dl.playstation.net/p0/psns/psnschk.htm?a=psns%3Abrowse%3Fproduct%3D" + appID + "&type=psm");
        }
	
	public void ShowCompanyInStore()
	{
                OpenURL("http://www.studio.example/p/playstation-mobile.html");
        }

	public void PurchaseGame()
	{
                ShowGamePage(AppStore.UpsellAppID);
        }

	/// <summary>
	/// Only one dialog at a time: a request made while one is open is dropped, and its callback is
	/// never called. A null defaultText opens the dialog empty.
	/// </summary>
	public void GetKeyboardInput(string title, string description, string defaultText, KeyboardInputCallback callback, object userData)
	{
                if(textInputDialog != null)
                {
			return;
                }

                textInputDialog = new TextInputDialog();
                currentInputCallback = callback;
                inputUserData = userData;
                textInputDialog.Text = defaultText != null ? defaultText : "";
                textInputDialog.Open();
	}
        
        /// <summary>
        /// Update calls this while a dialog exists; it reads textInputDialog without a null check,
        /// so it needs an open dialog. When the dialog finishes, the callback gets the typed text
        /// for OK and null for any other result; the dialog is then disposed and cleared so a new
        /// one can be opened.
        /// </summary>
        public void CheckKeyboardInput()
        {           
                if (textInputDialog.State == CommonDialogState.Finished)
                {
                        if (textInputDialog.Result == CommonDialogResult.OK)
                        {
                                currentInputCallback(textInputDialog.Text, inputUserData);
                        }
                        else
                        {
                                currentInputCallback(null, inputUserData);
                        }

                        textInputDialog.Dispose();
                        textInputDialog = null;
                }
        }
    
	/// <summary>
	/// Paths are relative to /Application with .png appended, so names are passed without an
	/// extension. Readable images are loaded as an Image, others directly into a Texture2D; either
	/// way the texture gets the current filter mode and clamps at its edges.
	/// </summary>
	public PixImage LoadImage(string imageName, string imagePath)
	{
                if(pixGame.RequireReadableImages)
                {
                        image = new PixImage(new Image(System.IO.Path.Combine("/Application", imagePath) + ".png"));
                }
                else
                {
                        image = new PixImage(new Texture2D(System.IO.Path.Combine("/Application", imagePath) + ".png", false));
                }

		image.Texture.SetFilter(TextureFilterMode);
                image.Texture.SetWrap(TextureWrapMode.ClampToEdge);
                
                return image;
	}

	public PixFont LoadFont(string name, string fontPath)
	{
		return new PixFont(LoadImage(name, fontPath));
	}

	public PixSound LoadSound(string name, string soundPath)
	{
                // As with images, the path is under /Application, here with .wav appended.
                return new PixSound(name, new SoundEffect(new Sound(System.IO.Path.Combine("/Application", soundPath) + ".wav")));
	}

	public Stream OpenContentStream(string contentPath)
	{
                // Unlike the image and sound loaders, this adds no extension, so contentPath must
                // name the file in full.
                return File.OpenRead(System.IO.Path.Combine("/Application", contentPath));
	}
        
	public void ClearDepth()
	{
                GraphicsContext.Clear(ClearMask.Depth);
        }
	
	public void SetScissorRectangle(Rectangle scissor)
	{
		// Scissor testing is switched on here and never switched off; ClearScissorRectangle
		// instead widens the box to the whole screen.
		GraphicsContext.Enable(EnableMode.ScissorTest, true);
                GraphicsContext.SetScissor(scissor.X, scissor.Y, scissor.Width, scissor.Height);
	}
	
	public void ClearScissorRectangle()
	{
		GraphicsContext.SetScissor(0, 0, ScreenWidth, ScreenHeight);
	}

	public void ClearScreen(PixColor color)
	{
                GraphicsContext.SetClearColor(color.R, color.G, color.B, color.A);
		GraphicsContext.Clear();
	}
	
	public void BeginDrawImages(bool depthEnabled)
	{
		// depthEnabled becomes the batch's sort flag.
		spriteBatch.Begin(depthEnabled, CameraTransform);
	}
	
	public void EndDrawImages()
	{
		spriteBatch.End();
	}

	public void DrawImage(PixImage image, float x, float y, float depth, PixColor color)
	{
                // The int casts truncate toward zero, so 10.9 draws at 10 and -0.5 at 0.
                spriteBatch.Draw(image, (int)x, (int)y, depth, color, 1f);
	}
	
	public void DrawImage(PixImage image, float x, float y, float depth, PixColor color, float scale)
	{
                spriteBatch.Draw(image, (int)x, (int)y, depth, color, scale);
	}

	public void DrawImage(PixImage image, float depth, ref Rectangle destRect, PixColor color)
	{
                // The source is the destination's size taken from the image's top-left corner, so
                // this draws a one-to-one crop of the image rather than stretching it into
                // destRect.
                Rectangle srcRect = new Rectangle(0, 0, destRect.Width, destRect.Height);
                spriteBatch.Draw(image, destRect.X, destRect.Y, ref srcRect, depth, color, 1f);
	}
	
	public void DrawImage(PixImage image, float depth, ref Rectangle destRect, PixColor color, float scale)
	{
                Rectangle srcRect = new Rectangle(0, 0, destRect.Width, destRect.Height);
                spriteBatch.Draw(image, destRect.X, destRect.Y, ref srcRect, depth, color, scale);
	}

	public void DrawImage(PixImage image, float depth, ref Rectangle srcRect, ref Rectangle destRect, PixColor color)
	{
                spriteBatch.Draw(image, ref destRect, ref srcRect, depth, color, 1f);
	}
	
	public void DrawImage(PixImage image, float depth, ref Rectangle srcRect, ref Rectangle destRect, PixColor color, float scale)
	{
                spriteBatch.Draw(image, ref destRect, ref srcRect, depth, color, scale);
	}

	public void DrawImage(PixImage image, float x, float y, float depth, ref Rectangle srcRect, PixColor color)
	{
                spriteBatch.Draw(image, (int)x, (int)y, ref srcRect, depth, color, 1f);
	}

	public void DrawImage(PixImage image, float x, float y, float depth, ref Rectangle srcRect, PixColor color, float scale)
	{                
                // This overload keeps x and y as floats, so sub-pixel positions survive, unlike
                // the other position overloads.
                spriteBatch.Draw(image, x, y, ref srcRect, depth, color, scale);
	}

	public void DrawImage(PixImage image, float x, float y, float depth, PixColor color, float rotation, Vector2 origin, float scale)
	{
                spriteBatch.Draw(image, (int)x, (int)y, depth, color, rotation, origin, scale);
	}
	
	public void DrawImage(PixImage image, float x, float y, float depth, ref Rectangle srcRect, PixColor color, float rotation, Vector2 origin, float scale)
	{
                throw new Exception("Not supported!");
        }
     
	public void DrawText(StringBuilder stringBuilder, PixFont font, float x, float y, float depth, PixColor color, float scale)
	{
                font.DrawString(stringBuilder, (int)x, (int)y, depth, color, scale);
	}
	
	public void BeginDrawModels()
	{
	}

	public void EndDrawModels()
	{
	}

	public bool Update()
	{
                // Stopping before reading yields the time since the previous Update; on the first
                // call the timer has never run, so secondsElapsed is 0. Ticks divided by Frequency
                // gives seconds, for example 166,667 ticks at 10,000,000 per second is about
                // 0.0167.
                timer.Stop();
                secondsElapsed = (float)timer.ElapsedTicks / Stopwatch.Frequency;
                timer.Reset();
                timer.Start();
            
                // A finished dialog's callback runs before the game update, so the game sees the
                // input in this same frame.
                if(textInputDialog != null)
                {
                        CheckKeyboardInput();
                }

                pixGame.UpdateInternal(secondsElapsed);
                pixGame.Draw();
                
                GraphicsContext.SwapBuffers();
                
                // Exiting runs after the final frame is drawn and presented, and from then on
                // Update returns false.
                if(doExit)
                {
                        pixGame.Exiting();
                }
                
                return !doExit;
	}
    
        /// <summary>
        /// The game is notified only once one has been started.
        /// </summary>
        private void OnApplicationPause()
        {
                if(pixGame != null)
                {
			pixGame.LostControl();
                }
        }
        
        /// <summary>
        /// Losing focus does nothing here; only regaining it is passed on.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
                if(focus && pixGame != null)
                {
			pixGame.RegainedControl();
                }
        }
}
