/*
 * Pairs a GPU texture with a logical Width, Height and X/Y offset, so one texture can back many
 * images. The PixImage(PixImage) constructor shares a sprite sheet's texture and routes pixel
 * reads to the sheet. Pixel data comes from the decoded Image as RGBA bytes, four per pixel, and
 * can be cached in data by CacheData or FromColorData; FreeData drops the cache.
 */
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;

namespace PixelEngine
{	
	public class PixImage
	{
		private Image image;
		private Texture2D texture;
        private PixColor[] data;
		
		public int Width { get; set; }
		public int Height { get; set; }
		
		/// <summary>
		/// Setting a non-null texture resets Width and Height to its full size, so custom sizes
		/// must be set afterwards.
		/// </summary>
		public Texture2D Texture
		{
			get { return texture; }
			set 
			{ 
				texture = value; 
				
				if(texture != null)
				{
					Width = ActualWidth;
					Height = ActualHeight;
				}
			}
		}
		
		/// <summary>
		/// Size of the whole texture, unlike Width and Height, which may describe a smaller region.
		/// </summary>
		public virtual int ActualWidth
		{
			get { return texture.Width; }
		}
		
		public virtual int ActualHeight
		{
			get { return texture.Height; }
		}
		
		public int XOffset { get; set; }
		public int YOffset { get; set; }
		
		private PixImage baseImage = null;
		
		public PixImage()
		{
		}
		
		public PixImage(Texture2D texture)
		{
			Texture = texture;
		}
		
		public PixImage(PixImage baseImage)
		{		
			Texture = baseImage.Texture;
			this.baseImage = baseImage;
		}
		
		public PixImage(byte[] data)
		{
			Texture = new Texture2D(data, false, PixelFormat.Rgba);
		}
		
		/// <summary>
		/// Keeps the decoded image, so GetData can read its pixels back.
		/// </summary>
		public PixImage(Image image)
		{
			this.image = image;
			image.Decode();
			Texture = new Texture2D(image.Size.Width, image.Size.Height, false, PixelFormat.Rgba);
			texture.SetPixels(0, image.ToBuffer());
		}
		
		/// <summary>
		/// An image of the given colours, row by row, so pixel (x,y) is colors[x + y × width].
		/// </summary>
		public static PixImage FromColorData(PixColor[] colors, int width, int height)
		{
			byte[] bytes = new byte[width * height * 4];
			for(int i = 0; i < colors.Length; i++)
			{
				bytes[i * 4] = colors[i].R;
				bytes[i * 4 + 1] = colors[i].G;
				bytes[i * 4 + 2] = colors[i].B;
				bytes[i * 4 + 3] = colors[i].A;
			}
			
			PixImage pixImage = new PixImage(new Texture2D(width, height, false, PixelFormat.Rgba));
			pixImage.texture.SetPixels(0, bytes);
			// The given array becomes the cache, so GetData returns it without rereading.
			pixImage.data = colors;
			return pixImage;
		}
		
        /// <summary>
        /// For a sub-image, the cache holds the base image's full array.
        /// </summary>
        public PixColor[] CacheData()
        {
			if(baseImage != null)
			{
				data = baseImage.CacheData();
			}
			else
			{
				data = GetData ();
			}

			return data;
        }
        
        public PixColor[] GetData()
        {
			return GetData(false);
		}
		
        /// <summary>
        /// Sub-images return the data of the whole base texture. Without forceCopy, a cached array
        /// is returned as it is. Otherwise bytes are read in RGBA order, row by row: in a texture 4
        /// pixels wide, pixel (1,2) is colors[9], taken from bytes 36 to 39.
        /// </summary>
        public PixColor[] GetData(bool forceCopy)
        {
			if(baseImage != null) return baseImage.GetData(forceCopy);
			if(!forceCopy && data != null) return data;
			
			byte[] bytes = image.ToBuffer();
			
			PixColor[] colors = new PixColor[ActualWidth*ActualHeight];
			int index = 0;
			for(int y = 0; y < ActualHeight; y++)
			{
				for(int x = 0; x < ActualWidth; x++)
				{
					colors[x+(y*ActualWidth)] = new PixColor()
					{
						R = bytes[index++],
						G = bytes[index++],
						B = bytes[index++],
						A = bytes[index++],
					};
				}
			}

			return colors;
        }
		
		public void SetData(PixColor[] data)
		{
			
		}
		
        public void FreeData()
		{
			data = null;
		}
	}
}
