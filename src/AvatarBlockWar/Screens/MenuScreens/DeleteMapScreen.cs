using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using AvatarBlockWar.DataStorage;
using ScreenManagement;

namespace AvatarBlockWar.Screens.MenuScreens
{
    /// <summary>
    /// Menu for picking a saved map and deleting it after confirmation. The map entry cycles
    /// through the names, and the delete entry asks before anything is removed.
    /// </summary>
    public class DeleteMapScreen : MenuScreen
    {
        #region Fields

        private MenuEntry mapMenuEntry;
        private MenuEntry deleteMapMenuEntry;
        private MenuEntry exitMenuEntry;

        private List<string> maps;
        private int currentMap = 0;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructer for the delete map screen.
        /// </summary>
        public DeleteMapScreen()
            : base("DELETE MAP")
        {
            // Only the ".map" extension is dropped, so "castle.map" shows as "castle". A
            // null result becomes an empty list, so maps is never null after this.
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
            deleteMapMenuEntry = new MenuEntry("Delete the selected map");
            exitMenuEntry = new MenuEntry("Exit");
            
            SetMenuEntryText();

            // Hook up menu event handlers.
            mapMenuEntry.Selected += MapMenuEntrySelected;
            deleteMapMenuEntry.Selected += DeleteMapMenuEntrySelected;
            exitMenuEntry.Selected += ExitMenuEntrySelected;

            // Add entries to the menu.
            menuEntries.Add(mapMenuEntry);
            menuEntries.Add(deleteMapMenuEntry);
            menuEntries.Add(exitMenuEntry);
        }

        /// <summary>
        /// Sets the menu text.
        /// </summary>
        private void SetMenuEntryText()
        {
            if (maps != null && maps.Count > 0)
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
            // The guard avoids a modulo by zero when no maps exist. With 3 maps the index goes 0,
            // 1, 2, then back to 0.
            if (maps.Count > 0)
                currentMap = (currentMap + 1) % maps.Count;

            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the Delete menu entry is selected.
        /// </summary>
        void DeleteMapMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The confirmation is only offered when a map exists, so the accept handler always has
            // an entry at currentMap.
            if (maps.Count > 0)
            {
                // Ask the user if he is sure to delete the map.
                MessageBoxScreen confirmDeleteMapMessageBox = new MessageBoxScreen(Resources.ConfirmDeleteMap);

                confirmDeleteMapMessageBox.Accepted += ConfirmDeleteMessageBoxAccepted;

                ScreenManager.AddScreen(confirmDeleteMapMessageBox, e.PlayerIndex);
            }
        }

        /// <summary>
        /// Event handler for confirming that the map should be deleted.
        /// </summary>
        void ConfirmDeleteMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // The file is deleted by name before the list entry is removed, because the name is
            // read from maps[currentMap].
            MapDataStorage.DeleteMap(Program.commonStorageDevice, maps[currentMap]);

            maps.RemoveAt(currentMap);

            // The modulo brings currentMap back inside the shorter list. For example, removing
            // index 2 of 3 leaves 2 maps, and (2 + 1) % 2 = 1.
            if (maps.Count > 0)
                currentMap = (currentMap + 1) % maps.Count;

            SetMenuEntryText();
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
