/*
 * Turns a font image's pixels into glyph rectangles for the printable ASCII range, then draws and
 * measures text by advancing through those rectangles. If the top-left pixel is an edge colour
 * (opaque magenta), LoadGlyphs reads the layout from edge lines in the image; otherwise it assumes
 * a fixed 8 by 8 grid. DrawString sends each glyph to PixGame.Instance.Scene, either without limit
 * or word-wrapped at maxX. MeasureString uses the same advance rules as the unwrapped DrawString.
 * The image constructor reads the pixel data before LoadGlyphs and frees it afterwards.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;

namespace PixelEngine
{
	public class PixFont
	{
		int rowHeight;
		/// <summary>
		/// With 95 glyphs starting at 32, the glyph array covers characters ' ' through '~', and a
		/// character's index is its code minus startGlyph.
		/// </summary>
		int startGlyph = 32;
		int numGlyphs = 95;
		PixImage fontImage;
		Rectangle[] glyphs;
		PixColor[] data;
		int width;
		int height;
		float spacing;
		float lineSpacing;
		float textHeight;
		
		public float Spacing { get {return spacing;} set {spacing = value;}}
		public float LineSpacing { get { return lineSpacing; } set { lineSpacing = value; } }
		public float TextHeight { get { return textHeight; } private set { textHeight = value; } }
		
		[XmlIgnore]
		public PixImage FontImage { get { return fontImage; } }
		[XmlIgnore]
		public PixColor[] Data { get { return data; } }
		public int RowHeight { get { return rowHeight; } }
		public Rectangle[] Glyphs { get { return glyphs; } set { glyphs = value; } }

		/// <summary>
		/// XmlSerializer needs this parameterless constructor to create the object when reading it
		/// back.
		/// </summary>
		public PixFont ()
		{
		}
		
		public PixFont (PixImage fontImage)
		{
			this.fontImage = fontImage;
			width = fontImage.Width;
			height = fontImage.Height;
			data = fontImage.GetData();
			LoadGlyphs();
			// TextHeight is set only here; the raw-data constructor leaves it at zero.
			TextHeight = glyphs[0].Height;
			fontImage.FreeData();
		}
		
		public PixFont (PixColor[] data, int width, int height)
		{
			this.data = data;
			this.width = width;
			this.height = height;
			LoadGlyphs();
		}
		
		/// <summary>
		/// Fields marked XmlIgnore, such as the image and pixel data, are left out, so only layout
		/// and spacing values are written.
		/// </summary>
		void SaveXml (string filename)
		{
			XmlSerializer xml = new XmlSerializer (typeof(PixFont));
			using (Stream s = File.Create (filename)) {
				xml.Serialize(s, this);
			}
		}
		
		void LoadGlyphs ()
		{
			glyphs = new Rectangle[numGlyphs];
			
			// A diagonal run of edge pixels from the origin gives the border thickness, baseGlyph.
			// Walking down that column to the next edge pixel gives the row height. For example, a
			// border of 1 with the next edge at y=11 gives a rowHeight of 10.
			if (IsEdge(data, 0, 0)) {
				int baseGlyph = 0;
				while (IsEdge(data, baseGlyph, baseGlyph)) baseGlyph++;
				rowHeight = baseGlyph;
				while (!IsEdge(data, baseGlyph, rowHeight)) rowHeight++;
				int x, y;
				rowHeight = rowHeight - baseGlyph;
				x = y = baseGlyph;
				for (int i = 0; i < numGlyphs; i++) {
					glyphs[i] = new Rectangle();
					glyphs[i].X = x;
					glyphs[i].Y = y;
					glyphs[i].Height = rowHeight;
					while (!IsEdge(data, x, y)) x++;
					glyphs[i].Width = x - glyphs[i].X;
					for (; IsEdge(data, x, y); x++) {
						if (x == width) {
							x = baseGlyph;
							y = y + rowHeight + baseGlyph;
							break;
						}
					}
				}
				
				// The value is truncated, so a rowHeight of 10 gives a LineSpacing of 3.
				LineSpacing = (int)(rowHeight * 0.3f);
			}
			
			else {
				// Every glyph defaults to the bottom-right 8 by 8 cell. Upper and lower case
				// letters share the cells in row 0, and digits use row 1. For example, 'C' maps to
				// index 35 with X=16.
				rowHeight = 8;
				for (int i = 0; i < numGlyphs; i++) {
					glyphs[i] = new Rectangle(width - 8, height - 8, 8, 8);
				}
				int glyph;
				for (int i = 0; i < 26; i++) {
					glyph = i + 65 - startGlyph;
					glyphs[glyph].X = i * 8;
					glyphs[glyph].Y = 0;
					glyph = i + 97 - startGlyph;
					glyphs[glyph].X = i * 8;
					glyphs[glyph].Y = 0;
				}
				for (int i = 0; i < 10; i++) {
					glyph = i + 48 - startGlyph;
					glyphs[glyph].X = i * 8;
					glyphs[glyph].Y = 8;
				}
			}
		}
		
		PixColor GetPixel (PixColor[] data, int x, int y)
		{
			// Pixels are stored row-major, so the index is y * width + x.
			return data[y * width + x];
		}
		
		void SetPixel (PixColor[] data, int x, int y, PixColor color)
		{
			data[y * width + x] = color;
		}
		
		bool IsEdge (PixColor[] data, int x, int y)
		{
			PixColor color = data[y * width + x];
			return (color.A == 255 && color.R == 255 && color.B == 255 && color.G == 0);
		}
		
		public Rectangle GetGlyph (char c)
		{
			// There is no range mapping here, so only ' ' through '~' index a glyph.
			return glyphs[c - startGlyph];
		}
		
		public void DrawString (StringBuilder stringBuilder, float x, float y, float depth, PixColor color, float scale)
		{
			float curX = x;
			float curY = y;
			
			for (int i = 0; i < stringBuilder.Length; i++) {
				char character = stringBuilder[i];
				
				if (character == '\n') {
					curX = x;
					curY += (rowHeight + LineSpacing) * scale;
				}
				else {
					// Replacing out-of-range characters with '?' keeps the glyph index inside the
					// array.
					if (character < ' ' || character > '~') character = '?';
					Rectangle croppedRect = glyphs[character - startGlyph];
					PixGame.Instance.Scene.DrawImageAbsolute(fontImage, curX, curY, depth, ref croppedRect, color, scale);
					curX += (croppedRect.Width + Spacing) * scale;
				}
			}
		}
		
		public void DrawString (StringBuilder stringBuilder, float x, float maxX, float y, float depth, PixColor color, float scale)
		{
			float curX = x;
			float curY = y;
			
			// lastSpaceIndex marks where the pending word starts, and markedX marks the x position
			// where that word will be drawn.
			int lastSpaceIndex = 0;
			int curSpaceIndex = 0;
			float markedX = curX;
			
			while (true) {
				// The end of the builder ends the last word as a space would, so that word is
				// wrapped like the others, and an empty builder draws nothing.
				bool isEnd = curSpaceIndex == stringBuilder.Length;
				char character = isEnd ? ' ' : stringBuilder[curSpaceIndex];
				bool isNewLine = character == '\n';
				
				if (character < ' ' || character > '~') character = '?';
				Rectangle croppedRect = glyphs[character - startGlyph];
				
				// Draws one word at a time from the marked position, once a space, newline or the
				// end ends it.
				if (character == ' ' || isNewLine) {
					curX = markedX;
					for (int i = lastSpaceIndex; i < curSpaceIndex; i++) {
						char character2 = stringBuilder[i];
						if (character2 < ' ' || character2 > '~') character2 = '?';
						Rectangle croppedRect2 = glyphs[character2 - startGlyph];
						
						PixGame.Instance.Scene.DrawImageAbsolute(fontImage, curX, curY, depth, ref croppedRect2, color, scale);
				
						curX += (croppedRect2.Width + Spacing) * scale;
					}
					if (isEnd) {
						break;
					}
					else {
						if (isNewLine) {
							curY += (rowHeight + LineSpacing) * scale;
							curX = markedX = x;
						}
						else {
							// The space itself is skipped but still advances the pen, so the next
							// word starts after it.
							curX += (croppedRect.Width + Spacing) * scale;
							markedX = curX;
						}
						curSpaceIndex++;
						lastSpaceIndex = curSpaceIndex;
					}
				}
				else {
					// When a glyph would pass maxX, the whole word restarts on a new line. The
					// markedX > x check lets a word that already starts a line overflow instead of
					// wrapping forever.
					if ((curX + croppedRect.Width * scale) > maxX && markedX > x) {
						curX = markedX = x;
						curSpaceIndex = lastSpaceIndex;
						curY += (rowHeight + LineSpacing) * scale;
					}
					else {
						curX += (croppedRect.Width + Spacing) * scale;
						curSpaceIndex++;
					}
				}
			}
		}
		
		public void MeasureString (StringBuilder stringBuilder, out float width, out float height)
		{
			MeasureString(stringBuilder, 1, out width, out height);
		}
		
		/// <summary>
		/// Each newline adds rowHeight plus LineSpacing, and the last line adds only rowHeight. For
		/// example, two lines with a rowHeight of 10 and a LineSpacing of 3 give a height of 23.
		/// Spacing is added after every glyph, including the last.
		/// </summary>
		public void MeasureString (StringBuilder stringBuilder, float scale, out float width, out float height)
		{
			width = 0;
			height = 0;
			float curWidth = 0;
			for (int i = 0; i < stringBuilder.Length; i++)
			{
				char character = stringBuilder[i];
				
				if (character == '\n')
				{
					width = Math.Max(width, curWidth);
					curWidth = 0;
					height += (rowHeight + LineSpacing) * scale;
				}
				else
				{
					if (character < ' ' || character > '~') character = '?';
					Rectangle croppedRect = glyphs[character - startGlyph];
					curWidth += (croppedRect.Width + Spacing) * scale;
				}
			}
			width = Math.Max(width, curWidth);
			height += rowHeight * scale;
		}
	}
}
