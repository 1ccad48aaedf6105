// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Storage: one storage device whose containers are
// folders under LocalApplicationData/AvatarBlockWar/<display name>/.
using System;
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// The storage device: the user's local application data folder.
    /// </summary>
    public sealed class StorageDevice
    {
        #region Fields

        static readonly StorageDevice device = new StorageDevice();

        #endregion

        #region Properties

        /// <summary>
        /// The folder that holds the containers.
        /// </summary>
        internal static string RootPath
        {
            get
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                                                              Environment.SpecialFolderOption.DoNotVerify),
                                    "AvatarBlockWar");
            }
        }

        /// <summary>
        /// Always true: the folder cannot be removed like a memory unit.
        /// </summary>
        public bool IsConnected
        {
            get { return true; }
        }

        #endregion

        #region Selector

        /// <summary>
        /// Completes at once with the device, calling the callback before it returns.
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            StubAsyncResult result = new StubAsyncResult(callback, state, false);
            result.Complete(device, null, true);
            return result;
        }

        /// <summary>
        /// The chosen device.
        /// </summary>
        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return StubAsyncResult.End<StorageDevice>(result);
        }

        #endregion

        #region Containers

        /// <summary>
        /// Opens (and creates) the container folder on a worker thread. AsyncWaitHandle is signalled
        /// when it is open, and the callback, if any, runs on that worker thread.
        /// </summary>
        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            StubAsyncResult result = new StubAsyncResult(callback, state, false);
            ThreadPool.QueueUserWorkItem(delegate
            {
                StorageContainer container = null;
                Exception error = null;
                try
                {
                    container = new StorageContainer(displayName);
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                result.Complete(container, error, false);
            });
            return result;
        }

        /// <summary>
        /// The opened container; rethrows an open failure.
        /// </summary>
        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return StubAsyncResult.End<StorageContainer>(result);
        }

        #endregion
    }

    /// <summary>
    /// A container: one folder. File names are bare names inside it.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        #region Fields

        readonly string folder;

        #endregion

        #region Initialization

        internal StorageContainer(string displayName)
        {
            folder = Path.Combine(StorageDevice.RootPath, displayName);
            Directory.CreateDirectory(folder);
        }

        #endregion

        #region Files

        string PathOf(string file)
        {
            return Path.Combine(folder, file);
        }

        public bool FileExists(string file)
        {
            return File.Exists(PathOf(file));
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(PathOf(file), fileMode);
        }

        public Stream CreateFile(string file)
        {
            return File.Create(PathOf(file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(PathOf(file));
        }

        /// <summary>
        /// The bare names of the files in the container.
        /// </summary>
        public string[] GetFileNames()
        {
            string[] names = Directory.GetFiles(folder);
            for (int i = 0; i < names.Length; i++)
            {
                names[i] = Path.GetFileName(names[i]);
            }
            return names;
        }

        /// <summary>
        /// Nothing to commit: every file is written through to the folder.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }
}
