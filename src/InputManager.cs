#region File Description
//-----------------------------------------------------------------------------
// InputManager.cs
//-----------------------------------------------------------------------------
#endregion
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using Microsoft.Xna.Framework.Content;


using Microsoft.Xna.Framework.Input;


using System.IO;

using Microsoft.Xna.Framework.Media;


#endregion

namespace Inferno
{
    /// <summary>
    /// A helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// methods for high level input actions such as moving left, right, up or down.
    /// </summary>
    public class InputManager
    {
        private GameMain game;

        GamePadState prevButtonState;
        bool prevButtonStateInitialised;
        KeyboardState prevKeyboardState;
        PlayerIndex prevPlayerIndex;
        bool prevPlayerIndexInitialised;

        GamePadState buttonState;
        KeyboardState keyboardState;

        public InputManager(GameMain game)
        {
            this.game = game;
            prevButtonStateInitialised = false;
            prevPlayerIndexInitialised = false;

        }

        /// <summary>
        /// Call once per frame before any query. The previous states must be copied before the new
        /// ones are read, or every press and release check compares a state with itself and never
        /// fires.
        /// </summary>
        public void Update()
        {
            // if the previous player index isn't the same as the current player index
            // then the current players pad and buttons have changed!
            // so set the prevButtonStateInitialised to false
            if (prevPlayerIndexInitialised && prevPlayerIndex != game.PlayerIndex)
            {
                // The flag stays false for exactly one frame. On the next call the indices match
                // again, so the else branch copies the new pad's state and press detection
                // resumes.
                prevButtonStateInitialised = false;
            }
            else
            {
                prevButtonStateInitialised = true;
                prevButtonState = buttonState;
            }

            prevPlayerIndexInitialised = true;
            prevPlayerIndex = game.PlayerIndex;
            // Keyboard history rolls forward every frame, whatever happens to the gamepad.
            prevKeyboardState = keyboardState;

            buttonState = GamePad.GetState(game.PlayerIndex);
            keyboardState = Keyboard.GetState();
        }

        /// <summary>
        /// Returns the current connected state of the input manager.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // In keyboard mode the pad's connection is ignored, so this is true even with no
                // controller attached.
                if (game.UseKeyboard)
                {
                    return true;
                }
                else
                {
                    return buttonState.IsConnected;
                }
            }
        }

        /// <summary>
        /// Checks for a "button press" on the controller.
        /// </summary>
        /// <param name="buttons">The button to check.</param>
        /// <returns>Returns true if the button was pressed, otherwise false.</returns>
        public bool IsButtonPressed(Buttons buttons)
        {
            // Only A, B, X, Y, Start and Back are detected. Every other button returns false.
            bool buttonPressed = false;

            // This is false before the first Update and for one frame after the player index
            // changes, so no press can fire then.
            if (!prevButtonStateInitialised)
            {
                return buttonPressed;
            }

            // Check is the button is currently pressed, and wasn't last frame
            switch (buttons)
            {
                case Buttons.A:
                    if (buttonState.Buttons.A == ButtonState.Pressed && prevButtonState.Buttons.A == ButtonState.Released)
                    {
                        buttonPressed = true;
                    }
                    break;
                case Buttons.B:
                    if (buttonState.Buttons.B == ButtonState.Pressed && prevButtonState.Buttons.B == ButtonState.Released)
                    {
                        buttonPressed = true;
                    }
                    break;
                case Buttons.X:
                    if (buttonState.Buttons.X == ButtonState.Pressed && prevButtonState.Buttons.X == ButtonState.Released)
                    {
                        buttonPressed = true;
                    }
                    break;
                case Buttons.Y:
                    if (buttonState.Buttons.Y == ButtonState.Pressed && prevButtonState.Buttons.Y == ButtonState.Released)
                    {
                        buttonPressed = true;
                    }
                    break;
                case Buttons.Start:
                    if (buttonState.Buttons.Start == ButtonState.Pressed && prevButtonState.Buttons.Start == ButtonState.Released)
                    {
                        buttonPressed = true;
                    }
                    break;
                case Buttons.Back:
                    if (buttonState.Buttons.Back == ButtonState.Pressed)
                    {
                        if (prevButtonState.Buttons.Back == ButtonState.Released)
                        {
                            buttonPressed = true;
                        }
                    }
                    break;
                default:
                    break;
            }

            return buttonPressed;
        }

        /// <summary>
        /// Checks for a "button down" on the controller.
        /// </summary>
        /// <param name="buttons">The button to check.</param>
        /// <returns>Returns true if the button is down, otherwise false.</returns>
        public bool IsButtonDown(Buttons buttons)
        {
            // For the listed cases this is the exact opposite of IsButtonUp. Any other button,
            // including B, X and Y, returns false from both methods, so !IsButtonDown is not the
            // same as IsButtonUp.
            switch (buttons)
            {
                // The stick must pass 0.5 strictly, so exactly -0.5 counts as up. The D-pad gives
                // the same result, so either control works.
                case Buttons.LeftThumbstickDown:
                    {
                        return ((buttonState.ThumbSticks.Left.Y < -0.5f) || (buttonState.DPad.Down == ButtonState.Pressed));
                    }
                case Buttons.LeftThumbstickUp:
                    {
                        return ((buttonState.ThumbSticks.Left.Y > 0.5f) || (buttonState.DPad.Up == ButtonState.Pressed));
                    }
                case Buttons.LeftThumbstickLeft:
                    {
                        return ((buttonState.ThumbSticks.Left.X < -0.5f) || (buttonState.DPad.Left == ButtonState.Pressed));
                    }
                case Buttons.LeftThumbstickRight:
                    {
                        return ((buttonState.ThumbSticks.Left.X > 0.5f) || (buttonState.DPad.Right == ButtonState.Pressed));
                    }
                case Buttons.A:
                    {
                        return (buttonState.Buttons.A == ButtonState.Pressed);
                    }
                case Buttons.Start:
                    {
                        return (buttonState.Buttons.Start == ButtonState.Pressed);
                    }
                case Buttons.Back:
                    {
                        return (buttonState.Buttons.Back == ButtonState.Pressed);
                    }
                // Trigger values run from 0 to 1. A trigger at 0.5 is not down, while 0.51 is.
                case Buttons.LeftTrigger:
                    {
                        return (buttonState.Triggers.Left > 0.5f);
                    }
                case Buttons.RightTrigger:
                    {
                        return (buttonState.Triggers.Right > 0.5f);
                    }
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Checks for a "button up" on the controller.
        /// </summary>
        /// <param name="buttons">The button to check.</param>
        /// <returns>Returns true if the button is up, otherwise false.</returns>
        public bool IsButtonUp(Buttons buttons)
        {
            // For the thresholds to agree with IsButtonDown, both the stick and the D-pad must be
            // at rest. Up only holds when neither one reads as down.
            switch (buttons)
            {
                case Buttons.LeftThumbstickDown:
                    {
                        return ((buttonState.ThumbSticks.Left.Y >= -0.5f) && (buttonState.DPad.Down == ButtonState.Released));
                    }
                case Buttons.LeftThumbstickUp:
                    {
                        return ((buttonState.ThumbSticks.Left.Y <= 0.5f) && (buttonState.DPad.Up == ButtonState.Released));
                    }
                case Buttons.LeftThumbstickLeft:
                    {
                        return ((buttonState.ThumbSticks.Left.X >= -0.5f) && (buttonState.DPad.Left == ButtonState.Released));
                    }
                case Buttons.LeftThumbstickRight:
                    {
                        return ((buttonState.ThumbSticks.Left.X <= 0.5f) && (buttonState.DPad.Right == ButtonState.Released));
                    }
                case Buttons.A:
                    {
                        return (buttonState.Buttons.A == ButtonState.Released);
                    }
                case Buttons.Start:
                    {
                        return (buttonState.Buttons.Start == ButtonState.Released);
                    }
                case Buttons.Back:
                    {
                        return (buttonState.Buttons.Back == ButtonState.Released);
                    }
                case Buttons.LeftTrigger:
                    {
                        return (buttonState.Triggers.Left <= 0.5f);
                    }
                case Buttons.RightTrigger:
                    {
                        return (buttonState.Triggers.Right <= 0.5f);
                    }
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Checks for a "key press" on the keyboard.
        /// </summary>
        /// <param name="keys">The key to check.</param>
        /// <returns>Returns true if the key was pressed, otherwise false.</returns>
        public bool IsKeyPressed(Keys keys)
        {
            // There is no initialised flag here, unlike the gamepad path. The comparison always
            // uses whatever keyboard state the previous Update stored.
            bool keyPressed = false;

            // Check is the key is currently pressed, and wasn't last frame
            if (keyboardState.IsKeyDown(keys) && prevKeyboardState.IsKeyUp(keys))
            {
                keyPressed = true;
            }

            return keyPressed;
        }

        /// <summary>
        /// Checks for a "key down" on the keyboard.
        /// </summary>
        /// <param name="keys">The key to check.</param>
        /// <returns>Returns true if the key is down, otherwise false.</returns>
        public bool IsKeyDown(Keys keys)
        {
            return keyboardState.IsKeyDown(keys);
        }

        /// <summary>
        /// Checks for a "key up" on the keyboard.
        /// </summary>
        /// <param name="keys">The key to check.</param>
        /// <returns>Returns true if the key is up, otherwise false.</returns>
        public bool IsKeyUp(Keys keys)
        {
            return keyboardState.IsKeyUp(keys);
        }

        /// <summary>
        /// Checks for a "left" action from the user.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        /// <returns>Returns true if a left action was detected, otherwise false.</returns>
        public bool CheckLeft(GameTime gameTime)
        {
            // This reports a held state, not a press, so it stays true every frame the input is
            // held. Keyboard and pad are both checked whatever UseKeyboard says.
            if (IsKeyDown(Keys.Z) || IsKeyDown(Keys.Left) || IsButtonDown(Buttons.LeftThumbstickLeft))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for a "right" action from the user: X, the Right arrow, or the left stick or
        /// D-pad right. Like CheckLeft, it is true every frame while held.
        /// </summary>
        public bool CheckRight(GameTime gameTime)
        {
            if (IsKeyDown(Keys.X) || IsKeyDown(Keys.Right) || IsButtonDown(Buttons.LeftThumbstickRight))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for a "menu up" action from the user.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        /// <returns>Returns true if a menu up action was detected, otherwise false.</returns>
        public bool CheckUp(GameTime gameTime)
        {
            // OemTilde is the alternative keyboard binding for up, alongside the Up arrow.
            if (IsKeyDown(Keys.OemTilde) || IsKeyDown(Keys.Up) || IsButtonDown(Buttons.LeftThumbstickUp))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for a "menu down" action from the user.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        /// <returns>Returns true if a menu down action was detected, otherwise false.</returns>
        public bool CheckDown(GameTime gameTime)
        {
            // OemQuestion is the alternative keyboard binding for down, alongside the Down arrow.
            if (IsKeyDown(Keys.OemQuestion) || IsKeyDown(Keys.Down) || IsButtonDown(Buttons.LeftThumbstickDown))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for a "right thumbstick left" action from the user.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        /// <returns>Returns true if a right thumbstick left action was detected, otherwise false.</returns>
        public bool CheckRightStickLeft(GameTime gameTime)
        {
            // The right stick has no D-pad or keyboard fallback, so these four checks only respond
            // to a gamepad. Each uses the same strict 0.5 threshold as the left stick.
            if (buttonState.ThumbSticks.Right.X < -0.5f)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for a "right thumbstick right" action from the user.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        /// <returns>Returns true if a right thumbstick right action was detected, otherwise false.</returns>
        public bool CheckRightStickRight(GameTime gameTime)
        {
            if (buttonState.ThumbSticks.Right.X > 0.5f)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for a "right thumbstick down" action from the user.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        /// <returns>Returns true if a right thumbstick down action was detected, otherwise false.</returns>
        public bool CheckRightStickDown(GameTime gameTime)
        {
            if (buttonState.ThumbSticks.Right.Y < -0.5f)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks for a "right thumbstick up" action from the user.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        /// <returns>Returns true if a right thumbstick up action was detected, otherwise false.</returns>
        public bool CheckRightStickUp(GameTime gameTime)
        {
            if (buttonState.ThumbSticks.Right.Y > 0.5f)
            {
                return true;
            }

            return false;
        }
    }
}
