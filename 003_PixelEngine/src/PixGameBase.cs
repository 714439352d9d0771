/*
 * Base game object that sits between a platform host and the game's own code. It keeps named
 * images, sounds, music and fonts, a stack of scenes, a registry and stack of game states,
 * background music with fades, and save-data access. SetGameHost must come before Initialize,
 * because volume, loading, drawing and store calls go to the host. Initialize creates the shared
 * input manager, and LoadContent creates storage and the UI. UpdateInternal clamps each frame step
 * and runs Update, which advances storage, input, UI, state transitions, the current state and
 * music fades in that order. While assets load, each load call may redraw a small loading message.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Audio;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;

namespace PixelEngine
{
    public class PixGameBase
    {
		/// <summary>
		/// Shared by all code and replaced by a fresh generator each time a PixGameBase is
		/// constructed.
		/// </summary>
		public static PixRandom Random;
		/// <summary>
		/// Static and created in Initialize; Update, ResumeGame, SetGameState and popup closing all
		/// use it, so none of them may run before Initialize.
		/// </summary>
		public static PixInputManager InputManager;
		public static bool SupportsTouch = false;
		public static bool IsTouchOnly = false;
		
		public string DefaultImagePath { get; set; }
		public string DefaultSoundPath { get; set; }
		public string DefaultMusicPath { get; set; }
		public string DefaultFontPath { get; set; }
		public bool RequireReadableImages { get; set; }
        /// <summary>
        /// Upper bound on one frame's step, applied in UpdateInternal; the constructor sets it to
        /// 0.05 seconds.
        /// </summary>
        public float MaxSecondsElapsed { get; set; }
        /// <summary>
        /// Divides the host's density in ScreenPPI; the static constructor sets it to 1.
        /// </summary>
        public static float ScreenScale { get; set; }
		public static string WebsiteURL { get; set; }
		
		public static bool SuppressDepthSort { get; set; }
		
		public StorageManager StorageManager { get; private set; }
		
		public PSMHost GameHost
		{
			get { return gameHost; }
		}
		
		public bool IsTrialMode
		{
			get { return gameHost.IsTrialMode; }
		}
		
		public float MsPerFrame
		{
			get { return msPerFrame; }
			set { msPerFrame = value; }
		}
		
		public int ScreenWidth
		{
			get { return screenWidth; }
		}
		
		public int ScreenHeight
		{
			get { return screenHeight; }
		}
		
		/// <summary>
		/// Host density divided by ScreenScale and truncated: 320 PPI at scale 2 gives 160.
		/// </summary>
		public int ScreenPPI
		{
			get { return (int)(gameHost.ScreenPPI / ScreenScale); }
		}
		
		public PixUI UserInterface
		{
			get { return userInterface; }
		}
		
		public PixFont DefaultFont
		{
			get { return defaultFont; }
			set { defaultFont = value; }
		}
		
		/// <summary>
		/// For one store type the area is inset by 10% on each side, so a 1280×720 screen gives
		/// (128, 72, 1024, 576); for any other store it is the whole screen.
		/// </summary>
		public Microsoft.Xna.Framework.Rectangle TitleSafeArea
		{
			get
			{
				if (AppStore.StoreType == EAppStore.Ouya)
				{
					return new Microsoft.Xna.Framework.Rectangle((int)(ScreenWidth*0.1f), (int)(ScreenHeight*0.1f)
						, (int)(ScreenWidth * 0.8f), (int)(ScreenHeight * 0.8f));
				}
				else 
				{
					return new Microsoft.Xna.Framework.Rectangle(0, 0, ScreenWidth, ScreenHeight); 
				}
			}
		}

        public PixColor BackgroundColor
		{
			get { return backgroundColor; }
			set { backgroundColor = value; }
		}
		
		public PixImage SingleWhitePixelImage
		{
			get { return singleWhitePixelImage; }
			set { singleWhitePixelImage = value; }
		}
		
		public float SecondsElapsed
		{
			get { return secondsElapsed; }
		}
		
		public float TotalSecondsElapsed
		{
			get { return totalSecondsElapsed; }
		}
		
		public bool Paused
		{
			get { return paused; }
		}
		
        /// <summary>
        /// Stored in the static input manager, so reading or writing it needs Initialize to have
        /// run.
        /// </summary>
        public virtual bool RumbleEnabled
		{
			get { return InputManager.RumbleEnabled; }
			set { InputManager.RumbleEnabled = value; }
		}
		
		public virtual float MasterVolume
		{
			get { return gameHost.MasterVolume; }
			set { gameHost.MasterVolume = value; }
		}
		
		/// <summary>
		/// A new value reaches the playing track at once; during a fade, the next Update rescales
		/// the volume from this value.
		/// </summary>
		public virtual float MusicVolume
		{
			get { return musicVolume; }
			set 
			{ 
				musicVolume = value;
				if(backgroundMusic != null)
				{
					backgroundMusic.SetVolume(musicVolume);
				}
			}
		}
		
		public bool MusicOverrideEnabled
		{
			get { return musicOverrideEnabled; }
			set { musicOverrideEnabled = value; }
		}
		
		public bool MusicEnabled
		{
			get { return musicEnabled; }
			set { musicEnabled = value; }
		}
		
		public string CurrentGameStateName
		{
			get { return currentGameStateName; }
		}
		
		public PixGameState CurrentGameState
		{
			get { return currentGameState; }
		}
		
		public PixScene Scene
		{
			get { return scene; }
		}
		
		public virtual PixScene UIScene
		{
			get { return scene; }
		}
		
		public bool StorageIsAvailable
		{
			get { return this.StorageManager.IsAvailable; }
		}

		public bool StorageIsResolved
		{
			get { return this.StorageManager.IsResolved; }
		}
		
        /// <summary>
        /// Asset tables keyed by name; adding under an existing name replaces the entry.
        /// </summary>
        protected Dictionary<string, PixImage> images = new Dictionary<string, PixImage>();
        protected Dictionary<string, PixSound> sounds = new Dictionary<string, PixSound>();
        protected Dictionary<string, PixSound> music = new Dictionary<string, PixSound>();
        protected Dictionary<string, PixFont> fonts = new Dictionary<string, PixFont>();
		
		protected PSMHost gameHost;
		
		protected int screenWidth;
		protected int screenHeight;
		
		protected PixColor backgroundColor = PixColor.Black;
		
		protected PixFont defaultFont;
		
		protected float secondsElapsed;
        protected float totalSecondsElapsed;
		
        protected bool paused;
        private bool wasAlreadyPaused = false;

        protected PixImage singleWhitePixelImage;

        protected Dictionary<string, PixGameState> gameStates = new Dictionary<string, PixGameState>();
        /// <summary>
        /// Names of states set aside by PushGameState, restored in reverse order by PopGameState.
        /// </summary>
        protected Stack<string> gameStateStack = new Stack<string>();
        protected PixUI userInterface;
		
		protected PixGameState currentGameState;
        /// <summary>
        /// The previous state while it plays out its exit transition; Update advances it until
        /// UpdateTransitionInternal returns false, then stops it.
        /// </summary>
        protected PixGameState transitionGameState;
		
		protected string currentGameStateName;
		
		protected PixScene scene;
		
        /// <summary>
        /// Scenes set aside by PushScene; PopScene restores the most recent one.
        /// </summary>
        protected Stack<PixScene> sceneStack = new Stack<PixScene>();
		
        protected float msPerFrame;

        protected PixSoundInstance backgroundMusic = null;
		/// <summary>
		/// Name of the track playing or waiting behind a fade out; a repeat request for it while a
		/// track plays is ignored.
		/// </summary>
		private string musicToPlay;
		private float musicFadeInSeconds = 0.0f;
		private float musicFadeOutSeconds = 0.0f;
		/// <summary>
		/// Time into the current fade, shared by fade out and fade in and reset to zero at the
		/// start of each.
		/// </summary>
		private float musicSeconds = 0.0f;
		
		protected float musicVolume = 0.7f;
		
		protected bool musicEnabled = true;
		
		protected bool musicOverrideEnabled = false;
		
		private bool wasTrialMode = false;
		
		/// <summary>
		/// True from StartLoading until the first UpdateInternal; only while it is true does
		/// UpdateLoading draw.
		/// </summary>
		private bool loadingContent = false;
		private StringBuilder loadingSB = new StringBuilder("Loading...");
		/// <summary>
		/// Dots currently in loadingSB, which starts with three.
		/// </summary>
		private int numDots = 3;
		private Stopwatch loadTimer = new Stopwatch();
		
		/// <summary>
		/// Position of the loading text, measured once; zero in loadX means not yet measured.
		/// </summary>
		private float loadX = 0.0f;
		private float loadY = 0.0f;

		static PixGameBase()
		{
			ScreenScale = 1f;
			WebsiteURL = "http://www.studio.example";
		}

        public PixGameBase(int screenWidth, int screenHeight)
        {
            this.screenWidth = screenWidth;
            this.screenHeight = screenHeight;
			
			DefaultFontPath = "Fonts";
			DefaultImagePath = "Textures";
			DefaultSoundPath = "Audio";
			DefaultMusicPath = "Music";
			
			RequireReadableImages = false;
            BackgroundColor = PixColor.Black;
			
			Random = new PixRandom();

            // A 50 ms cap per step, and about 16.67 ms per frame at 60 frames per second.
            MaxSecondsElapsed = 50f / 1000f;
            msPerFrame = 1000f / 60f;
        }

        public void SetGameHost(PSMHost gameHost)
        {
            this.gameHost = gameHost;
        }

        /// <summary>
        /// Setting MasterVolume goes through gameHost, so SetGameHost must be called first.
        /// </summary>
        public virtual void Initialize()
        {
			InputManager = new PixInputManager();
			MasterVolume = 0.7f;
		}
		
		/// <summary>
		/// Starts the loading display before building the UI and the white pixel; the loading text
		/// only appears once DefaultFont is set.
		/// </summary>
		public virtual void LoadContent()
		{
			InitializeStorageManager();
			
			StartLoading();
			
			userInterface = new PixUI(0, 0, screenWidth, screenHeight);
			singleWhitePixelImage = PixImageGen.CreateSinglePixelImage(PixColor.White);		
		}
		
		public void StartLoading()
		{
			loadingContent = true;
			loadTimer.Start();
		}
		
		/// <summary>
		/// Called from the Add methods that load content and from DeserializeXml, it redraws the
		/// screen at most every half second, so a long load still shows progress. Each redraw shows
		/// the text before changing it, cycling in four steps: "Loading...", "Loading", "Loading.",
		/// "Loading..".
		/// </summary>
		public void UpdateLoading()
		{
			if(loadingContent && DefaultFont != null)
			{
				// Measured on the first call, while the text is still "Loading...", so the message
				// sits flush with the bottom-right corner.
				if(loadX == 0)
				{
					float x, y;
					DefaultFont.MeasureString(loadingSB, out x, out y);
					loadX = ScreenWidth - x;
					loadY = screenHeight - y;
				}
				
				// Ticks divided by the timer frequency gives seconds.
				float elapsed = (float)loadTimer.ElapsedTicks / Stopwatch.Frequency;
				if(elapsed > 0.5f)
				{
					loadTimer.Reset();
					loadTimer.Start();
					
					// Clears, draws and presents a whole frame directly, outside the normal update
					// loop.
					gameHost.ClearScreen(PixColor.Black);
					gameHost.BeginDrawImages(false);
					Scene.DrawTextAbsolute(loadingSB, DefaultFont, loadX, loadY, 0, PixColor.White, 1f);
					gameHost.EndDrawImages();
					gameHost.GraphicsContext.SwapBuffers();
					numDots++;
					
					if(numDots > 3)
					{
						loadingSB.Clear();
						loadingSB.Append("Loading");
						numDots = 0;
					}
					else
					{
						loadingSB.Append('.');
					}
				}
			}
		}
		
		private void InitializeStorageManager()
		{
			this.StorageManager = new StorageManager();
		}
		
		/// <summary>
		/// Marks the UI for relayout. With gameSizeOnly the host only recomputes its sprite
		/// transform; otherwise the host resizes its screen as well.
		/// </summary>
		public virtual void ResizeScreen(int newWidth, int newHeight, bool gameSizeOnly)
		{			
			screenWidth = newWidth;
			screenHeight = newHeight;
			
			if(UserInterface != null)
			{
				UserInterface.Width = newWidth;
				UserInterface.Height = newHeight;
				UserInterface.NeedLayoutUpdate = true;
			}
			
			if(gameSizeOnly)
			{
				GameHost.UpdateSpriteTransform();
			}
			else
			{
				GameHost.ResizeScreen(newWidth, newHeight);
			}
		}
		
		public virtual void Run()
		{
			gameHost.Run();
		}
		
		public void PauseGame()
		{
			paused = true;
		}
		
		public void ResumeGame()
		{
			paused = false;
			// Clears presses, so the press that resumed the game is not seen again by game code.
			InputManager.ClearPressed();
		}
		
		public void AddObject(PixObject obj)
		{
			scene.AddObject(obj);
		}
		
		public void RemoveObject(PixObject obj)
		{
			scene.RemoveObject(obj);
		}
		
		public void RemoveAllObjects()
		{
			scene.RemoveAllObjects();
		}
		
		public void RemoveAllObjectsExcept(PixObject keepObject)
		{
			scene.RemoveAllObjectsExcept(keepObject);
		}
		
		public OrderedThreadSafeList<PixObject> GetCollisionGroup(string name)
		{
			return scene.GetCollisionGroup(name);
		}

        public void RegisterForCollisions(PixCollidableObject entity)
        {
            scene.RegisterForCollisions(entity);
        }

        public void UnregisterForCollisions(PixCollidableObject entity)
        {
            scene.UnregisterForCollisions(entity);
        }

        public PixCollidableObject FindClosest(PixCollidableObject entity, string collisionGroup, float maxDistance)
        {
            return scene.FindClosest(entity, collisionGroup, maxDistance);
        }

        public PixCollidableObject FindClosest(float x, float y, string collisionGroup, float maxDistance)
        {
            return scene.FindClosest(x, y, collisionGroup, maxDistance);
        }

        /// <summary>
        /// Each PushScene must be matched by one PopScene; popping an empty stack throws
        /// InvalidOperationException.
        /// </summary>
        public void PushScene(PixScene newScene)
        {
            sceneStack.Push(scene);
            scene = newScene;
        }

        public void PopScene()
        {
            scene = sceneStack.Pop();
        }
		
		/// <summary>
		/// Re-adding a name replaces the state; the Name set here is what SetGameState copies into
		/// currentGameStateName.
		/// </summary>
		public void AddGameState(string name, PixGameState gameState)
		{
			gameState.Name = name;
			gameStates[name] = gameState;
		}
		
		public PixGameState GetGameState(string name)
		{
			return gameStates[name];
		}
		
		public void SetGameState(string name)
		{
			SetGameState(name, true, true);
		}
		
		/// <summary>
		/// Throws KeyNotFoundException for a name that was never added.
		/// </summary>
		public void SetGameState(string name, bool stopPrevious, bool startNew)
		{
			SetGameState(gameStates[name], stopPrevious, startNew);
		}
		
		public void SetGameState(PixGameState state, bool stopPrevious, bool startNew)
		{
			// Drops presses from the frame that caused the switch, so the new state does not act
			// on them.
			InputManager.ClearPressed();
			
			currentGameStateName = state.Name;
			
			if(stopPrevious 
			   && currentGameState != null)
			{
                // Without a transition time the old state stops at once. Otherwise it keeps
                // running as transitionGameState until Update finds its transition done; a state
                // still transitioning from an earlier switch is stopped first, since only one is
                // kept.
                if (state.TransitionSeconds == 0)
                {
                    currentGameState.BeginTransition();
                    currentGameState.Stop();
                }
                else
                {
                    currentGameState.BeginTransition();
                    if (transitionGameState != null) transitionGameState.Stop();
                    transitionGameState = currentGameState;
                }
			}
				
			currentGameState = state;
			// Clears Suspended, so a state resumed from the stack counts as active again.
			currentGameState.Suspended = false;
			// With startNew false the state takes over without Start, which PopGameState uses for
			// states that were only suspended.
			if(startNew) currentGameState.Start();
		}
		
		public void PushGameState(string name)
		{
			PushGameState(name, true, null);
		}
		
		public void PushGameState(string name, bool stopPrevious)
		{
			PushGameState(name, stopPrevious, null);
		}
		
		/// <summary>
		/// When stopPrevious is false, the current state is marked Suspended rather than stopped,
		/// and PopGameState later resumes it without calling Start. resumeAction is stored on that
		/// state and runs just before it is restored.
		/// </summary>
		public void PushGameState(string name, bool stopPrevious, Action resumeAction)
		{
			if(currentGameState != null)
			{
				currentGameState.Suspended = !stopPrevious;
				currentGameState.ResumeAction = resumeAction;
				gameStateStack.Push(currentGameStateName);
			}
			
			SetGameState(name, stopPrevious, true);
		}
		
		/// <summary>
		/// Does nothing on an empty stack. SetGameState stops the state being left or hands it to a
		/// transition, and the restored state is started again only if it had been stopped when
		/// pushed.
		/// </summary>
		public void PopGameState()
		{
			if(gameStateStack.Count > 0)
			{
				PixGameState previousState = gameStates[gameStateStack.Pop()];
				
				if(previousState.ResumeAction != null)
				{
					previousState.ResumeAction();
				}
				
				SetGameState(previousState, true, !previousState.Suspended);
			}
		}
		
		/// <summary>
		/// Each pop runs its resume action and a full switch in turn, so the states in between are
		/// restored and left on the way down.
		/// </summary>
		public void PopAllGameStates()
		{
			while(gameStateStack.Count > 0)
			{
				PopGameState();
			}
		}
		
		public Stream OpenContentStream(string path)
        {
			return gameHost.OpenContentStream(path);
		}
		
		/// <summary>
		/// Returns an object of objectType for the caller to cast, and advances the loading display
		/// first.
		/// </summary>
		public object DeserializeXml(string xmlPath, Type objectType)
		{
			UpdateLoading();
			
			XmlSerializer serializer = new XmlSerializer(objectType);
			
			using(Stream stream = OpenContentStream(xmlPath))
			{
				return serializer.Deserialize(stream);
			}
		}
		
		private byte[] StringToUTF8ByteArray(string pXmlString)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			return encoding.GetBytes(pXmlString);
		}
		
		/// <summary>
		/// Reads the whole content file; disposing the reader also closes the content stream.
		/// </summary>
		public string ReadText(string textPath)
        {
			using(StreamReader sr = new StreamReader(gameHost.OpenContentStream(textPath)))
			{
				return sr.ReadToEnd();
			}
		}
		
        public void LoadImageManifest(ImageManifest manifest)
        {
			LoadImageManifest(manifest, null);
        }
		
        /// <summary>
        /// Plain entries load from DefaultImagePath under their file name, with namePrefix added
        /// only to the key; a null prefix leaves names unchanged. Width and Height are set after
        /// loading because loading resets them to the texture size.
        /// </summary>
        public void LoadImageManifest(ImageManifest manifest, string namePrefix)
        {
			PixImage entryImage;
			
			foreach(ImageManifestEntry entry in manifest.Entries)
			{
				entryImage = AddImage(namePrefix+entry.ImageName, Path.Combine(DefaultImagePath, entry.ImageName));
				entryImage.Width = entry.UsedWidth;
				entryImage.Height = entry.UsedHeight;
			}
			
			PixImage spriteSheet, image;
           	foreach(ImageManifestSpriteSheet entry in manifest.SpriteSheets)
            {
				spriteSheet = AddImage(namePrefix+entry.SpriteSheetName, Path.Combine(DefaultImagePath, entry.SpriteSheetName));
                	
				foreach(ImageManifestSprite sprite in entry.Sprites)
				{
					// Sprites share the sheet's texture and differ only in offset and size. Like
					// sheets and images, sprite names are stored with namePrefix.
					image = new PixImage(spriteSheet);
					image.XOffset = sprite.XOffset;
					image.YOffset = sprite.YOffset;
					image.Width = sprite.Width;
					image.Height = sprite.Height;
					images[namePrefix + sprite.ImageName] = image;
				}
			}
        }

        /// <summary>
        /// The name doubles as the file name under DefaultImagePath.
        /// </summary>
        public PixImage AddImage(string imageName)
        {
            return AddImage(imageName, Path.Combine(DefaultImagePath, imageName));
        }

        /// <summary>
        /// Loads through the host and replaces any image of the same name.
        /// </summary>
        public PixImage AddImage(string imageName, string imagePath)
        {
			UpdateLoading();
			
            PixImage image = gameHost.LoadImage(imageName, imagePath);
			images[imageName] = image;
			return image;
        }
		
		public PixImage AddImage(string imageName, PixImage image)
        {
			UpdateLoading();
			
			images[imageName] = image;
			return image;
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        public PixImage GetImage(string imageName)
        {
			PixImage image;
			images.TryGetValue(imageName, out image);
            return image;
        }
		
		public PixSound AddSound(string soundName)
		{
			return AddSound(soundName, Path.Combine(DefaultSoundPath, soundName));
		}
		
		public PixSound AddSound(string soundName, string soundPath)
		{
			UpdateLoading();
			
			PixSound sound = gameHost.LoadSound(soundName, soundPath);
			sounds[soundName] = sound;
			return sound;
		}
		
		/// <summary>
		/// MaxInstances is set on the sound after it has loaded.
		/// </summary>
		public PixSound AddSound(string soundName, string soundPath, int maxInstances)
		{
			PixSound sound = AddSound(soundName, soundPath);
			sound.MaxInstances = maxInstances;
			return sound;
		}
		
		/// <summary>
		/// Unknown names are ignored.
		/// </summary>
		public void PlaySound(string soundName)
		{
			if(sounds.ContainsKey(soundName))
			{
				sounds[soundName].Play();
			}
		}

        /// <summary>
        /// A volume of zero or less plays nothing.
        /// </summary>
        public void PlaySound(string soundName, float volume)
        {
			if(volume > 0)
			{
                if (sounds.ContainsKey(soundName))
                {
                    sounds[soundName].Play(volume);
                }
            }
        }

        public PixSoundInstance StartSound(string soundName, bool loop)
        {
            return StartSound(soundName, loop, 1, 0, 0);
        }

        public PixSoundInstance StartSound(string soundName, bool loop, float volume)
        {
            return StartSound(soundName, loop, volume, 0, 0);
        }

        /// <summary>
        /// Unlike PlaySound, an unknown name throws KeyNotFoundException.
        /// </summary>
        public PixSoundInstance StartSound(string soundName, bool loop, float volume, float pitch, float pan)
        {
			PixSoundInstance instance = sounds[soundName].CreateInstance();
			instance.Play(loop);
			return instance;
        }

        public PixSound AddMusic(string musicName)
        {
            return AddMusic(musicName, Path.Combine(DefaultMusicPath, musicName));
        }

        /// <summary>
        /// Music loads as a PixSound but is kept in its own table and is played through
        /// PlayBackgroundMusic.
        /// </summary>
        public PixSound AddMusic(string musicName, string musicPath)
        {
			UpdateLoading();
			
			music[musicName] = gameHost.LoadSound(musicName, musicPath);
			return music[musicName];
        }

		public bool PlayBackgroundMusic(string musicName)
		{
			return PlayBackgroundMusic(musicName, 0, 0);
		}
		
		/// <summary>
		/// Returns false only when music is disabled; if the requested track is already the current
		/// one, it keeps playing without a restart. With nothing playing the track starts at once.
		/// With no fade out, the old track stops and the new one starts. Otherwise Update fades the
		/// old track out and then starts the new one.
		/// </summary>
		public bool PlayBackgroundMusic(string musicName, float fadeOutSeconds, float fadeInSeconds)
		{
			if(!musicEnabled) return false;
			else if(backgroundMusic != null
				&& musicName == musicToPlay)
			{
				return true;
			}
			else
			{
				musicFadeOutSeconds = fadeOutSeconds;
				musicFadeInSeconds = fadeInSeconds;
				musicToPlay = musicName;
				
				if(backgroundMusic == null)
				{
					// Nothing is playing, so there is nothing to fade out.
					musicFadeOutSeconds = 0;
					FadeMusicIn();
					return true;
				}
				else if(musicFadeOutSeconds == 0)
				{
					// Keeps musicToPlay, the track just asked for.
					StopBackgroundMusic(false);
					FadeMusicIn();
					return true;
				}
				else
				{
					// Restarts the fade clock; Update lowers the old track over
					// musicFadeOutSeconds and then calls FadeMusicIn.
					musicSeconds = 0;
					return true;
				}
			}
		}
		
		/// <summary>
		/// Starts musicToPlay looping, at full musicVolume or at zero when Update is to fade it in.
		/// Throws if that name was never added with AddMusic.
		/// </summary>
		private void FadeMusicIn()
		{
			musicSeconds = 0.0f;
			backgroundMusic = music[musicToPlay].CreateInstance();
			backgroundMusic.Play(true);
			
			if(musicFadeInSeconds == 0)
			{
				backgroundMusic.SetVolume(musicVolume);
			}
			else
			{
				backgroundMusic.SetVolume(0);
			}
		}
		
		public void StopBackgroundMusic()
		{
			StopBackgroundMusic(true);
		}
		
		/// <summary>
		/// With clearMusicToPlay false the queued name stays, which PlayBackgroundMusic relies on
		/// when it switches tracks without a fade.
		/// </summary>
		public void StopBackgroundMusic(bool clearMusicToPlay)
		{
			if(backgroundMusic != null)
			{
				backgroundMusic.Stop();
				backgroundMusic = null;
				
				if(clearMusicToPlay)
				{
					musicToPlay = null;
				}
			}
		}
		
        public PixFont AddFont(string fontName)
        {
            return AddFont(fontName, Path.Combine(DefaultFontPath, fontName));
        }

        public PixFont AddFont(string fontName, string fontPath)
        {
			UpdateLoading();
			
			PixFont font = gameHost.LoadFont(fontName, fontPath);
			fonts[fontName] = font;
			return font;
		}
		
		public void AddFont(string fontName, PixFont font)
        {
			fonts[fontName] = font;
		}

        /// <summary>
        /// Throws KeyNotFoundException for an unknown name, unlike GetImage.
        /// </summary>
        public PixFont GetFont(string fontName)
        {
            return fonts[fontName];
        }

		public void Exit()
        {
			gameHost.Exit();
		}
		
		public virtual void Exiting()
		{
		}
		
		public virtual void UserSigningIn()
		{
		}
		
		public virtual void UserSignedIn()
		{
		}
		
		public virtual void UserSigningOut()
		{
		}
		
		public virtual void UserSignedOut()
		{
		}
		
		/// <summary>
		/// Remembers the trial status, so RegainedControl can detect a purchase made while the game
		/// was away.
		/// </summary>
		public virtual void LostControl()
		{
			wasTrialMode = IsTrialMode;
		}
		
		/// <summary>
		/// A change from trial to full while away calls GamePurchased once.
		/// </summary>
		public virtual void RegainedControl()
		{
			if(wasTrialMode && !IsTrialMode)
			{
				GamePurchased();
			}
			wasTrialMode = IsTrialMode;
		}
		
		public void Suspend()
		{
			gameHost.Suspend();
		}
		
		public virtual void GamePurchased()
		{
		
		}
		
		public virtual void PurchaseGame()
		{
			gameHost.PurchaseGame();
		}
		
		public void OpenUrl(string url)
		{
			gameHost.OpenURL(url);
		}
		
		public void RateGame()
		{
			gameHost.RateGame();
		}
		
		public void ShowWebsite()
		{
			OpenUrl(WebsiteURL);
		}
		
		public void ShowCompanyInStore()
		{
			gameHost.ShowCompanyInStore();
		}
		
		public void ShowGamePage(string appID)
		{
			gameHost.ShowGamePage(appID);
		}
		
		public void GetKeyboardInput(string title, string description, string defaultText, KeyboardInputCallback callback, object userData)
		{
			gameHost.GetKeyboardInput(title, description, defaultText, callback, userData);
		}

        /// <summary>
        /// Ends the loading display for good, then clamps the step: with the default cap, a 200 ms
        /// hitch advances the game by only 50 ms. SecondsElapsed reports the clamped value.
        /// </summary>
        internal void UpdateInternal(float secondsElapsed)
        {
			loadingContent = false;
			
            if (secondsElapsed > MaxSecondsElapsed)
            {
                secondsElapsed = MaxSecondsElapsed;
            }

            this.secondsElapsed = secondsElapsed;

            Update(secondsElapsed);
        }
		
		/// <summary>
		/// Input and UI are updated before game states, so states see this frame's input. Total
		/// time, transitions and music fades only advance here.
		/// </summary>
		public virtual void Update(float secondsElapsed)
        {
            totalSecondsElapsed += secondsElapsed;
			
			if(StorageManager != null) StorageManager.Update(secondsElapsed);

			InputManager.Update(secondsElapsed);
            InputManager.UpdateUserInterface(userInterface);
            userInterface.Update(secondsElapsed);

            if (AppStore.Leaderboard != null)
            {
                AppStore.Leaderboard.Update(secondsElapsed);
            }

            // The outgoing state keeps updating its transition and is stopped once that reports
            // finished.
            if ((transitionGameState != null)
                && (!transitionGameState.UpdateTransitionInternal(secondsElapsed)))
            {
                transitionGameState.Stop();
                transitionGameState = null;
            }
            // While paused, only a state flagged UpdateWhenPaused runs.
            if (currentGameState != null 
				&& (!paused || currentGameState.UpdateWhenPaused))
			{
				currentGameState.Update(secondsElapsed);
			}

            if (backgroundMusic != null)
            {
                // Fade out takes precedence; a requested fade in only runs once the new track has
                // started.
                if (musicFadeOutSeconds > 0)
                {
                    musicSeconds += secondsElapsed;
                    if (musicSeconds > musicFadeOutSeconds)
                    {
                        // Once the fade out is done, the old track is dropped and the next track
                        // starts, faded in if a fade in was asked for.
                        musicFadeOutSeconds = 0;
                        backgroundMusic.Stop();
                        backgroundMusic = null;
						
						FadeMusicIn();
                    }
                    else
                    {
                        // Volume falls linearly: with a 2 s fade and volume 0.7, at 0.5 s it is (1
                        // − 0.25) × 0.7 = 0.525.
                        backgroundMusic.SetVolume((1 - musicSeconds / musicFadeOutSeconds) * musicVolume);
                    }
                }
                else if (musicFadeInSeconds > 0)
                {
                    musicSeconds += secondsElapsed;
                    if (musicSeconds > musicFadeInSeconds)
                    {
                        backgroundMusic.SetVolume(musicVolume);
                        musicFadeInSeconds = 0;
                    }
                    else
                    {
                        // Volume rises linearly: at 1 s of a 4 s fade with volume 0.8, it is 0.25
                        // × 0.8 = 0.2.
                        backgroundMusic.SetVolume((musicSeconds / musicFadeInSeconds) * musicVolume);
                    }
                }
            }
        }

        public void ClearScreen(PixColor color)
        {
            gameHost.ClearScreen(color);
        }
        
        public void ClearDepth()
        {
            gameHost.ClearDepth();
        }
		
		/// <summary>
		/// StorageManager exists only after LoadContent, so save calls need it to have run.
		/// </summary>
		public Stream OpenSaveFile(string filename, bool readOnly, bool truncate)
		{
			return StorageManager.OpenSaveFile(filename, readOnly, truncate);
		}
		
		public bool SaveFileExists(string filename)
		{
			return StorageManager.FileExists(filename);
		}
		
		public void DeleteSaveFile(string filename)
		{
			StorageManager.DeleteFile(filename);
		}
		
		/// <summary>
		/// Opens the file read-only; objectType must match the type that was written.
		/// </summary>
		public object ReadSaveData(string filename, Type objectType)
		{
			XmlSerializer serializer = new XmlSerializer(objectType);
			
			using(Stream stream = OpenSaveFile(filename, true, false))
			{
				return serializer.Deserialize(stream);
			}
		}
		
		public void WriteSaveData(string filename, object obj)
		{
			// Serializes the runtime type of obj, so reading it back needs that same type.
			XmlSerializer serializer = new XmlSerializer(obj.GetType());
			
			// Opened writable, with truncate set.
			using(Stream stream = OpenSaveFile(filename, false, true))
			{
				serializer.Serialize(stream, obj);
			}
		}
    }

    /// <summary>
    /// Gets the text typed into a keyboard dialog, or null when it was cancelled.
    /// </summary>
    public delegate void KeyboardInputCallback(string text, object userData);
}
