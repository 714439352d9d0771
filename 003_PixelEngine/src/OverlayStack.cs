using System.Collections.Generic;

namespace PixelEngine
{
    /// <summary>
    /// The OverlayStack is a special UIElementWrapper that can act like
    /// a UI Scene stack - adding new UIElements to push over the top of whatever
    /// is currently there.
    /// </summary>
    public class OverlayStack : UIElementWrapper
    {
        ///<summary>
        /// The element stack
        ///</summary>
        private Stack<UIElement> elementStack = new Stack<UIElement>();

        ///<summary>
        /// Pushes a new UIElement onto the stack, making it the root.
        ///</summary>
        public void PushElement(UIElement element)
        {
            // Only the top element becomes the wrapper's Child. Elements below it stay on the
            // stack until they are popped back into place.
            elementStack.Push(element);
            Child = element;
        }
        ///<summary>
        /// Pops the top element off the stack, revealing the new root.
        ///</summary>
        public UIElement PopElement()
        {
            // Stack.Pop throws InvalidOperationException on an empty stack, so callers must not
            // pop more than they pushed.
            UIElement popped = elementStack.Pop();
            if (elementStack.Count > 0)
            {
                Child = elementStack.Peek();
            }
            else
            {
                // After the last element is popped, the wrapper has no child.
                Child = null;
            }

            return popped;
        }

        /// <summary>
        /// Clears the stack.
        /// </summary>
        public void Clear()
        {
            elementStack.Clear();
            Child = null;
        }
    }
}
