/*
 * Wraps one loaded sound effect under a name. Play fires it at once, optionally at a given volume.
 * CreateInstance returns a separate player that can loop, change volume and be stopped.
 */
namespace PixelEngine
{
    /// <summary>
    /// A named sound effect. Play uses the effect's own player; CreateInstance gives a player of its
    /// own, for looping and volume changes.
    /// </summary>
    public class PixSound
    {
        private SoundEffect soundEffect;

        public string Name { get; private set; }
        public int MaxInstances { get; set; }

        public PixSound(string name, SoundEffect soundEffect)
        {
            Name = name;
            this.soundEffect = soundEffect;
        }

        public void Play()
        {
            soundEffect.Play();
        }

        public void Play(float volume)
        {
            // Pitch and pan are 0, so the sound plays at its normal pitch, centred.
            soundEffect.Play(volume, 0, 0);
        }

        public PixSoundInstance CreateInstance()
        {
            return new PixSoundInstance(soundEffect.CreateInstance());
        }
    }

    public class PixSoundInstance
    {
        private SoundEffectInstance instance;

        public PixSoundInstance(SoundEffectInstance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The loop flag is set on every call before starting, so one instance can be played either
        /// once or looping.
        /// </summary>
        public void Play(bool loop)
        {
            instance.IsLooped = loop;
            instance.Play();
        }

        public void SetVolume(float volume)
        {
            instance.Volume = volume;
        }

        public void Stop()
        {
            instance.Stop();
        }
    }
}
