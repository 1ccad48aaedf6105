/*
 * Menu for starting a new map: selecting the terrain entry cycles through terrainTypes, and
 * selecting Create opens the guide keyboard to ask for a map name. When the keyboard closes, the
 * name is cleaned so the screen font can draw it, then the name and the chosen terrain index are
 * stored in Program's static fields, and a GameplayScreen is loaded. Exit hands off to the menu's
 * cancel handling.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ScreenManagement;
using AvatarBlockWar.Screens.GameScreens;
#endregion

namespace AvatarBlockWar.Screens.MenuScreens
{
    public class NewMapScreen : MenuScreen
    {
        #region Fields

        MenuEntry terrainTypeMenuEntry;
        MenuEntry newMapMenuEntry;
        MenuEntry exitMenuEntry;

        /// <summary>
        /// The order of this array gives the terrain indices 0–3 that are stored in
        /// Program.terrainType.
        /// </summary>
        internal static readonly string[] terrainTypes = { "Flat grass" , "Rocky grass", "Sand canyon", 
                                    "Rocky mountains"};
        /// <summary>
        /// Seeded from Program.terrainType in the constructor; it must be below terrainTypes.Length
        /// or SetMenuEntryText throws.
        /// </summary>
        int currentTerrainType = 0;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public NewMapScreen()
            : base("NEW MAP")
        {
            // Set us to the current terrain type
            currentTerrainType = Program.terrainType;

            // Created with empty text because SetMenuEntryText fills it in just below.
            terrainTypeMenuEntry = new MenuEntry("");
            // Create our menu entries.
            newMapMenuEntry = new MenuEntry("Create a new map");
            exitMenuEntry = new MenuEntry("Exit");

            SetMenuEntryText();

            // Hook up menu event handlers.
            terrainTypeMenuEntry.Selected += TerrainTypeMenuEntrySelected;
            newMapMenuEntry.Selected += NewMapMenuEntrySelected;
            exitMenuEntry.Selected += ExitMenuEntrySelected;


            // Add entries to the menu.
            menuEntries.Add(terrainTypeMenuEntry);
            menuEntries.Add(newMapMenuEntry);
            menuEntries.Add(exitMenuEntry);
        }

        void SetMenuEntryText()
        {
            terrainTypeMenuEntry.Text = "Terrain type: " +
                                        terrainTypes[currentTerrainType];
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// triggers when terrain type is selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TerrainTypeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Wraps around: from 3 it goes to (3+1) % 4 = 0.
            currentTerrainType = (currentTerrainType+1) % terrainTypes.Length;

            SetMenuEntryText();
        }
        /// <summary>
        /// Invoked when the user selects one of the menu entries.
        /// </summary>
        void NewMapMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Save this terrain type
            Program.terrainType = (byte)currentTerrainType;
            // Request name of map
            Guide.BeginShowKeyboardInput(e.PlayerIndex, "New map", 
                                            "Enter a name for the map", "NameOfNewMap",
                                            OnEndShowKeyboardInput, null);
        }

        void OnEndShowKeyboardInput(IAsyncResult result)
        {
            // Null when no text comes back, as when the keyboard is cancelled; the screen then
            // stays as it is.
            String text = Guide.EndShowKeyboardInput(result);
            if (text != null)
            {
                char[] charText = text.ToCharArray();
                for (int i = 0; i < charText.Length; i++)
                {
                    // Any character missing from the screen font becomes '@', so a name with a
                    // letter the font lacks gets '@' in that place.
                    if (!ScreenManager.font.Characters.Contains(charText[i]))
                    {
                        charText[i] = '@';
                    }
                }

                // Rebuilds the string from the cleaned array; an empty input gives an empty name.
                String mapName = String.Empty;
                for (int i = 0; i < charText.Length; i++)
                {
                    mapName += charText[i].ToString();
                }
                Program.selectedMapName = mapName;

                // ControllingPlayer.Value throws if no controlling player is set.
                LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value,
                                   new GameplayScreen(null, 0));
            }
        }
        /// <summary>
        /// Event handler for when the Exit menu entry is selected.
        /// </summary>
        void ExitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(e.PlayerIndex);
        }

        #endregion
    }
}
