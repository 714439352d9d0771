using System;
using System.Collections.Generic;

namespace PixelEngine
{
    /// <summary>
    /// One choice a dialog offers: the input that picks it, the text on its button and what it
    /// does.
    /// </summary>
    public class DialogInput
    {
        public string Text { get; set; }
        public string ButtonName { get; set; }
        public Action Action { get; set; }
        public bool CloseOnInput { get; set; }

        public DialogInput()
        {
            CloseOnInput = true;
        }
    }

    /// <summary>
    /// A panel, centred, with its contents above a row of buttons, one for each input it offers.
    /// The one who shows it sets CloseAction to take it away.
    /// </summary>
    public class InputDialog : NinePatch
    {
        private VerticalStack stack = new VerticalStack();
        private HorizontalStack buttons = new HorizontalStack() { HorizontalAlignment = EHorizontalAlignment.Center };
        private List<DialogInput> inputs = new List<DialogInput>();

        public Action CloseAction;

        public InputDialog(PixImage ninePatch)
            : base(ninePatch)
        {
            HorizontalAlignment = EHorizontalAlignment.Center;
            VerticalAlignment = EVerticalAlignment.Center;
            stack.Children.Add(new UIElement());
            stack.Children.Add(buttons);
            Child = stack;
        }

        public InputDialog(PixImage ninePatch, UIElement contents, params DialogInput[] inputs)
            : this(ninePatch)
        {
            SetContents(contents);
            foreach (DialogInput input in inputs)
            {
                AddInput(input);
            }
        }

        public void SetContents(UIElement contents)
        {
            stack.Children[0] = contents;
            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
        }

        public void AddInput(DialogInput input)
        {
            inputs.Add(input);
            buttons.Children.Add(new DialogButton(input.ButtonName, input.Text));
            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
        }

        /// <summary>
        /// The first input clicked is taken: the dialog closes when it should, then its action runs.
        /// </summary>
        public override void HandleInput(PixInputManager inputManager)
        {
            base.HandleInput(inputManager);

            foreach (DialogInput input in inputs)
            {
                if (inputManager.WasClicked(input.ButtonName))
                {
                    if (input.CloseOnInput) CloseAction();
                    if (input.Action != null) input.Action();
                    break;
                }
            }
        }
    }
}
