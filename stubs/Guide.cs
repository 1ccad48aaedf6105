// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices.Guide: only the keyboard entry,
// which here reads typed text from GameWindow.TextInput and shows it in the window title.
using System;
using System.Text;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// The system overlay. The stand-in has one: text entry for BeginShowKeyboardInput.
    /// </summary>
    public static class Guide
    {
        #region Fields

        internal static Game game;

        static StubAsyncResult keyboardResult;
        static StringBuilder keyboardText;
        static string keyboardTitle;
        static string savedWindowTitle;
        static bool keyboardFinished;
        static string finishedText;
        static bool openingEnterHeld;
        static bool escapeWasDown;
        static bool isVisible;

        #endregion

        #region Properties

        /// <summary>
        /// True while the keyboard entry is showing, and until the key that closed it is released.
        /// </summary>
        public static bool IsVisible
        {
            get { return isVisible; }
        }

        #endregion

        #region Keyboard entry

        /// <summary>
        /// Starts text entry: typed characters edit the default text, Backspace deletes, Enter
        /// completes and Escape cancels. The callback runs on the game thread.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
                                                          string defaultText, AsyncCallback callback, object state)
        {
            if (isVisible)
            {
                throw new InvalidOperationException("The Guide is already visible.");
            }
            if (game == null)
            {
                throw new InvalidOperationException("A GamerServicesComponent must be added to the game.");
            }
            keyboardResult = new StubAsyncResult(callback, state, false);
            keyboardText = new StringBuilder(defaultText ?? String.Empty);
            keyboardTitle = String.IsNullOrEmpty(description) ? title : title + " - " + description;
            keyboardFinished = false;
            finishedText = null;
            KeyboardState keyboard = Keyboard.GetState();
            openingEnterHeld = keyboard.IsKeyDown(Keys.Enter);
            escapeWasDown = keyboard.IsKeyDown(Keys.Escape);
            savedWindowTitle = game.Window.Title;
            game.Window.TextInput += OnTextInput;
            isVisible = true;
            ShowTitle();
            return keyboardResult;
        }

        /// <summary>
        /// The typed text, or null when the entry was cancelled.
        /// </summary>
        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return StubAsyncResult.End<string>(result);
        }

        static void ShowTitle()
        {
            game.Window.Title = keyboardTitle + ": " + keyboardText.ToString() + "_   (Enter: OK, Escape: cancel)";
        }

        static void OnTextInput(object sender, TextInputEventArgs e)
        {
            if (keyboardFinished)
            {
                return;
            }
            char c = e.Character;
            if (c == '\r' || c == '\n')
            {
                // A repeat of the key press that opened the entry is not a new Enter.
                if (!openingEnterHeld)
                {
                    Finish(keyboardText.ToString());
                }
            }
            else if (c == (char)27)
            {
                Finish(null);
            }
            else if (c == '\b')
            {
                if (keyboardText.Length > 0)
                {
                    keyboardText.Length--;
                }
                ShowTitle();
            }
            else if (!Char.IsControl(c))
            {
                keyboardText.Append(c);
                ShowTitle();
            }
        }

        static void Finish(string text)
        {
            keyboardFinished = true;
            finishedText = text;
            game.Window.TextInput -= OnTextInput;
            game.Window.Title = savedWindowTitle;
        }

        /// <summary>
        /// Called from GamerServicesComponent.Update: completes the entry once the closing key is
        /// released, so that the screens never see that key as a new press.
        /// </summary>
        internal static void Update()
        {
            if (!isVisible)
            {
                return;
            }
            KeyboardState keyboard = Keyboard.GetState();
            if (!keyboard.IsKeyDown(Keys.Enter))
            {
                openingEnterHeld = false;
            }
            bool escapeDown = keyboard.IsKeyDown(Keys.Escape);
            if (!keyboardFinished && escapeDown && !escapeWasDown)
            {
                Finish(null);
            }
            escapeWasDown = escapeDown;
            if (keyboardFinished && !keyboard.IsKeyDown(Keys.Enter) && !escapeDown)
            {
                isVisible = false;
                StubAsyncResult result = keyboardResult;
                keyboardResult = null;
                result.Complete(finishedText, null, false);
            }
        }

        #endregion
    }
}
