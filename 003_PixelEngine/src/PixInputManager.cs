using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using PixelEngine;
using Sce.PlayStation.Core.Input;

namespace PixelEngine
{
    // Represents a virtual directional input based on a GamePad axis.
    public class GamePadAxis : IInputAxis
    {
        // The GamePad the axis belongs to.
        private EGamePad gamePad;

        // The GamePad axis that the virtual axis represents.
        private EGamePadAxis gamePadAxis;

        // True if the axis should include input from the directional pad in addition to the analog stick.
        private bool includeDPad;

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelEngine.GamePadAxis"/> class.
        /// </summary>
        /// <param name="gamePad">The GamePad the axis belongs to.</param>
        /// <param name="gamePadAxis">The GamePad axis that the virtual axis represents.</param>
        /// <param name="includeDPad">If set to <c>true</c>, the axis should include input from the directional pad in addition to the analog stick.</param>
        public GamePadAxis(EGamePad gamePad, EGamePadAxis gamePadAxis, bool includeDPad)
        {
            // Stores which stick and which direction to read; includeDPad lets the d-pad stand in
            // when the stick reads zero.
            this.gamePad = gamePad;
            this.gamePadAxis = gamePadAxis;
            this.includeDPad = includeDPad;
        }

        /// <summary>
        /// Gets the value of the axis.
        /// </summary>
        /// <returns>The axis value in the range of -1.0 to 1.0.</returns>
        /// <param name="inputManager">Input manager.</param>
        public float GetValue(PixInputManager inputManager)
        {
            // Value is an analog stick axis, optionally replaced by the d-pad. Up and right are
            // positive.
            float result = 0f;

            // Get the GamePad value and add it to the result.
            if (gamePad == EGamePad.Left)
            {
                if (gamePadAxis == EGamePadAxis.LeftRight)
                {
                    result += inputManager.GamePadData.AnalogLeftX;
                }
                else
                {
                    // The stick's Y is negated so that up reads as positive. The d-pad branch
                    // below also treats Up as +1.
                    result -= inputManager.GamePadData.AnalogLeftY;
                }
            }
            else
            {
                if (gamePadAxis == EGamePadAxis.LeftRight)
                {
                    result += inputManager.GamePadData.AnalogRightX;
                }
                else
                {
                    result -= inputManager.GamePadData.AnalogRightY;
                }
            }


            // If the includeDPad parameter is true, get the directional pad input and add it to the result.
            // We only do so if the GamePad did not report any input to avoid conflict.
            if (includeDPad && result == 0f)
            {
                if (gamePadAxis == EGamePadAxis.LeftRight)
                {
                    if ((inputManager.GamePadData.Buttons & GamePadButtons.Left) != 0)
                    {
                        // Pressing both opposite directions cancels to 0.
                        result--;
                    }
                    if ((inputManager.GamePadData.Buttons & GamePadButtons.Right) != 0)
                    {
                        result++;
                    }
                }
                else
                {
                    if ((inputManager.GamePadData.Buttons & GamePadButtons.Down) != 0)
                    {
                        result--;
                    }
                    if ((inputManager.GamePadData.Buttons & GamePadButtons.Up) != 0)
                    {
                        result++;
                    }
                }
            }

            // Return the GamePad axis value.
            return result;
        }
    }

    // Represents a directional input based on two physical keys/buttons.
    public class InputAxis : IInputAxis
    {
        // The button name that represents the positive direction of the input.
        private string upName;

        // The button name that represents the negative direction of the input.
        private string downName;

        /// <summary>
        /// Initializes a new instance of the <see cref="PixelEngine.InputAxis"/> class.
        /// </summary>
        /// <param name="downName">The button name that represents the negative direction of the input.</param>
        /// <param name="upName">The button name that represents the positive direction of the input.</param>
        public InputAxis(string downName, string upName)
        {
            this.upName = upName;
            this.downName = downName;
        }

        /// <summary>
        /// Gets the value of the axis.
        /// </summary>
        /// <returns>The axis value in the range of -1.0 to 1.0.</returns>
        /// <param name="inputManager">Input manager.</param>
        public float GetValue(PixInputManager inputManager)
        {
            // Each named mapping adds +1 or -1, giving -1, 0 or 1. Lookup goes through the
            // manager's IsDown, so it includes presses injected with AddPressed.
            float result = 0f;

            if (inputManager.IsDown(upName))
            {
                result++;
            }

            if (inputManager.IsDown(downName))
            {
                result--;
            }

            return result;
        }
    }
    
    /// <summary>
    /// The main class for handling all kinds of input (GamePad, touchscreen, mouse, etc.).
    /// </summary>
    public class PixInputManager
    {
        /// <summary>
        /// The last touch position.
        /// </summary>
        private Vector2 lastTouchPosition;

        /// <summary>
        /// The multi touch status object detailing the current multi-touch.
        /// </summary>
        private PixMultiTouchStatus multiTouchStatus;

        /// <summary>
        /// The last mouse position.
        /// </summary>
        private Vector2 lastMousePosition;

        /// <summary>
        /// Gets the number of active touches.
        /// </summary>
        /// <value>The number of active touches.</value>
        public int TouchCount { get; private set; }

        /// <summary>
        /// Gets the GamePad data for the current frame.
        /// </summary>
        /// <value>The GamePad data.</value>
        public GamePadData GamePadData { get; private set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether the GamePad's rumble is enabled.
        /// </summary>
        /// <value><c>true</c> if rumble is enabled; otherwise, <c>false</c>.</value>
        public bool RumbleEnabled
        {
            // Stored only; nothing in this class reads it.
            get { return rumbleEnabled; }
            set { rumbleEnabled = value; }
        }
        
        /// <summary>
        /// Gets or sets the delay before a button input repeat is triggered.
        /// </summary>
        /// <value>The delay in seconds.</value>
        public float RepeatDelay
        {
            // Stored only; no repeat logic in this class reads it.
            get { return repeatDelay; }
            set { repeatDelay = value; }
        }

        /// <summary>
        /// The repeat delay.
        /// </summary>
        private float repeatDelay = 0f;

        /// <summary>
        /// True if the controller's rumble is enabled.
        /// </summary>
        private bool rumbleEnabled = true;


        /// <summary>
        /// All current input mappings, keyed by mapping name.
        /// </summary>
        private Dictionary<string, bool> pressed = new Dictionary<string, bool>();

        /// <summary>
        /// All input mapping from the previous frame, keyed by mapping name.
        /// </summary>
        private Dictionary<string, bool> lastPressed = new Dictionary<string, bool>();


        /// <summary>
        /// True if the press list has been cleared this frame.
        /// </summary>
        private bool pressedCleared = false;


        /// <summary>
        /// The number of seconds since the user last tapped the screen.
        /// </summary>
        private float secondsSinceLastTap = 0f;


        /// <summary>
        /// True to use controller navigation in addition to touch.
        /// </summary>
        private bool useControllerAsPrimaryInput = false;

        /// <summary>
        /// True if we have checked whether the controller is used as the primary input.
        /// </summary>
        private bool haveCheckedController = false;


        /// <summary>
        /// The mapping of buttons to button tutorial images on the UI.
        /// </summary>
        private Dictionary<GamePadButtons, PixImage> buttonImages = new Dictionary<GamePadButtons, PixImage>();


        /// <summary>
        /// The list of all mappings available.
        /// </summary>
        private Dictionary<string, List<IInputMapping>> inputMappings = new Dictionary<string, List<IInputMapping>>();

        /// <summary>
        /// The list of all axes available.
        /// </summary>
        private Dictionary<string, List<IInputAxis>> inputAxes = new Dictionary<string, List<IInputAxis>>();


        /// <summary>
        /// The status of touches.
        /// </summary>
        private Dictionary<int, PixTouchStatus> touchStatus = new Dictionary<int, PixTouchStatus>();


        /// <summary>
        /// Initializes a new instance of the <see cref="PixelEngine.PixInputManager"/> class.
        /// </summary>
        public PixInputManager()
        {
            
        }

        /// <summary>
        /// Adds a set of default input mappings.
        /// </summary>
        public void AddDefaultMappings()
        {
            // Directional input.
            /* Directional inputs that can be queried with GetAxis() */
            AddAxis("MoveLeftRight", new GamePadAxis(EGamePad.Left, EGamePadAxis.LeftRight, true));
            // Two axes share each Move name. GetAxis returns the first non-zero one, so
            // GamePadAxis is tried before InputAxis.
            AddAxis("MoveUpDown", new GamePadAxis(EGamePad.Left, EGamePadAxis.UpDown, true));
            AddAxis("LookLeftRight", new GamePadAxis(EGamePad.Right, EGamePadAxis.LeftRight, false));
            AddAxis("LookUpDown", new GamePadAxis(EGamePad.Right, EGamePadAxis.UpDown, false));
            // Refers to mappings named "Left" and "Right". AddDefaultMappings does not create
            // those names, so this axis reads 0 unless they are added elsewhere or injected.
            AddAxis("MoveLeftRight", new InputAxis("Left", "Right"));
            AddAxis("MoveUpDown", new InputAxis("Down", "Up"));


            /* Button inputs that can be queried with IsDown(), WasPressed(), and WasReleased() */
            
            // Interrupt (Quit & Menu & Alert)
            AddMapping("Interrupt", new ButtonMapping(PSMHost.YesButton, PSMHost.NoButton, GamePadButtons.Start));

            // Continue
            AddMapping("Continue", new ButtonMapping(PSMHost.YesButton));
            
            // Continue or Back
            AddMapping("ContinueOrBack", new ButtonMapping(PSMHost.YesButton, PSMHost.NoButton));
            
            // Next, Previous, Left, Right, Up, Down, Select, Back
            AddMapping("MenuNext", new ButtonMapping(GamePadButtons.Down));
            // Both MenuPrevious and MenuUp are bound to Up, so these names fire together.
            AddMapping("MenuPrevious", new ButtonMapping(GamePadButtons.Up));
            AddMapping("MenuLeft", new ButtonMapping(GamePadButtons.Left));
            AddMapping("MenuRight", new ButtonMapping(GamePadButtons.Right));
            AddMapping("MenuUp", new ButtonMapping(GamePadButtons.Up));
            AddMapping("MenuDown", new ButtonMapping(GamePadButtons.Down));
            
            AddMapping("MenuSelect", new ButtonMapping(PSMHost.YesButton));
            AddMapping("MenuBack", new ButtonMapping(PSMHost.NoButton));
        }

        /// <summary>
        /// Adds a input mapping that can later be queried with IsDown(), WasPressed(), and WasReleased().
        /// </summary>
        /// <param name="name">The name of the mapping.</param>
        /// <param name="mapping">The input mapping itself.</param>
        public void AddMapping(string name, IInputMapping mapping)
        {
            // Repeated calls with the same name add to a list, and any entry in that list can
            // trigger the name.
            if (!inputMappings.ContainsKey(name))
            {
                inputMappings[name] = new List<IInputMapping>();
            }

            inputMappings[name].Add(mapping);
        }


        /// <summary>
        /// Adds an alternate name for an existing input mapping.
        /// </summary>
        /// <param name="alias">The alias to be used after this is called.</param>
        /// <param name="existingName">An existing mapping name.</param>
        public void AddMappingAlias(string alias, string existingName)
        {
            if (inputMappings.ContainsKey(existingName))
            {
                // The alias shares the same list object, so later AddMapping calls on either name
                // change both. An unknown existingName does nothing.
                inputMappings[alias] = inputMappings[existingName];
            }
        }

        /// <summary>
        /// Determines whether the specified input mapping name exists.
        /// </summary>
        /// <returns><c>true</c> if the mapping exists; otherwise, <c>false</c>.</returns>
        /// <param name="name">The name of the mapping.</param>
        public bool MappingExists(string name)
        {
            // Only mappings are checked. Axis names and injected presses do not count.
            return inputMappings.ContainsKey(name);
        }

        /// <summary>
        /// Adds an axis that can later be queried with GetAxis().
        /// </summary>
        /// <param name="name">The name of the axis.</param>
        /// <param name="axis">The actual axis input.</param>
        public void AddAxis(string name, IInputAxis axis)
        {
            // Axes under the same name are queried in the order they were added.
            if (!inputAxes.ContainsKey(name))
            {
                inputAxes[name] = new List<IInputAxis>();
            }

            inputAxes[name].Add(axis);
        }
        

        /// <summary>
        /// Associates an image with a given button.
        /// </summary>
        /// <param name="button">The button to associate the image with.</param>
        /// <param name="image">An image of the button.</param>
        public void SetButtonImage(GamePadButtons button, PixImage image)
        {
            // Replaces any earlier image for the same button.
            buttonImages[button] = image;
        }


        /// <summary>
        /// Gets the image for a given input name.
        /// </summary>
        public PixImage GetInputImage(string input)
        {
            // Only the first button of the first mapping under the name is looked at. Null is
            // returned when the name is unknown, the first mapping is not a ButtonMapping, or no
            // image is registered.
            if (!inputMappings.ContainsKey (input)) return null;

            ButtonMapping buttonMapping = inputMappings [input] [0] as ButtonMapping;
            if (buttonMapping == null) return null;

            // An empty button list would throw here, because element 0 is read without a check.
            if (!buttonImages.ContainsKey (buttonMapping.Buttons [0])) return null;

            return buttonImages [buttonMapping.Buttons [0]];
        }


        /// <summary>
        /// Determines whether an input mapping is currently active.
        /// </summary>
        /// <returns><c>true</c> of the input is active; otherwise, <c>false</c>.</returns>
        /// <param name="name">The name of the mapping to check.</param>
        public bool IsDown(string name)
        {
            // Injected presses count first. Any mapping under the name that is down also makes the
            // name active.
            if (pressed.ContainsKey(name)) return true;

            if (inputMappings.ContainsKey(name))
            {
                foreach (IInputMapping mapping in inputMappings[name])
                {
                    if (mapping.IsDown(this)) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether an input mapping transitioned from inactive to active.
        /// </summary>
        /// <returns><c>true</c> if the input transitioned; otherwise, <c>false</c>.</returns>
        /// <param name="name">The name of the mapping to check.</param>
        public bool WasPressed(string name)
        {
            // After ClearPressed, no edge queries report anything until the next Update. IsDown
            // still does.
            if (pressedCleared) return false;

            // An injected press counts as new when the name was not injected in the previous
            // frame.
            if (pressed.ContainsKey(name) && !lastPressed.ContainsKey(name)) return true;

            if (inputMappings.ContainsKey(name))
            {
                foreach (IInputMapping mapping in inputMappings[name])
                {
                    if (mapping.WasPressed(this))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether an input mapping transitioned from active to inactive.
        /// </summary>
        /// <returns><c>true</c> if the input transitioned; otherwise, <c>false</c>.</returns>
        /// <param name="name">The name of the mapping to check.</param>
        public bool WasReleased(string name)
        {
            if (pressedCleared) return false;

            // An injected press ends when it was injected last frame but not this frame.
            if (!pressed.ContainsKey(name) && lastPressed.ContainsKey(name)) return true;

            if (inputMappings.ContainsKey(name))
            {
                foreach (IInputMapping mapping in inputMappings[name])
                {
                    if (mapping.WasReleased(this)) return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether an input mapping was clicked.
        /// </summary>
        /// <returns><c>true</c> if the mapping was clicked; otherwise, <c>false</c>.</returns>
        /// <param name="name">The name of the mapping to check.</param>
        public bool WasClicked(string name)
        {
            // The injected-press check here matches WasReleased, while the mapping check matches
            // WasPressed. Either one returns true.
            if (pressedCleared) return false;

            if (!pressed.ContainsKey(name) && lastPressed.ContainsKey(name)) return true;

            if (inputMappings.ContainsKey(name))
            {
                foreach (IInputMapping mapping in inputMappings[name])
                {
                    if (mapping.WasPressed(this))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the value of an axis.
        /// </summary>
        /// <returns>The value of the axis in the range of -1.0 to 1.0.</returns>
        /// <param name="name">The name of the axis to query.</param>
        public float GetAxis(string name)
        {
            // Unknown names read as neutral 0 rather than throwing.
            if (!inputAxes.ContainsKey(name)) return 0f;

            foreach (IInputAxis axis in inputAxes[name])
            {
                float value = axis.GetValue(this);
                // The first axis with a non-zero value wins, so earlier axes take priority over
                // later ones.
                if (value != 0f) return value;
            }

            return 0f;
        }

        /// <summary>
        /// Determines whether the user has used a controller as the primary input in the game.
        /// </summary>
        public bool UseControllerAsPrimaryInput()
        {
            // The first call sets this to true, and nothing in this class ever sets it back, so
            // the result is always true.
            if (!haveCheckedController)
            {
                useControllerAsPrimaryInput = true;
                haveCheckedController = true;
            }

            return useControllerAsPrimaryInput;
        }


        /// <summary>
        /// Gets the first button press from the user.
        /// </summary>
        /// <returns><c>true</c>, if initial input was gotten, <c>false</c> otherwise.</returns>
        public bool GetInitialInput()
        {
            return GetInitialInput(true, true);
        }

        /// <summary>
        /// Gets the first button press from the user with the specified parameters.
        /// </summary>
        /// <returns><c>true</c>, if initial input was gotten, <c>false</c> otherwise.</returns>
        /// <param name="needInitialPress">If set to <c>true</c> need initial press.</param>
        /// <param name="assignPlayer">If set to <c>true</c> assign player.</param>
        public bool GetInitialInput(bool needInitialPress, bool assignPlayer)
        {
            // Both parameters are ignored. The result depends only on the Interrupt mapping.
            if (pressedCleared) return false;

            return WasClicked("Interrupt");
        }


        /// <summary>
        /// Adds a short vibration to the controller.
        /// </summary>
        /// <param name="leftMotor">The intensity of the left motor.</param>
        /// <param name="rightMotor">The intensity of the right motor.</param>
        /// <param name="durationSeconds">Duration of the vibration.</param>
        public void AddVibration(float leftMotor, float rightMotor, float durationSeconds)
        {
            
        }


        /// <summary>
        /// Sets the vibration to the controller.
        /// </summary>
        /// <param name="leftMotor">The intensity of the left motor.</param>
        /// <param name="rightMotor">The intensity of the right motor.</param>
        public void SetVibration(float leftMotor, float rightMotor)
        {
            
        }


        /// <summary>
        /// Adds a custom input mapping for this frame only.
        /// </summary>
        /// <param name="key">The custom input mapping.</param>
        public void AddPressed(string key)
        {
            // Lasts until the next Update, which moves it into lastPressed.
            pressed[key] = true;
        }


        /// <summary>
        /// Clears all custom input mappings for this frame only.
        /// </summary>
        public void ClearPressed()
        {
            // Only sets a flag. The pressed entries stay in the dictionary, so IsDown still sees
            // them.
            pressedCleared = true;
        }


        /// <summary>
        /// Called once every update cycle to update the input. Ideally, this would be called at the end of the
        /// update cycle to minimize input latency within the frame.
        /// </summary>
        public void Update(float secondsElapsed)
        {
            // Time counts up without limit until a tap resets it. It drives double-tap detection.
            secondsSinceLastTap += secondsElapsed;

            // Swap the two dictionaries to avoid copying.
            Dictionary<string, bool> temp = lastPressed;
            // Swapping lets last frame's injected presses become lastPressed without copying. The
            // old lastPressed dictionary is reused as the cleared current set.
            lastPressed = pressed;
            pressed = temp;

            // Clear the dictionary of the recently active inputs.
            pressed.Clear();

            // Get the first GamePad's data.
            GamePadData = GamePad.GetData(0);

            // Re-enable button presses in case they had been disabled.
            pressedCleared = false;
        }


        /// <summary>
        /// Handles the multi touch.
        /// </summary>
        /// <param name="userInterface">The user interface that the touches came from.</param>
        /// <param name="touch1">The first touch.</param>
        /// <param name="touch2">The second touch.</param>
        private void HandleMultiTouch(PixUI userInterface, PixTouch touch1, PixTouch touch2)
        {
            // Any single-touch gestures in progress are dropped, so a second finger cancels taps,
            // holds and flicks.
            touchStatus.Clear();

            // Swap the touches around so that the lowest touch ID is always in slot 1.
            if (touch1.TouchID > touch2.TouchID)
            {
                PixTouch temp = touch1;
                touch1 = touch2;
                touch2 = temp;
            }
            
            // Make note of each touch's position.
            if (touch1.TouchState == EPixTouchState.Pressed)
            {
                // On a fresh press the baseline is set to the current position, so the first pinch
                // delta is not measured from a stale spot.
                multiTouchStatus.LastPosition = touch1.Position;
            }
            if (touch2.TouchState == EPixTouchState.Pressed)
            {
                multiTouchStatus.LastPosition2 = touch2.Position;
            }
            
            // Send a pinch event if both touches moved.
            if (touch1.TouchState == EPixTouchState.Moved && touch2.TouchState == EPixTouchState.Moved)
            {
                // A pinch is reported only when both touches report Moved in the same frame. This
                // goes straight to the UI and is not held back by ClearPressed.
                userInterface.HandleGesture(new PixGesture()
                {
                    GestureType = EPixGestureType.Pinch,
                    Position = touch1.Position,
                    Delta = touch1.Position - multiTouchStatus.LastPosition,
                    TouchID = touch1.TouchID,
                    Position2 = touch2.Position,
                    Delta2 = touch2.Position - multiTouchStatus.LastPosition2,
                    TouchID2 = touch2.TouchID
                });
            }
            
            // Track the latest touch positions.
            multiTouchStatus.LastPosition = touch1.Position;
            // The positions are stored every frame, so the deltas are per frame and not from the
            // start of the gesture.
            multiTouchStatus.LastPosition2 = touch2.Position;
        }
        
        /// <summary>
        /// The user touched the screen.
        /// </summary>
        /// <param name="userInterface">The user interface that the touch came from.</param>
        /// <param name="pixTouch">The touch data.</param>
        private void HandleTouch(PixUI userInterface, PixTouch pixTouch)
        {
            // Have the user interface handle the touch.
            userInterface.HandleTouch(pixTouch);

            // Update the status of a tracked status.
            if (touchStatus.ContainsKey(pixTouch.TouchID))
            {
                // PixTouchStatus is a struct, so this is a copy. Changes only stick when it is
                // written back into the dictionary.
                PixTouchStatus status = touchStatus[pixTouch.TouchID];
                
                // Update seconds elapsed.
                status.LastSecondsElapsed = PixGame.Instance.SecondsElapsed;
                // The frame time is taken from the game, not from the touch data.
                status.TotalSecondsElapsed += status.LastSecondsElapsed;
                
                // Now that we have the time elapsed, see if we should sample velocity.
                status.NumSamples++;
                status.SecondsSinceLastVelocitySample += status.LastSecondsElapsed;
                // Velocity is sampled every 4th event. Short touches that end before 4 events get
                // one sample on release, so a quick flick still has a velocity.
                if (status.NumSamples % 4 == 0 || (pixTouch.TouchState == EPixTouchState.Released && status.NumSamples < 4))
                {
                    // An unchanged position skips the division, which protects against dividing by
                    // a zero time span. The old velocity is kept.
                    if (pixTouch.Position != status.PositionOfLastVelocitySample)
                    {
                        // Speed in pixels per second since the last sample. For example, 40px over
                        // 0.1s gives 400px/s.
                        status.Velocity = (pixTouch.Position - status.PositionOfLastVelocitySample) /
                            status.SecondsSinceLastVelocitySample;
                        status.PositionOfLastVelocitySample = pixTouch.Position;
                        status.SecondsSinceLastVelocitySample = 0f;
                    }
                }
                
                // Get the distance between the start and the end of the touch.
                float lengthTouch = Vector2.Distance(status.StartPosition, pixTouch.Position);
                
                // Force a hold to be detected if the finger hasn't been moved.
                if (pixTouch.TouchState == EPixTouchState.Moved && pixTouch.Position == status.LastPosition)
                {
                    // A Moved report with no position change is turned into Held, so a resting
                    // finger can still trigger a hold.
                    pixTouch.TouchState = EPixTouchState.Held;
                }

                // Handle different cases.
                switch (pixTouch.TouchState)
                {
                    case EPixTouchState.Moved:

                        // Find the change in pixels.
                        status.LastDelta = pixTouch.Position - status.LastPosition;
                        
                        // Handle a drag gesture.
                        HandleGesture(userInterface, new PixGesture()
                        {
                            GestureType = EPixGestureType.Drag,
                            TouchID = pixTouch.TouchID,
                            Position = pixTouch.Position,
                            Delta = status.LastDelta
                        });

                        // Make some updates.
                        status.LastPosition = pixTouch.Position;
                        // Once the finger has gone 30px from the start, no hold fires for the rest
                        // of the touch.
                        if (lengthTouch >= 30f)
                        {
                            status.Moved = true;
                        }
                        // Written back because status is a copy.
                        touchStatus[pixTouch.TouchID] = status;
                        
                        break;

                    case EPixTouchState.Held:
                        // A hold fires once after one second without 30px of travel. Setting Moved
                        // afterwards keeps it from repeating.
                        if (!status.Moved && status.TotalSecondsElapsed > 1f)
                        {
                            HandleGesture(userInterface, new PixGesture()
                            {
                                GestureType = EPixGestureType.Hold,
                                TouchID = pixTouch.TouchID,
                                Position = status.StartPosition
                            });

                            // Prevent more events from being fired.
                            status.Moved = true;
                        }
                        // Written back because status is a copy.
                        touchStatus[pixTouch.TouchID] = status;
                        break;

                    case EPixTouchState.Released:
                        // Flick event if the touch travelled more than 0.25 inches.
                        if (lengthTouch > PixGame.Instance.ScreenPPI * 0.25f)
                        {
                            HandleGesture(userInterface, new PixGesture()
                            {
                                GestureType = EPixGestureType.Flick,
                                TouchID = pixTouch.TouchID,
                                Position = status.StartPosition,
                                Delta = status.Velocity
                            });
                        }
                            // Tap event if the touch is less than 30px and time elapsed is less than 0.25s.
                        else if (lengthTouch < 30f && status.TotalSecondsElapsed < 0.25f)
                        {
                            // Make sure we haven't registered a tap recently for a double tap event.
                            if (secondsSinceLastTap < 0.25f)
                            {
                                HandleGesture(userInterface, new PixGesture()
                                {
                                    GestureType = EPixGestureType.DoubleTap,
                                    TouchID = pixTouch.TouchID,
                                    Position = status.StartPosition
                                });
                            }
                            else
                            {
                                HandleGesture(userInterface, new PixGesture()
                                {
                                    GestureType = EPixGestureType.Tap,
                                    TouchID = pixTouch.TouchID,
                                    Position = status.StartPosition
                                });
                            }
                            secondsSinceLastTap = 0f;
                        }
                        // Tracking ends on release, whatever gesture was sent.
                        touchStatus.Remove(pixTouch.TouchID);
                        break;
                        
                    case EPixTouchState.Invalid:
                        touchStatus.Remove(pixTouch.TouchID);
                        break;
                }
                

            }
            else
            {
                // Tracking starts only on a Pressed report. Touches first seen in any other state
                // are ignored.
                if (pixTouch.TouchState == EPixTouchState.Pressed)
                {
                    // Update touch state.
                    touchStatus[pixTouch.TouchID] = new PixTouchStatus()
                    {
                        StartPosition = pixTouch.Position,
                        LastPosition = pixTouch.Position,
                        PositionOfLastVelocitySample = pixTouch.Position
                    };
                }
            }
        }
        
        
        /// <summary>
        /// Handles the gesture from a touch.
        /// </summary>
        /// <param name="userInterface">The user interface to pass the gesture to.</param>
        /// <param name="gesture">Gesture.</param>
        private void HandleGesture(PixUI userInterface, PixGesture gesture)
        {
            // ClearPressed also blocks single-touch gestures for the rest of the frame. Raw
            // touches still reach the UI.
            if (!pressedCleared)
            {
                userInterface.HandleGesture(gesture);
            }
        }

        /// <summary>
        /// Updates a user interface using the input.
        /// </summary>
        /// <param name="userInterface">The user interface to update.</param>

        public void UpdateUserInterface(PixUI userInterface)
        {
            // Touch data is read fresh for each call.
            List<TouchData> psmTouches = Touch.GetData(0);

            TouchCount = psmTouches.Count;

            // With two or more touches only the first two are used, and the single-touch path is
            // skipped.
            if (TouchCount > 1)
            {
                HandleMultiTouch(userInterface, PixTouch.FromPSMTouch(psmTouches[0]), PixTouch.FromPSMTouch(psmTouches[1]));
            }
            else
            {
                foreach (TouchData psmTouch in psmTouches)
                {
                    // Convert the PS Mobile touch to an engine touch.
                    PixTouch pixTouch = PixTouch.FromPSMTouch(psmTouch);

                    HandleTouch(userInterface, pixTouch);
                }
            }
        }
    }
}
