#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;

using ScreenManagement;
using AvatarBlockWar.AudioManagers;
#endregion

namespace AvatarBlockWar.Screens.MenuScreens
{
    /// <summary>
    /// The Controller Settings screen lets the player modify inserted directions on Joystick input devices (gamepad or AvatarController).
    /// </summary>
    public class ControllerSettingsScreen : MenuScreen
    {
        // Current player index.
        int currentPlayerIndex;

        #region Menu Entries

        MenuEntry playerIndexMenuEntry;
        MenuEntry invertedXaxisMenuEntry;
        MenuEntry invertedYaxisMenuEntry;
        MenuEntry saveAndExit;

        #endregion

        //Values to be changed by the player.
        static bool[] currentXaxisValue;
        static bool[] currentYaxisValue;

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="playerIndex">The playerindex of the controller that should be used for modification.</param>
        public ControllerSettingsScreen(PlayerIndex playerIndex)
            : base("CONTROLLER SETTINGS")
        {
            // Arrays are reference types, so these fields share Program's own arrays rather than
            // copies, and the toggles below write into them at once. The fields are static, so
            // every instance of this screen shares them too.
            currentPlayerIndex = (int)playerIndex;
            currentXaxisValue = Program.invertedAxisX;
            currentYaxisValue = Program.invertedAxisY;

            // Create our menu entries.
            playerIndexMenuEntry = new MenuEntry("");
            invertedXaxisMenuEntry = new MenuEntry("");
            invertedYaxisMenuEntry = new MenuEntry("");
            saveAndExit = new MenuEntry("Save and exit");

            // The entries need their text before they are drawn, so it is filled in as soon as
            // they exist.
            SetMenuEntryText();

            // Hook up menu event handlers.
            playerIndexMenuEntry.Selected += PlayerIndexMenuEntrySelected;
            invertedXaxisMenuEntry.Selected += InvertedXaxisMenuEntrySelected;
            invertedYaxisMenuEntry.Selected += InvertedYaxisMenuEntrySelected;
            saveAndExit.Selected += SaveAndExitMenuEntrySelected;

            // Add entries to the menu.
            menuEntries.Add(invertedXaxisMenuEntry);
            menuEntries.Add(invertedYaxisMenuEntry);
            menuEntries.Add(saveAndExit);
        }

        /// <summary>
        /// Fills in the latest values for the menu entry text.
        /// </summary>
        void SetMenuEntryText()
        {
            // The index is stored zero-based and shown one-based, so PlayerIndex.One reads
            // "Playerindex: 1".
            playerIndexMenuEntry.Text = "Playerindex: " + (currentPlayerIndex + 1);
            invertedXaxisMenuEntry.Text = "Inverted X-axis: " + currentXaxisValue[currentPlayerIndex];
            invertedYaxisMenuEntry.Text = "Inverted Y-axis: " + currentYaxisValue[currentPlayerIndex];
            
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Event handler for when the PlayerIndex menu entry is selected.
        /// </summary>
        void PlayerIndexMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The index cycles through 0..3, one per controller, and wraps back to 0 after 3. It
            // must stay in that range because it indexes both axis arrays.
            if (currentPlayerIndex < 3)
                currentPlayerIndex += 1;            // add 1 to current playerindex if we don't hit max (3).
            else
                currentPlayerIndex = 0;             // set playerindex to 0 if we hit max and want to go on.

            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the Inverted Xaxis menu entry is selected.
        /// </summary>
        void InvertedXaxisMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // This flips only the current player's entry. Other players' settings are left as they
            // are.
            if (currentXaxisValue[currentPlayerIndex] == true)
                currentXaxisValue[currentPlayerIndex] = false;
            else
                currentXaxisValue[currentPlayerIndex] = true;

            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the Inverted Yaxis menu entry is selected.
        /// </summary>
        void InvertedYaxisMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (currentYaxisValue[currentPlayerIndex] == true)
                currentYaxisValue[currentPlayerIndex] = false;
            else
                currentYaxisValue[currentPlayerIndex] = true;
                
            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the Save and Exit menu entry is selected.
        /// </summary>
        void SaveAndExitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // These assign the same array references the constructor read from Program.
            Program.invertedAxisX = currentXaxisValue;  // transfer current value to original array.
            Program.invertedAxisY = currentYaxisValue;
             
            // Leaves the screen the same way a cancel would, for the player who selected the
            // entry.
            OnCancel(e.PlayerIndex);
        }

        #endregion
    }
}
