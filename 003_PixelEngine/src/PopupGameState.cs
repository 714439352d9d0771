/*
 * A UI game state whose root is a Dock. The screen's own element sits in a stretched wrapper, and
 * each popup is added on top in a stretched wrapper tinted PopupBackgroundColor. Popups form a
 * stack, and each takes the UI's active input while it is open; ClosePopup removes the newest one
 * and hands input back.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;

namespace PixelEngine
{
	public class PopupGameState : UIGameState
	{
		public PixColor PopupBackgroundColor { get; set; }
		public PixColor PopupTextColor { get; set; }
				
		public override UIElement Element
		{
            // Setting it swaps the wrapper's child and asks for a new layout.
            get { return elementWrapper.Child; }
            protected set
            {
                elementWrapper.Child = value;
                PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
            }
		}
		
		private UIElementWrapper elementWrapper;

		private Dock dock;
		private Stack<UIElement> popups = new Stack<UIElement>();
		private PixImage popupNinePatch;
		
		public PopupGameState(PixImage popupNinePatch)
		{
			this.popupNinePatch = popupNinePatch;
			
			// 75% opaque black dims the screen behind a popup.
			PopupBackgroundColor = new PixColor(0f, 0f, 0f, 0.75f);
			PopupTextColor = PixColor.White;
			
			dock = new Dock();
			elementWrapper = new UIElementWrapper() { HorizontalAlignment = EHorizontalAlignment.Stretch
                , VerticalAlignment = EVerticalAlignment.Stretch };
			dock.Children.Add(elementWrapper);
		}

        public override void Start()
        {
            base.Start();
            // Makes the dock the UI root, so the screen's element and any popups are shown.
            PixGame.Instance.UserInterface.RootUIElement = dock;
        }

        /// <summary>
        /// Popups still open belong to this screen, so they close with it and stop taking the
        /// input of the next one.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            while (popups.Count > 0)
            {
                ClosePopup();
            }
        }

        public void ShowPopup(string text, params DialogInput[] inputs)
		{
			InputDialog dialog = new InputDialog(popupNinePatch, new TextBlock(text) { TextColor = PopupTextColor }, inputs);
			// The dialog closes through ClosePopup, so it is popped like any other popup.
			dialog.CloseAction = ClosePopup;
			
			ShowPopup(dialog);
		}
		
		public void ShowPopup(UIElement popup)
		{
			UIElementWrapper popupWrapper = new UIElementWrapper() { BackgroundColor = PopupBackgroundColor };
			popupWrapper.HorizontalAlignment = EHorizontalAlignment.Stretch;
			popupWrapper.VerticalAlignment = EVerticalAlignment.Stretch;
			popupWrapper.Child = popup;
			dock.Children.Add(popupWrapper);
			
			// The popup takes input ahead of the screen behind it until it is closed.
			PixGame.Instance.UserInterface.PushActiveInputElement(popup);
            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
			
			popups.Push(popupWrapper);
		}
		
		public void ClosePopup()
		{
			if(popups.Count > 0)
			{
				// Clears presses, so the press that closed the popup is not handled by the screen
				// beneath.
				PixGameBase.InputManager.ClearPressed();
				PixGame.Instance.UserInterface.PopActiveInputElement();

				// Removes the newest wrapper, so popups close last in, first out.
				dock.Children.Remove(popups.Pop());
			}
		}
	}
}
