using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using PixelEngine;
#if PSM
using Sce.PlayStation.Core.Input;
#else
using OpenTK.Input;
#endif

namespace Comic
{
	public class LogoTouchButton : TouchButton
	{
		#region Constructors
        
        public LogoTouchButton(string name, string imageName, string text)
			: base(name)
		{
			HorizontalAlignment = EHorizontalAlignment.Center;
			VerticalPadding = 5;
			HorizontalStack stack = new HorizontalStack();
			stack.Children.Add(new ImageElement(imageName));
			stack.Children.Add(new TextBlock(text)
			{
				VerticalAlignment = EVerticalAlignment.Bottom,
				HorizontalPadding = (PixGame.PixelScale * 5)
			});
			Child = stack;
		}
        #endregion
        protected override void PressedChanged()
        {
        	base.PressedChanged();
        	if (AppStore.CanOpenURLs)
        	{
	            if (Pressed)
	            { BackgroundColor = new PixColor(1, 1, 1, 0.5f); }
	            else
	            { BackgroundColor = PixColor.Transparent; }
        	}
        }
	}
}
