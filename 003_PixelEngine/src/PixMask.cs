/*
 * Captures an image's cached pixel data for mask use. A sprite's data is its whole sheet, so
 * MaskSpan is the sheet's row width and the offsets locate the sprite inside that data.
 */
using Sce.PlayStation.Core;

namespace PixelEngine 
{
	public class PixMask
	{
        private PixImage image;
        private PixColor[] maskData;
        private int maskSpan;
        private int maskOffsetX;
        private int maskOffsetY;
		
		public PixImage Image
		{
			get { return image; }
		}

        public PixColor[] MaskData
        {
			get { return maskData; }
		}

        public int MaskSpan
        {
			get { return maskSpan; }
		}

        public int MaskOffsetX
        {
			get { return maskOffsetX; }
			set { maskOffsetX = value; }
		}
		
		public int MaskOffsetY
		{
			get { return maskOffsetY; }
			set { maskOffsetY = value; }
		}

        public PixMask(PixImage image)
        {
			this.image = image;
			MaskOffsetX = image.XOffset;
			MaskOffsetY = image.YOffset;
			maskSpan = image.ActualWidth;
			maskData = image.CacheData();
		}
	}
}
