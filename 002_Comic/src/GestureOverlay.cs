/*
 * Turns touches, gestures, an axis and two button names into calls on ComicViewer.Instance while a
 * comic is shown. Both touch and gesture handlers return true after the base call. Vertical motion
 * goes through MoveY, which clamps the camera to the page, or through SetVelocity, which the
 * viewer's Update applies and damps; page turns go through GoToNextPage and GoToPreviousPage,
 * which stop at either end.
 */
using System;
using Microsoft.Xna.Framework;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Environment;
using System.Threading;
using PixelEngine;
using Sce.PlayStation.Core.Input;

namespace Comic
{
    public class GestureOverlay : UIElement
    {
        public override bool HandleTouch(PixelEngine.PixTouch touch)
        {
            if (base.HandleTouch(touch)) return true;

            // Cancel any momentum 
            switch (touch.TouchState)
            {
                case EPixTouchState.Pressed:
                    {
                        // Any new press stops scrolling left from an earlier flick.
                        ComicViewer.Instance.SetVelocity(0);
                        break;
                    }
            }

            return true;
        }
        
        public override bool HandleGesture(PixGesture gesture)
        {
            if (base.HandleGesture(gesture)) return true;

            switch (gesture.GestureType)
            {
                case EPixGestureType.Drag:
                    {
                        // Only drags at least as vertical as horizontal scroll; the delta is
                        // divided by the zoom to turn screen movement into camera units.
                        if (Math.Abs(gesture.Delta.Y) >= Math.Abs(gesture.Delta.X))
                        {
                            ComicViewer.Instance.MoveY(-gesture.Delta.Y / PixGame.Instance.Camera.Zoom);
                        }
                        break;
                    }
                case EPixGestureType.Flick:
                    {
                        // Above 1 means more horizontal than vertical. With Delta.Y of 0 the ratio
                        // is infinite and counts as horizontal; with both deltas 0 it is NaN,
                        // fails the test, and sets a velocity of 0.
                        float xyDeltaRatio = Math.Abs(gesture.Delta.X / gesture.Delta.Y);

                        if (xyDeltaRatio > 1)
                        {
                            // Fast horizontal flicks turn the page with a sound
                            if (gesture.Delta.X < -1000)
                            {
                                // Bounds are checked here so the swipe sound plays only when the
                                // page will actually change; flicks of 1000 or less sideways do
                                // nothing.
                                if (ComicViewer.Instance.PagePos < ComicViewer.Instance.Pages.Count - 1)
                                {
                                    PixGame.Instance.PlaySound("Swipe");
                                    ComicViewer.Instance.GoToNextPage();
                                }
                            }
                            else if (gesture.Delta.X > 1000)
                            {
                                if (ComicViewer.Instance.PagePos > 0)
                                {
                                    PixGame.Instance.PlaySound("Swipe");
                                    ComicViewer.Instance.GoToPreviousPage();
                                }
                            }
                        }
                        else
                        {
                            // The viewer moves by this velocity times elapsed seconds each frame
                            // and multiplies it by 0.8.
                            ComicViewer.Instance.SetVelocity(-gesture.Delta.Y);
                        }

                        break;
                    }
                case EPixGestureType.Hold:
                    {
                        ComicViewer.Instance.ToggleMenuBar();
                        break;
                    }
                case EPixGestureType.Tap:
                    {
                        // Left quarter goes back, right quarter goes forward, the middle half
                        // toggles the menu; on a 960-wide screen, x below 240 is back and above
                        // 720 is forward.
                        if (gesture.Position.X < PixGame.Instance.ScreenWidth * 0.25f)
                        {
                            ComicViewer.Instance.GoToPreviousPage();
                        }
                        else if (gesture.Position.X > PixGame.Instance.ScreenWidth * 0.75f)
                        {
                            ComicViewer.Instance.GoToNextPage();
                        }
                        else
                        {
                            ComicViewer.Instance.ToggleMenuBar();
                        }
                        break;
                    }
               }

            return true;
        }

        public override void HandleInput(PixInputManager inputManager)
        {
            base.HandleInput(inputManager);

            float moveAmt = inputManager.GetAxis("MoveUpDown");
            if (moveAmt != 0)
            {
                // Full axis deflection moves 500 screen units per second, divided by the zoom as
                // for drags.
                ComicViewer.Instance.MoveY(-moveAmt / PixGame.Instance.Camera.Zoom * PixGame.Instance.SecondsElapsed * 500);
            }


            // Page navigation with arrow keys
			if (PixGameBase.InputManager.WasClicked("PreviousPage"))
			{
				ComicViewer.Instance.GoToPreviousPage();
			}
			else if (PixGameBase.InputManager.WasClicked("NextPage"))
			{
				ComicViewer.Instance.GoToNextPage();
			}
		}
    }
}
