using System;
using System.Linq;
using Microsoft.Xna.Framework;

using Sce.PlayStation.Core;
using PSMHelper;

using Path = System.IO.Path;

namespace PixelEngine
{
	/// <summary>
	/// An element that draws a static image (textimage, texture from atlas)
	/// </summary>
	public class ImageElement : UIElement
	{
		/// <summary>
		/// Our underlying drawable.
		/// </summary>
        private PixDrawable drawable;


        /// <summary>
        /// Only the RGB of this colour is used. The drawable's alpha always comes from the layout
        /// alpha and the own alpha.
        /// </summary>
        private PixColor color = PixColor.White;
        private float zOffset;


        /// <summary>
        /// Property wrapper for drawable scale.
        /// </summary>
        public float Scale
        {
            get { return drawable.Scale; }
            set { drawable.Scale = value; }
        }

		/// <summary>
		/// Property wrapper for image.
		/// </summary>
		public PixImage Image
		{
            get { return drawable.Image; }
            set 
            { 
                drawable.Image = value; 
                // Repositions and recolours the drawable for the new image.
                UpdateContentLayout();
            }
		}

		/// <summary>
		/// Property wrapper for source rectangle. Remember that this behaves differently
		/// for wrapped and unwrapped images.
		/// </summary>
		public Rectangle SourceRectangle
		{
            get { return drawable.SrcRectangle; }
            set { drawable.SrcRectangle = value; }
		}

		/// <summary>
		/// Property wrapper for base alpha. Also handles updating the single color
		/// of the drawables.
		/// </summary>
		public override float Alpha 
		{
			get {return base.Alpha;}
			set
			{
				// The new alpha is pushed to the drawable immediately instead of waiting for the
				// next layout.
				base.Alpha = value;
				UpdateColor();	
			}
		}

        /// <summary>
        /// Property wrapper for the image color.
        /// </summary>
        public PixColor Color
        {
            get { return color; }
            set
            {
                color = value;
                UpdateColor();
            }
        }

        public float ZOffset
        {
            get { return zOffset; }
            set { zOffset = value; }
        }
		/// <summary>
		/// Set default values.
		/// </summary>
		public ImageElement()
		{
            drawable = new PixDrawable { DrawAbsolute = true };
            // Reads the global game instance, so one must exist before any ImageElement is built.
            drawable.SetScene(PixGame.Instance.UIScene);
		}
        /// <summary>
        /// Construct with image and color
        /// </summary>
        /// <param name="image"></param>
        /// <param name="color"></param>
        public ImageElement(PixImage image, PixColor color)
            : this()
        {
            drawable.Image = image;
            // The field is set without UpdateColor. The drawable picks up the colour at the next
            // layout update or Alpha or Color change.
            this.color = color;
        }

        /// <summary>
		/// Construct with an image.
		/// </summary>
        public ImageElement(PixImage image)
            : this(image, PixColor.White)
		{
		}

		/// <summary>
		/// Create an image element from an image name.
		/// </summary>
		public ImageElement(String imageName, PixColor color)
			:this(PixGame.Instance.GetImage(imageName), color)
		{
		}

		public ImageElement(String imageName)
			: this(imageName, PixColor.White)
		{
		}

        /// <summary>
        /// Update our padding according to our image layout.
        /// </summary>
        public override void UpdateContentLayout()
        {
            base.UpdateContentLayout();
            drawable.X = ContentLayout.Offset.X;
            drawable.Y = ContentLayout.Offset.Y;

            UpdateColor();
        }

        /// <summary>
        /// Updates the drawable color based on the our alpha
        /// and image alpha - only really applicable for images acquired
        /// from single pixel images.
        /// </summary>
        private void UpdateColor()
        {
            // Alpha is content alpha times own alpha times 255, truncated: 0.5 and 0.5 give 63.75,
            // stored as 63.
            drawable.Color = new PixColor(color.R, color.G, color.B, (int)(ContentLayout.Alpha * alpha * 255));
        }

		/// <summary>
		/// Only draw our image if its set (it might be null at run time as
		/// bindings change with no fallback binding.)
		/// We make sure to use the CONTENTS layout for drawing so we get our
		/// alignment spot on.
		/// </summary>
		protected override void DrawContents()
		{
            // Drawing is skipped while the image is null. Size is still read from the drawable.
            if (drawable.Image != null)
            {
                drawable.Draw();
            }
		}

		/// <summary>
		/// Simple return for our drawable size.
		/// </summary>
		/// <param name="width"></param>
		/// <param name="height"></param>
		protected override void GetContentSize(out float width, out float height)
		{
            width = drawable.Width;
            height = drawable.Height;
		}
	}
}
