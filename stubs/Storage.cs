// Microsoft.Xna.Framework.Storage replacement: a small working stand-in for the
// console's storage device over a real folder, the user's data folder
// (LocalApplicationData, i.e. XDG data home)/Inferno, or the folder named by the
// environment variable INFERNO_STORAGE. Each container is a subfolder of it.
using System;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private readonly string root;

        private StorageDevice(string root)
        {
            this.root = root;
        }

        /// <summary>
        /// Never raised: the folder does not come and go
        /// </summary>
        public static event EventHandler<EventArgs> DeviceChanged
        {
            add { }
            remove { }
        }

        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Selects the one device at once: the storage folder
        /// </summary>
        public static IAsyncResult BeginShowSelector(AsyncCallback callback, object state)
        {
            string root = Environment.GetEnvironmentVariable("INFERNO_STORAGE");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Inferno");
            return CompletedResult.Complete(new StorageDevice(root), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Answer;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string path = Path.Combine(root, displayName);
            Directory.CreateDirectory(path);
            return CompletedResult.Complete(new StorageContainer(path), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Answer;
        }
    }

    public sealed class StorageContainer : IDisposable
    {
        private readonly string path;

        internal StorageContainer(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Opens a file in the container; a missing file opened with
        /// FileMode.Open throws FileNotFoundException
        /// </summary>
        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(Path.Combine(path, file), fileMode);
        }

        public void Dispose()
        {
        }
    }
}
