using System;

namespace PixelEngine
{
    /// <summary>
    /// Called each frame with the seconds since the last.
    /// </summary>
    public delegate void UpdateAction(float secondsElapsed);

    /// <summary>
    /// Returns true when the sequence's current step is done.
    /// </summary>
    public delegate bool FinishCheck(ScriptedSequence sequence);

    /// <summary>
    /// This defines a single step for the user.
    /// </summary>
    public class SequenceStep
    {
        /// <summary>
        /// Called once when a sequence is started (when the previous
        /// sequence finished) to initialize it.
        /// </summary>
        private System.Action startAction = null;
        public System.Action StartAction
        {
            get { return startAction; }
            set { startAction = value; }
        }

        /// <summary>
        /// An optional method called each frame
        /// </summary>
        private UpdateAction updateAction;
        public UpdateAction UpdateAction
        {
            get { return updateAction; }
            set { updateAction = value; }
        }

        /// <summary>
        /// Step will continue until at least this many seconds have
        /// passed on the current step. 0 = forever (unless a finish check
        /// is present.)
        /// </summary>
        private float stepLengthSeconds = 0;
        public float StepLengthSeconds
        {
            get { return stepLengthSeconds; }
            set { stepLengthSeconds = value; }
        }

        /// <summary>
        /// If finish check is set, it is asked whether or not to end this
        /// step. You can do things like wait for a certain set of actions to
        /// be fired, or to count up to a particular number before continuing,
        /// or anything you want.
        /// </summary>
        private FinishCheck finishCheck = null;
        public FinishCheck FinishCheck
        {
            get { return finishCheck; }
            set { finishCheck = value; }
        }
    }

    /// <summary>
    /// This is a ScriptedSequence - A generic helper that can
    /// display things in order (timeouts or user confirmations can create
    /// step dividers), and make it easy to call functions when necessary,
    /// while timing different actions against each other.
    /// </summary>
    public class ScriptedSequence : PixObject
    {
        /// <summary>
        /// The steps we'll perform.
        /// </summary>
        private SequenceStep[] steps;

        /// <summary>
        /// Property wrapper for steps
        /// </summary>
        public SequenceStep[] Steps
        {
            get { return steps; }
            // Must be set before Start. StartStep indexes the first step, so an empty or null
            // array throws there.
            set { steps = value; }
        }

        /// <summary>
        /// Total number of seconds we've spent on the current step.
        /// </summary>
        private float stepSeconds = 0;

        /// <summary>
        /// Property wrapper for step seconds.
        /// </summary>
        public float StepSeconds
        {
            // Lets a finish check compare elapsed time on the current step.
            get { return stepSeconds; }
        }

        /// <summary>
        /// The index of the current step.
        /// </summary>
        int currentStep = 0;

        /// <summary>
        /// Reset to the first step and call it's start action.
        /// </summary>
        public virtual void Start()
        {
            currentStep = 0;
            StartStep();
        }

        /// <summary>
        /// Resets the step timer and calls the start action of the current step.
        /// </summary>
        private void StartStep()
        {
            // The timer is reset before the start action runs, so that action sees StepSeconds at
            // 0.
            stepSeconds = 0;

            // let people choose not to use this.
            if (steps[currentStep].StartAction != null)
                steps[currentStep].StartAction();
        }

        /// <summary>
        /// Call update on the current action, and see if we should finish.
        /// </summary>
        public override void Update(float secondsElapsed)
        {
            // don't do anything if we're stopped.
            if (currentStep >= steps.Length)
                return;

            // let all actions have an update step, even
            // ones that don't use it.
            if (steps[currentStep].UpdateAction != null)
                steps[currentStep].UpdateAction(secondsElapsed);

            // track total seconds.
            stepSeconds += secondsElapsed;

            bool resetStep = false;

            // finish check gets top priority
            if (steps[currentStep].FinishCheck != null)
            {
                // The check runs after the update action and after this frame's time is added, so
                // it sees the current total.
                resetStep = steps[currentStep].FinishCheck(this);
            }

            // if length is specified, use that instead when no
            // finish check. If both are specified you have the option
            // of saying, "do x unless y happens."
            // also, dont' wait if a zero-length step is given - assume
            // that some other code will manually call NextStep
            if (!resetStep && steps[currentStep].StepLengthSeconds > 0)
            {
                // The comparison is strictly greater. A 2 s step with 0.5 s frames reaches 2.0 on
                // frame four and ends on frame five. A zero length is never timed, so only the
                // finish check or NextStep ends that step.
                resetStep = stepSeconds > steps[currentStep].StepLengthSeconds;
            }

            if (resetStep)
            {
                // The next step's start action runs in this same frame. Its update action first
                // runs on the following Update.
                NextStep();
            }
        }

        /// <summary>
        /// Call on future frames to leave a step, and start the next one
        /// by saying something happened.
        /// </summary>
        public void NextStep()
        {
            // currentStep at or past steps.Length marks the finished state.
            currentStep++;
            if (currentStep < steps.Length)
                StartStep();
        }
    }
}
