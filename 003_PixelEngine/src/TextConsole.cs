/*
 * A vertical stack of TextBlocks capped at NumLines, where AddLine appends at the bottom and the
 * oldest line sits at index zero. Once the cap is reached, the oldest block is taken off the
 * front, given the new text and appended again instead of allocating a new one, and the user
 * interface is then flagged for a layout update.
 */
using System;
using Regex = System.Text.RegularExpressions.Regex;


namespace PixelEngine
{
    public class TextConsole : VerticalStack
    {
        private PixFont font;
        public PixFont Font
        {
            get { return font; }
            set { font = value; }
        }
       
        private int numLines = 5;
        public int NumLines
        {
            get { return numLines; }
            set
            {
                numLines = value;
                UpdateLines();
            }
        }

        /// <summary>
        /// Construct with five lines.
        /// </summary>
        public TextConsole()
        {
            NumLines = 5;
        }

        private void UpdateLines()
        {
            while (Children.Count > numLines)
            {
                // Lowering NumLines drops the oldest lines first; with NumLines 5 and 7 children,
                // the blocks at indices 0 and 1 are removed.
                Children.RemoveAt(0);
            }
        }

        public void AddLine(String text)
        {
            TextBlock block = null;
            
            // If we have a scrolling console, reuse the old textblocks
            // to avoid a memory allocation
            if (Children.Count > 0 && Children.Count >= numLines)
            {
                block = (TextBlock)Children[0];
                Children.RemoveAt(0);
            }
            // otherwise, do the allocation.
            else
            {
                block = new TextBlock();
                block.Font = Font;
            }
            
            block.Text = text;
            Children.Add(block);

            PixGame.Instance.UserInterface.NeedLayoutUpdate = true;
        }
    }
}
