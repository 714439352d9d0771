/*
 * Wraps platform sounds behind a small playback API: SoundEffect keeps one player for quick plays,
 * while CreateInstance gives each caller its own player with looping and volume control. Both
 * multiply their volume by the static MasterVolume, which is 0 until assigned.
 */
using Sce.PlayStation.Core.Audio;

namespace PixelEngine
{
	public class SoundEffect
	{
		Sound sound;
        SoundPlayer player;

		public static float MasterVolume;
		
		public SoundEffect(Sound sound)
		{
			this.sound = sound;
            player = sound.CreatePlayer();
		}

		public void Play()
		{
			Play(1, 0, 0);
		}

		public void Play(float volume, float pitch, float pan)
		{
                player.Volume = volume * MasterVolume;
                // Pitch is an offset from normal speed: 0 plays at rate 1, 0.5 at rate 1.5.
                player.PlaybackRate = pitch + 1;
                player.Pan = pan;
                
                player.Play();
		}

		public SoundEffectInstance CreateInstance()
		{
			return new SoundEffectInstance(sound);
		}
	}
	
	public class SoundEffectInstance
	{
                SoundPlayer player;
		private bool isLooped;
		
		public bool IsLooped
		{
			get { return isLooped; }
			set
			{
                                isLooped = value;
			}
		}
		
		public float Volume
		{
			get { return volume; }
			set
			{
                                volume = value;
                                player.Volume = volume * SoundEffect.MasterVolume;
			}
		}
		private float volume = 1.0f;
		
		public SoundEffectInstance(Sound sound)
		{
                        player = sound.CreatePlayer();
		}

		public void Play()
		{
                        // Looping is applied only here, so changing IsLooped affects a playing
                        // instance at its next Play.
                        player.Loop = isLooped;
                        player.Volume = volume * SoundEffect.MasterVolume;
                        player.Play();
		}

		public void Pause()
		{
                        // Pause stops the player exactly as Stop does.
                        player.Stop();
		}

		public void Resume()
		{
                        player.Play();
		}

		public bool IsPlaying()
		{
			return player.Status == SoundStatus.Playing;
		}

		public void Stop()
		{
                        player.Stop();
		}
	}
}
