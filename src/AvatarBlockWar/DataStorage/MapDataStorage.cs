#region Using Statements
using System;
using System.Linq;
using Microsoft.Xna.Framework.Storage;
using ScreenManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Threading;
using System.IO;
using AvatarBlockWar.Screens.MenuScreens;
using Microsoft.Xna.Framework.Content;
using AvatarBlockWar.MapObjects;
#endregion

namespace AvatarBlockWar.DataStorage
{
    public static class MapDataStorage
    {
         /// <summary>
         /// This class is responsible for handling all interaction with the maps created by the user.
         /// It can both save (create), load, delete and show all maps that the user has currently created.
         /// </summary>

        const string displayNameContainer = "AvatarBlockWar-Maps";

        /// <summary>
        /// Interthread communication variables.
        /// </summary>
        static Thread backgroundThread = null;
        static EventWaitHandle backgroundThreadExit = null;
        static MapBusyScreen saveMapScreen = null;

        /// <summary>
        /// Storage device / container objects used in asynchronous operations.
        /// </summary>
        public static StorageDevice staticStorageDevice;
        static StorageContainer staticContainer = null;
        public static ScreenManager screenManager;

        /// <summary>
        /// Asynchronous operation to save a map to a location of choice, the platform chooses what kind of 
        /// container it wants to save the map to (uses variable threading for letting the user know that we are 
        /// working in the background).
        /// </summary>
        /// <param name="screenManager">Needed for accessing the screens in the ScreenManager.</param>
        public static void BeginSaveMapToFile(ScreenManager screenManager)
        {
            staticStorageDevice = Program.commonStorageDevice;      // set our current storagedevice.

            MapDataStorage.screenManager = screenManager;

            try
            {
                // Open the current storage device (e.g. "AvatarBlockWar-Maps")
                staticStorageDevice.BeginOpenContainer(displayNameContainer, SaveMapToFile, null);
            }
            catch (Exception ex)
            {
                // A failure to open drops the device and asks the player to choose another one.
                string err = ex.Message;

                // Don't open the container since the device have been lost.
                Program.commonStorageDevice = null;
                MessageBoxScreen savedMapMessage = new MessageBoxScreen(Resources.ConfirmSelectStorageDevice);
                savedMapMessage.Accepted += ConfirmStorageDeviceSelection;
                MapDataStorage.screenManager.AddScreen(savedMapMessage, null);
            }
        }

        /// <summary>
        /// Async operation which starts the after the container has been opened.
        /// </summary>
        static void SaveMapToFile(IAsyncResult result)
        {
            try
            {
                // Get the Container.
                MapDataStorage.staticContainer = MapDataStorage.staticStorageDevice.EndOpenContainer(result);
            }
            catch (Exception ex)
            {
                string err = ex.Message;

                Program.commonStorageDevice = null;
                MessageBoxScreen savedMapMessage = new MessageBoxScreen(Resources.ConfirmSelectStorageDevice);
                savedMapMessage.Accepted += ConfirmStorageDeviceSelection;
                MapDataStorage.screenManager.AddScreen(savedMapMessage, null);

                // Clean up container variables since operation failed.
                if (MapDataStorage.staticContainer != null)
                    MapDataStorage.staticContainer.Dispose();
                return;
            }

            // The worker thread blocks on this event until it is set below, so it does no writing
            // before the busy screen is added.
            MapDataStorage.backgroundThreadExit = new AutoResetEvent(false);
            MapDataStorage.backgroundThread = new Thread(new ThreadStart(SaveMapToFileThreadWorker));
            MapDataStorage.backgroundThread.Start();

            MapDataStorage.saveMapScreen = new MapBusyScreen("Saving map...");
            MapDataStorage.screenManager.AddScreen(MapDataStorage.saveMapScreen, null);

            // Set releases the worker. Join then blocks this callback until the file is written
            // and the container is disposed, so the busy screen closes only after the save.
            MapDataStorage.backgroundThreadExit.Set();
            MapDataStorage.backgroundThread.Join();

            if (MapDataStorage.saveMapScreen != null)
                MapDataStorage.saveMapScreen.ExitScreen();

            // A failed save has cleared the device: the player is told and asked to choose one.
            if (Program.commonStorageDevice == null)
            {
                MessageBoxScreen savedMapMessage = new MessageBoxScreen(Resources.ConfirmSelectStorageDevice);
                savedMapMessage.Accepted += ConfirmStorageDeviceSelection;
                MapDataStorage.screenManager.AddScreen(savedMapMessage, null);
            }
        }

        /// <summary>
        /// Operation that takes place in the background and does the actual writing to file.
        /// </summary>
        static void SaveMapToFileThreadWorker()
        {
            // Wait for main thread to signal our exit.
            MapDataStorage.backgroundThreadExit.WaitOne();

            Stream myStream = null;
            BinaryWriter myWriter = null;

            string mapFileName = Program.selectedMapName + ".map";

            try
            {
                // Delete old file if exist.
                if (MapDataStorage.staticContainer.FileExists(mapFileName))
                    MapDataStorage.staticContainer.DeleteFile(mapFileName);

                // Create new file.
                myStream = MapDataStorage.staticContainer.CreateFile(mapFileName);
                myWriter = new BinaryWriter(myStream);
                // The loaders read each of these four header values with ReadByte. Each one must
                // therefore be written as a single byte, in this order: size, X, Z, Y.
                myWriter.Write(Program.currentBlockMap3D.cubeSize);
                myWriter.Write(Program.currentBlockMap3D.mapWidthX);
                myWriter.Write(Program.currentBlockMap3D.mapDepthZ);
                myWriter.Write(Program.currentBlockMap3D.mapHeightY);

                // Cubes are written with y outermost and x innermost. The loader must use the same
                // nesting or the blocks land in the wrong places.
                for (int y = 0; y < Program.currentBlockMap3D.mapHeightY; y++)
                    for (int z = 0; z < Program.currentBlockMap3D.mapDepthZ; z++)
                        for (int x = 0; x < Program.currentBlockMap3D.mapWidthX; x++)
                            myWriter.Write(Program.currentBlockMap3D.GetCubeValue(x, y, z));
            }
            catch (Exception ex)
            {
                // The map was not written, so the device is cleared as for any other failure.
                Program.commonStorageDevice = null;
                string err = ex.Message;
            }
            finally
            {
                // Close all connections.
                try
                {
                    if (myWriter != null)
                        myWriter.Close();
                    if (myStream != null)
                        myStream.Close();
                    // Dispose the container, to commit changes.
                    if (MapDataStorage.staticContainer != null)
                        MapDataStorage.staticContainer.Dispose();
                }
                catch (Exception ex)
                {
                    // Any failure while closing clears the shared device, so the next use has to
                    // select a device again.
                    Program.commonStorageDevice = null;
                    string err = ex.Message;
                }
            }
        }

        /// <summary>
        /// Event handler for when the user selects ok or cancel on the "StorageDeviceUnselectedMessage".
        /// </summary>
        static void ConfirmStorageDeviceSelection(object sender, PlayerIndexEventArgs e)
        {
            // Reset Storage Device
            SelectCommonStorageDevice();
        }

        /// <summary>
        /// Loads a map synchronously (the loading phase needs to be complete in order for the game to start.
        /// </summary>
        /// <param name="storageDevice">For setting what kind of storageDevice we should be using for loading maps.</param>
        /// <param name="mapName">Needed for setting the name of the map we want to load.</param>
        /// <param name="content">Needed for creating a BlockMap3D class from our map.</param>
        /// <returns>Returns a BlockMap3D class with the various variables set by the stored map.</returns>
        public static BlockMap3D LoadMapFromFile(StorageDevice storageDevice, string mapName, ContentManager content)
        {
            // Create all needed variables.
            StorageContainer container = null;
            Stream myStream = null;
            BinaryReader myReader = null;
            BlockMap3D blockMap3D = null;

            string mapFileName = mapName + ".map";

            try
            {
                // Open up the container.
                IAsyncResult result = storageDevice.BeginOpenContainer(displayNameContainer, null, null);
                result.AsyncWaitHandle.WaitOne();
                container = storageDevice.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();

                // Check if container exists, then perform the load methods.
                if (container.FileExists(mapFileName))
                {
                    myStream = container.OpenFile(mapFileName, FileMode.Open);
                    myReader = new BinaryReader(myStream);

                    byte blockSize = myReader.ReadByte();
                    byte blockX = myReader.ReadByte();
                    byte blockZ = myReader.ReadByte();
                    byte blockY = myReader.ReadByte();

                    // The constructor order is X, Z, Y, then size, which differs from the file's
                    // order of size, X, Z, Y.
                    blockMap3D = new BlockMap3D(blockX, blockZ, blockY, blockSize, 0, content);

                    for (int y = 0; y < blockMap3D.mapHeightY; y++)
                        for (int z = 0; z < blockMap3D.mapDepthZ; z++)
                            for (int x = 0; x < blockMap3D.mapWidthX; x++)
                                blockMap3D.SetCubeValue(x, y, z, myReader.ReadByte());
                }
            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
            finally
            {
                // Close all connections.
                try
                {
                    if (myReader != null)
                        myReader.Close();
                    if (myStream != null)
                        myStream.Close();
                    if (container != null)
                        container.Dispose();
                }
                catch (Exception ex)
                {
                    string err = ex.Message;
                }

            }

            // This is null if the file is missing or any read fails. A partial read can also
            // return a map whose later cubes were never set.
            return blockMap3D;
        }

        /// <summary>
        /// Loads a map and returns it as a byte[].
        /// </summary>
        /// <param name="storageDevice">For setting what kind of storageDevice we should be using for loading maps.</param>
        /// <param name="mapName">Needed for setting the name of the map we want to load.</param>
        /// <returns>Returns a byte[] tile set from the stored map.</returns>
        public static byte[] LoadByteArrayFromFile(StorageDevice storageDevice, string mapName)
        {
            // Create all needed variables.
            StorageContainer container = null;
            Stream myStream = null;
            BinaryReader myReader = null;
            byte[] byteToReturn = null;

            string mapFileName = mapName + ".map";

            try
            {
                // Open up the container.
                IAsyncResult result = storageDevice.BeginOpenContainer(displayNameContainer, null, null);
                result.AsyncWaitHandle.WaitOne();
                container = storageDevice.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();

                // make sure our byte is set to fit the values accessed.
                int byteCount = 1179648;
                byteToReturn = new byte[byteCount];

                // Check if container exists, then perform the load methods.
                if (container.FileExists(mapFileName))
                {
                    myStream = container.OpenFile(mapFileName, FileMode.Open);
                    myReader = new BinaryReader(myStream);

                    // The header is read only to move past it. Its values are not used.
                    byte blockSize = myReader.ReadByte();
                    byte blockX = myReader.ReadByte();
                    byte blockZ = myReader.ReadByte();
                    byte blockY = myReader.ReadByte();

                    for (int i = 0; i < byteCount; i++)
                        byteToReturn[i] = myReader.ReadByte();
                }
            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
            finally
            {
                // Close all connections.
                try
                {
                    if (myReader != null)
                        myReader.Close();
                    if (myStream != null)
                        myStream.Close();
                    if (container != null)
                        container.Dispose();
                }
                catch (Exception ex)
                {
                    string err = ex.Message;
                }
            }
            return byteToReturn;
        }

        /// <summary>
        /// Returns all map names currently stored on the device selected.
        /// Returns null if device is not read/writeable.
        /// </summary>
        /// <param name="storageDevice">The device which we want to check (called when opening a menu screen that has to do with loading maps).</param>
        public static string[] GetMapNames(StorageDevice storageDevice)
        {
            string[] fileNames = null;
            StorageContainer container = null;

            try
            {
                // Open the current storage device (e.g. "AvatarBlockWar-Maps")
                IAsyncResult result = storageDevice.BeginOpenContainer(displayNameContainer, null, null);
                result.AsyncWaitHandle.WaitOne();
                container = storageDevice.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();

                // Get the saved games names.
                fileNames = container.GetFileNames();
            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
            finally
            {
                if (container != null)
                    container.Dispose();
            }
            // This is null when the container cannot be opened. The names include their ".map"
            // extension.
            return fileNames;
        }

        /// <summary>
        /// Checks if a mapname (without the extension, e.g MyMap and NOT MyMap.Map) is currently stored on the device with the name "AvatarBlockWar-Maps".
        /// Returns false if storagedevice is not read/writeable.
        /// </summary>
        /// <param name="storageDevice">The current storageDevice.</param>
        /// <param name="mapNameToCheck">The mapname (without extension (".map")) to check.</param>
        public static bool CheckIfMapExist(StorageDevice storageDevice, string mapNameToCheck)
        {
            bool mapExists = false;

            string[] mapNames = GetMapNames(storageDevice);

            // check for null.
            if (mapNames == null)
                return false;

            // loop through the different mapnames and check if a
            // match is found (when match is found, return true).
            foreach(string mapname in mapNames)
            {
                // The name without its ".map" extension is compared, so "a.b.map" matches "a.b".
                if (Path.GetFileNameWithoutExtension(mapname) == mapNameToCheck)
                {
                    mapExists = true;
                    break;
                }
            }

            return mapExists;
        }

        /// <summary>
        /// Deletes a Map from the "AvatarBlockWar-Maps" container in the current storageDevice.
        /// </summary>
        /// <param name="storageDevice">The current storageDevice.</param>
        public static void DeleteMap(StorageDevice storageDevice, string mapName)
        {
            StorageContainer container = null;
            string mapToDeleteFileName = mapName + ".map";

            try
            {
                // Open up the container.
                IAsyncResult result = storageDevice.BeginOpenContainer(displayNameContainer, null, null);
                result.AsyncWaitHandle.WaitOne();
                container = storageDevice.EndOpenContainer(result);
                result.AsyncWaitHandle.Close();

                // delete the map if exist.
                if (container.FileExists(mapToDeleteFileName))
                {
                    // If the file does not exist, nothing is deleted and no error is raised.
                    container.DeleteFile(mapToDeleteFileName);
                }

            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
            finally
            {
                if (container != null)
                    container.Dispose();
            }
        }

        /// <summary>
        /// Display the storage device selector that will allow you to  
        /// store map file.
        /// The SetStorageDevice EventHandler is called when the device selector ends and uses the player choices.
        /// </summary>
        public static void SelectCommonStorageDevice()
        {
            // The selector is shown only when no device is set or the current one has been
            // removed.
            if ((Program.commonStorageDevice == null) || (!Program.commonStorageDevice.IsConnected))
            {
                // The selector cannot open while the Guide is already visible, so the call is
                // skipped at that point.
                if (!Guide.IsVisible)
                {
                    try
                    {
                        AsyncCallback callback = new AsyncCallback(SetCommonStorageDevice);
                        StorageDevice.BeginShowSelector(callback, null);
                    }
                    catch (Exception ex)
                    {
                        string err = ex.Message;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the common storage device based on the player selection in the device selector screen.
        /// </summary>
        static void SetCommonStorageDevice(IAsyncResult result)
        {
            try
            {
                // Try to set the choosen storage device as the device to use in this application.
                Program.commonStorageDevice = StorageDevice.EndShowSelector(result);
            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }
        }

    }
}
