/*
 * Scrolls a list of equal-height text rows inside its content area and keeps one row highlighted.
 * Gestures map a screen position to a row through the scroll offset, and every scroll change goes
 * through ScrollTo, which clamps it. HandleInput moves the highlight with named inputs and then
 * scrolls just enough to show it. DrawContents draws through the game's UI scene in screen pixels.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// A scrolling list of text rows, one highlighted. A tap on a row or MenuSelect selects it, a
    /// hold calls the hold action for the row, drags scroll the list, and MenuNext and
    /// MenuPrevious move the highlight.
    /// </summary>
    public class SwipeList : UIElement
    {
        /// <summary>
        /// Index into Items. The menu inputs keep it between 0 and Count - 1, but replacing Items
        /// does not reset it, so MenuSelect clamps it before use.
        /// </summary>
        private int highlighted;
        /// <summary>
        /// Pixels of content scrolled past the top, from 0 up to the total row height minus the
        /// visible height.
        /// </summary>
        private float scroll;
        private StringBuilder rowText = new StringBuilder();

        public List<string> Items { get; set; }
        public float ItemHeight { get; set; }
        public PixColor TextColor { get; set; }
        public Action<int> SelectAction { get; set; }
        public Action<int> HoldAction { get; set; }

        public SwipeList()
        {
            Items = new List<string>();
            TextColor = PixUI.DefaultTextColor;
        }

        protected override void GetContentSize(out float width, out float height)
        {
            width = 0;
            height = Items.Count * ItemHeight;
        }

        /// <summary>
        /// The row under a screen position, or -1.
        /// </summary>
        private int RowAt(Vector2 position)
        {
            if (!Contains(position)) return -1;
            // Example: content top 100, scroll 30, ItemHeight 20 and a touch at Y 145 give (145 -
            // 100 + 30) / 20 = 3.75, which is row 3. A row number past the last item gives -1.
            int row = (int)((position.Y - contentLayout.Offset.Y + scroll) / ItemHeight);
            return row < Items.Count ? row : -1;
        }

        private void ScrollTo(float newScroll)
        {
            // The upper limit is applied first. When all rows fit in view that limit is negative,
            // so the lower limit sets scroll to 0. Example: 10 rows of 20 in a view 120 high allow
            // scroll from 0 to 80.
            scroll = Math.Max(0, Math.Min(newScroll, Items.Count * ItemHeight - contentLayout.Height));
        }

        public override bool HandleGesture(PixGesture gesture)
        {
            if (!Contains(gesture.Position)) return false;

            int row = RowAt(gesture.Position);
            if (gesture.GestureType == EPixGestureType.Tap && row >= 0)
            {
                highlighted = row;
                if (SelectAction != null) SelectAction(row);
            }
            else if (gesture.GestureType == EPixGestureType.Hold && row >= 0)
            {
                highlighted = row;
                if (HoldAction != null) HoldAction(row);
            }
            else if (gesture.GestureType == EPixGestureType.Drag)
            {
                // Subtracting the drag delta moves the rows with the finger: dragging up by 15
                // raises scroll by 15.
                ScrollTo(scroll - gesture.Delta.Y);
            }
            // Any gesture inside the list is reported as handled, even one that changed nothing.
            return true;
        }

        /// <summary>
        /// After a highlight move, scroll is set so the highlighted row shows. With ItemHeight 20,
        /// a view 100 high, scroll 0 and row 6 highlighted, scroll becomes max(min(0, 120), 140 -
        /// 100) = 40, which puts the row at the bottom edge.
        /// </summary>
        public override void HandleInput(PixInputManager inputManager)
        {
            base.HandleInput(inputManager);
            if (Items.Count == 0) return;

            // The inputs are checked in this order and only one acts per frame, so with MenuNext
            // clicked, a MenuPrevious or MenuSelect in the same frame is ignored.
            if (inputManager.WasClicked("MenuNext") && highlighted < Items.Count - 1)
            {
                highlighted++;
            }
            else if (inputManager.WasClicked("MenuPrevious") && highlighted > 0)
            {
                highlighted--;
            }
            else if (inputManager.WasClicked("MenuSelect") && SelectAction != null)
            {
                SelectAction(Math.Min(highlighted, Items.Count - 1));
                // Selecting skips the scroll adjustment below.
                return;
            }

            // Keep the highlighted row in view.
            ScrollTo(Math.Max(Math.Min(scroll, highlighted * ItemHeight), (highlighted + 1) * ItemHeight - contentLayout.Height));
        }

        /// <summary>
        /// Rows wholly inside the list are drawn, the highlighted one over a band of the text colour.
        /// </summary>
        protected override void DrawContents()
        {
            PixFont font = PixGame.Instance.DefaultFont;
            for (int i = 0; i < Items.Count; i++)
            {
                float top = contentLayout.Offset.Y + i * ItemHeight - scroll;
                // A row cut by either edge is skipped entirely rather than partly drawn.
                if (top < contentLayout.Offset.Y || top + ItemHeight > contentLayout.Offset.Y + contentLayout.Height) continue;

                if (i == highlighted)
                {
                    Rectangle band = new Rectangle((int)contentLayout.Offset.X, (int)top, (int)contentLayout.Width, (int)ItemHeight);
                    // The band uses a quarter of the text colour and does not apply the element's
                    // alpha, unlike the text.
                    PixGame.Instance.UIScene.DrawImageAbsolute(PixGame.Instance.SingleWhitePixelImage, 0.5f, ref band, TextColor * 0.25f);
                }
                rowText.Clear().Append(Items[i]);
                // The row text is centred vertically: ItemHeight 30 with a font RowHeight of 20
                // places it 5 below the row top.
                PixGame.Instance.UIScene.DrawTextAbsolute(rowText, font, contentLayout.Offset.X,
                    top + (ItemHeight - font.RowHeight) / 2, 0.5f, TextColor * (contentLayout.Alpha * alpha), 1f);
            }
        }
    }
}
