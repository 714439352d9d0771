/*
 * A dock that centers a panel outline over a padded, transparent inner dock. Children points to
 * the inner dock, so callers place content inside the frame.
 */
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using PixelEngine;

namespace Comic
{
	public class ComicPanel : Dock
	{
		private Dock wrapper;
		
		public override List<UIElement> Children
		{ get { return wrapper.Children; } }
		
		public ComicPanel()
			: base()
		{
			wrapper = new Dock()
			{
				HorizontalAlignment = EHorizontalAlignment.Center,
				VerticalAlignment = EVerticalAlignment.Center
			};
			wrapper.BackgroundColor = PixColor.Transparent;
			wrapper.HorizontalPadding = 12;
			wrapper.VerticalPadding = 12;
			// Uses base.Children because the overridden Children points into the wrapper.
			base.Children.Add(wrapper);
			base.Children.Add(
				new NinePatch(PixGame.Instance.GetImage("PanelOutline"))
				{
					HorizontalAlignment = EHorizontalAlignment.Center,
					VerticalAlignment = EVerticalAlignment.Center
				});
		}
	}
}
