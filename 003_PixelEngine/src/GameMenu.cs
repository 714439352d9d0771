/*
 * Shows a vertical menu made of text rows, keeps one row highlighted and runs an item's actions
 * when it is picked. The children are one TextBlock per item, in the same order, and both Select
 * and the tap test rely on that. Directional input moves the highlight but stops at the ends of
 * the list instead of wrapping. Pick is the single place where both ways of selecting, input and
 * tap, end up.
 */
using System;
using System.Collections.Generic;

namespace PixelEngine
{
    public class GameMenuItem
    {
        public string Name { get; set; }

        /// <summary>
        /// Runs when the item is picked, after the menu's exit action when it exits on select.
        /// </summary>
        public Action AfterExitAction { get; set; }
        /// <summary>
        /// When the menu has an exit action, picking this item runs that action before
        /// AfterExitAction.
        /// </summary>
        public bool ExitOnSelect { get; set; }
    }

    /// <summary>
    /// A column of item names, one highlighted. MenuNext and MenuPrevious move the highlight,
    /// MenuSelect or a tap on an item picks it, and MenuBack runs the exit action.
    /// </summary>
    public class GameMenu : VerticalStack
    {
        /// <summary>
        /// Shared by every menu. Select colours the highlighted row with the second colour and
        /// every other row with the first.
        /// </summary>
        public static PixColor DefaultTextColor = PixColor.White;
        public static PixColor DefaultTextHighlightColor = PixColor.White;

        private List<GameMenuItem> items;
        private Action exitAction;
        /// <summary>
        /// Index into both items and children; HandleInput keeps it between 0 and the last item.
        /// </summary>
        private int selected;

        public GameMenu(List<GameMenuItem> items, Action exitAction)
        {
            this.items = items;
            this.exitAction = exitAction;
            HorizontalAlignment = EHorizontalAlignment.Center;
            VerticalAlignment = EVerticalAlignment.Center;

            foreach (GameMenuItem item in items)
            {
                children.Add(new TextBlock(item.Name) { HorizontalAlignment = EHorizontalAlignment.Center, VerticalPadding = 5 });
            }
            // The first item starts highlighted.
            Select(0);
        }

        private void Select(int index)
        {
            selected = index;
            for (int i = 0; i < children.Count; i++)
            {
                ((TextBlock)children[i]).TextColor = i == selected ? DefaultTextHighlightColor : DefaultTextColor;
            }
        }

        private void Pick(int index)
        {
            GameMenuItem item = items[index];
            PixGame.Instance.PlaySound("MenuSelect");
            if (item.ExitOnSelect && exitAction != null) exitAction();
            if (item.AfterExitAction != null) item.AfterExitAction();
        }

        public override void HandleInput(PixInputManager inputManager)
        {
            base.HandleInput(inputManager);

            // Only one of these inputs is acted on per frame, checked in this order. A move past
            // either end is ignored rather than wrapping.
            if (inputManager.WasClicked("MenuNext") && selected < items.Count - 1)
            {
                PixGame.Instance.PlaySound("MenuMove");
                Select(selected + 1);
            }
            else if (inputManager.WasClicked("MenuPrevious") && selected > 0)
            {
                PixGame.Instance.PlaySound("MenuMove");
                Select(selected - 1);
            }
            else if (inputManager.WasClicked("MenuSelect"))
            {
                Pick(selected);
            }
            else if (inputManager.WasClicked("MenuBack") && exitAction != null)
            {
                PixGame.Instance.PlaySound("MenuBack");
                exitAction();
            }
        }

        public override bool HandleGesture(PixGesture gesture)
        {
            // Only taps are handled; every other gesture is returned as not taken.
            if (gesture.GestureType != EPixGestureType.Tap) return false;

            // An item's row runs the height of its text and padding.
            for (int i = 0; i < children.Count; i++)
            {
                UILayout row = children[i].ContentLayout;
                float padding = children[i].VerticalPadding;
                // The test uses the tap's Y position alone, with each row grown by its padding. A
                // row at offset 100, 20 high with padding 5, takes taps from 95 up to, but not
                // including, 125.
                if (row.Offset.Y - padding <= gesture.Position.Y && gesture.Position.Y < row.Offset.Y + row.Height + padding)
                {
                    // Highlighting before picking leaves the highlight on the tapped item.
                    Select(i);
                    Pick(i);
                    return true;
                }
            }
            return false;
        }
    }
}
