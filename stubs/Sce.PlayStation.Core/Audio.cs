// Stand-in for the PlayStation Mobile SDK's sound (Sce.PlayStation.Core.Audio). Nothing is heard:
// a sound checks that its file exists and reads its length from the WAV header, and each Play
// prints one line naming the sound.
using System;
using System.Diagnostics;
using System.IO;

namespace Sce.PlayStation.Core.Audio
{
    public enum SoundStatus { Stopped, Playing }

    public class Sound
    {
        internal string Name { get; private set; }
        internal double Seconds { get; private set; }

        public Sound(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException("No sound file", filename);

            Name = Path.GetFileNameWithoutExtension(filename);
            using (BinaryReader reader = new BinaryReader(File.OpenRead(filename)))
            {
                // RIFF header, then chunks: "fmt " gives the byte rate, "data" the length.
                reader.ReadBytes(12);
                int byteRate = 0;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    string id = new string(reader.ReadChars(4));
                    int size = reader.ReadInt32();
                    long next = reader.BaseStream.Position + size;
                    if (id == "fmt ")
                    {
                        reader.ReadBytes(8);
                        byteRate = reader.ReadInt32();
                    }
                    else if (id == "data" && byteRate > 0)
                    {
                        Seconds = (double)size / byteRate;
                    }
                    reader.BaseStream.Position = next;
                }
            }
        }

        public SoundPlayer CreatePlayer()
        {
            return new SoundPlayer(this);
        }
    }

    public class SoundPlayer
    {
        Sound sound;
        Stopwatch playing = new Stopwatch();

        /// <summary>
        /// Volume and Pan are only stored, since nothing is heard; in the SDK they set the loudness
        /// and the left-right balance of the playing sound.
        /// </summary>
        public float Volume { get; set; }
        public float PlaybackRate { get; set; }
        public float Pan { get; set; }
        public bool Loop { get; set; }

        internal SoundPlayer(Sound sound)
        {
            this.sound = sound;
            Volume = 1;
            PlaybackRate = 1;
        }

        public SoundStatus Status
        {
            get
            {
                bool running = playing.IsRunning && (Loop || playing.Elapsed.TotalSeconds * PlaybackRate < sound.Seconds);
                return running ? SoundStatus.Playing : SoundStatus.Stopped;
            }
        }

        public void Play()
        {
            Console.WriteLine("Sound: " + sound.Name);
            playing.Restart();
        }

        public void Stop()
        {
            playing.Reset();
        }
    }
}
