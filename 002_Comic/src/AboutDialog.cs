/*
 * Builds a popup that shows the game name and version above two logo buttons. It always offers a
 * Continue input that closes the popup. Where URLs can be opened, it also offers an input that
 * shows the website while the popup stays open. HandleInput lets the base dialog handle inputs
 * first, then opens the page for whichever logo button was released.
 */
using System;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Environment;
using PixelEngine;

namespace Comic
{
	public class AboutDialog : InputDialog
	{
        /// <summary>
        /// Must be set before construction, because the constructor reads it only once into the
        /// text block.
        /// </summary>
        public static string GameNameAndVersion { get; set; }

        public AboutDialog()
			: base(PixGame.Instance.GetImage("PopupOutline"))
		{
			VerticalStack stack = new VerticalStack();
			stack.Children.Add(new TextBlock(GameNameAndVersion + "\n"));
			stack.Children.Add(new LogoTouchButton("Facebook", "LogoFacebook", "Facebook: facebook.com/BrarafenSoftware"));
			stack.Children.Add(new LogoTouchButton("Twitter", "LogoTwitter", "Twitter: @BrarafenSoft"));
			SetContents(stack);
            AddInput(new DialogInput
                {
                    Text = "Continue",
                    ButtonName = "ContinueOrBack",
                    CloseOnInput = true
                });
            // HandleInput checks this again, so released logo buttons open nothing when links
            // can't be opened.
            if (AppStore.CanOpenURLs)
            {
            	AddInput(new DialogInput
	                 	{
	                     	Text = "Visit Our Website",
	                     	ButtonName = "VisitWebsite",
	                     	Action = PixGame.Instance.ShowWebsite,
	                     	CloseOnInput = false
	                 	});
            }
		}
		
		public override void HandleInput(PixInputManager inputManager)
		{
			base.HandleInput(inputManager);
			if (AppStore.CanOpenURLs)
			{
				if (inputManager.WasReleased("Facebook"))
				{
					PixGame.Instance.OpenUrl("http://facebook.com/brarafensoftware");
				} else if (inputManager.WasReleased("Twitter"))
				{
					PixGame.Instance.OpenUrl("http://twitter.com/BrarafenSoft");
				}
			}
		}
	}
}
