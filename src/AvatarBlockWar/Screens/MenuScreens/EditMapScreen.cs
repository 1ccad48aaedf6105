using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using AvatarBlockWar.DataStorage;
using ScreenManagement;
using AvatarBlockWar.Screens.GameScreens;
using AvatarBlockWar.MapObjects;

namespace AvatarBlockWar.Screens.MenuScreens
{
    /// <summary>
    /// Menu for picking a saved map and opening it in the editor. It lists the names the same way
    /// the delete screen does.
    /// </summary>
    public class EditMapScreen : MenuScreen
    {
        #region Fields

        private MenuEntry mapMenuEntry;
        private MenuEntry editMapMenuEntry;
        private MenuEntry exitMenuEntry;

        private List<string> maps;

        private int currentMap = 0;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructer for the edit map screen.
        /// </summary>
        public EditMapScreen()
            : base("EDIT MAP")
        {
            // Only the ".map" extension is dropped. A null result becomes an empty list, so
            // the Count checks below never see null.
            string[] mapNames = MapDataStorage.GetMapNames(Program.commonStorageDevice);
            if (mapNames != null)
            {
                maps = new List<string>(mapNames.Length);
                for (int i = 0; i < mapNames.Length; i++)
                    maps.Add(System.IO.Path.GetFileNameWithoutExtension(mapNames[i]));
            }
            else
                maps = new List<string>(10);

            // Creates our menu entries.
            mapMenuEntry = new MenuEntry("");
            editMapMenuEntry = new MenuEntry("Edit the selected map");
            exitMenuEntry = new MenuEntry("Exit");
            
            SetMenuEntryText();

            // Hook up menu event handlers.
            mapMenuEntry.Selected += MapMenuEntrySelected;
            editMapMenuEntry.Selected += EditMapMenuEntrySelected;
            exitMenuEntry.Selected += ExitMenuEntrySelected;

            // Add entries to the menu.
            menuEntries.Add(mapMenuEntry);
            menuEntries.Add(editMapMenuEntry);
            menuEntries.Add(exitMenuEntry);
        }


        /// <summary>
        /// Sets the menu text.
        /// </summary>
        private void SetMenuEntryText()
        {
            if (maps.Count > 0)
                mapMenuEntry.Text = "Selected map: " + maps[currentMap];
            else
                mapMenuEntry.Text = "Selected map: 0 maps found";
        }

        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the map menu entry is selected.
        /// </summary>
        void MapMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // With no maps the index stays 0, and the entry shows "0 maps found".
            if (maps.Count > 0)
                currentMap = (currentMap + 1) % maps.Count;

            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the Edit menu entry is selected.
        /// </summary>
        void EditMapMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Nothing loads when the list is empty, so maps[currentMap] is only read when it
            // exists.
            if (maps.Count > 0)
            {
                // Both values are assigned before the GameplayScreen below is constructed.
                // ControllingPlayer must have a value, or .Value throws.
                Program.selectedMap = currentMap;
                Program.selectedMapName = maps[currentMap];

                LoadingScreen.Load(ScreenManager, true, ControllingPlayer.Value, new GameplayScreen(null, 0));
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
