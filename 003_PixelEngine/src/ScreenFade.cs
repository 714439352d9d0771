/*
 * A full-screen drawable made from a single-pixel image of the fade color stretched to the screen
 * size, with an alpha that ramps over a given number of seconds. FadeIn or FadeOut sets the
 * direction and restarts the timer, Update advances the elapsed time and clamps it to the fade
 * length, and Draw turns that progress into alpha and skips drawing when the result is fully
 * transparent.
 */
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    public class ScreenFade : PixDrawable
    {
        public float CurrentValue
        {
            get
            {
                return fadingIn ? secondsSoFar / fadeSeconds : 1 - (secondsSoFar / fadeSeconds);
            }
        }

        private bool fadingIn = false;
        private float fadeSeconds = 0;
        private float secondsSoFar;

        public ScreenFade(PixColor fadeColor, float depth)
        {
            Depth = depth;
            Image = PixImageGen.CreateSinglePixelImage(fadeColor);
            SrcRectangle = new Rectangle(0, 0, PixGame.Instance.ScreenWidth, PixGame.Instance.ScreenHeight);
            DrawAbsolute = true;
        }

        public void FadeIn(float fadeSeconds)
        {
            fadingIn = true;
            this.fadeSeconds = fadeSeconds;
            secondsSoFar = 0;
        }

        public void FadeOut(float fadeSeconds)
        {
            fadingIn = false;
            this.fadeSeconds = fadeSeconds;
            secondsSoFar = 0;
        }

        public override void Update(float secondsElapsed)
        {
            base.Update(secondsElapsed);
            if (fadeSeconds > 0)
            {
                secondsSoFar += secondsElapsed;

                if (secondsSoFar > fadeSeconds)
                    secondsSoFar = fadeSeconds;
            }
        }

        public override void Draw()
        {
            int alpha = 255;
            if (fadeSeconds > 0)
            {
                // Example: at 1 s into a 2 s fade, alpha is (int)(0.5 * 255) = 127, and when
                // fading in it becomes 255 - 127 = 128, so the overlay clears as a fade-in
                // proceeds.
                alpha = (int)((secondsSoFar / fadeSeconds) * 255f);
                if (fadingIn)
                    alpha = 255 - alpha;
            }
            else
            {
                // With no fade length, the overlay is opaque unless a fade-in was requested, so
                // FadeIn(0) hides it at once.
                if (fadingIn)
                {
                    alpha = 0;
                }
            }

            if (alpha != 0)
            {
                Color = new PixColor(255, 255, 255, alpha);
                base.Draw();
            }
        }

    }
}
