using System;

namespace PixelEngine
{
    /// <summary>
    /// One screen of the game. The game starts it, updates it each frame while it is current, and
    /// stops it when another takes over; a state left with a transition time is stopped once that
    /// time has run out.
    /// </summary>
    public class PixGameState
    {
        private float transitionSecondsElapsed;

        public string Name { get; set; }
        public bool Suspended { get; set; }
        public Action ResumeAction { get; set; }
        public float TransitionSeconds { get; set; }
        public bool UpdateWhenPaused { get; set; }

        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        public virtual void Update(float secondsElapsed)
        {
        }

        public virtual void BeginTransition()
        {
            transitionSecondsElapsed = 0;
        }

        /// <summary>
        /// False once the transition is over.
        /// </summary>
        public bool UpdateTransitionInternal(float secondsElapsed)
        {
            transitionSecondsElapsed += secondsElapsed;
            return transitionSecondsElapsed < TransitionSeconds;
        }
    }

    /// <summary>
    /// A state shown as a user interface: starting it makes its element the interface root.
    /// </summary>
    public class UIGameState : PixGameState
    {
        private UIElement shownRoot;

        public virtual UIElement Element { get; protected set; }

        public override void Start()
        {
            base.Start();
            PixGame.Instance.UserInterface.RootUIElement = Element;
            shownRoot = null;
        }

        /// <summary>
        /// A state resumed by PopGameState is not started again, so the root it showed while it ran
        /// is put back here.
        /// </summary>
        public override void Update(float secondsElapsed)
        {
            base.Update(secondsElapsed);

            PixUI userInterface = PixGame.Instance.UserInterface;
            if (shownRoot == null)
            {
                shownRoot = userInterface.RootUIElement;
            }
            else if (userInterface.RootUIElement != shownRoot)
            {
                userInterface.RootUIElement = shownRoot;
            }
        }
    }
}
