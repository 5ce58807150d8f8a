/*
 * Saves and loads the high-score table and per-profile progress as XML through the XNA storage
 * API. Callers queue one request with LoadHighscores, SaveHighscores, LoadPlayer or SavePlayer,
 * then call Update each frame. Update walks the request through asynchronous device selection and
 * container opening, runs the matching Do method, and clears the request. The Loaded and Saved
 * properties let callers poll for completion, and a declined device or missing profile still
 * completes the request, with defaults on load and no write on save.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;

namespace Inferno
{
    public class Highscores
    {
        /// <summary>
        /// Public fields with a parameterless constructor are what XmlSerializer writes and reads;
        /// the constructor fills the default table used when nothing is stored.
        /// </summary>
        public string[] names;
        public int[] scores;

        public Highscores()
        {
            // Eight entries in parallel arrays, with scores in descending order and matched to
            // names by index.
            names = new string[] { "PARADISE.....", "DREAM TEAM...", "SOFTWARE CHEF", "CYBERPUNK....", "SOUNDSCAPE...", "ALEX MORROW..", "CHRIS DALE...", "PAT GREEN...." };
            scores = new int[] { 1500000, 1050000, 1000000, 500000, 100000, 50000, 10000, 5000 };
        }
    }

    public class PlayerData
    {
        public bool[] zonesAvailable;

        public PlayerData()
        {
            // One flag per zone; only zone 0 starts unlocked, and LevelStart.SetLevel sets the
            // others.
            this.zonesAvailable = new bool[6];

            this.zonesAvailable[0] = true;
        }
    }

    public class StorageManager
    {
        private enum StorageRequest
        {
            None,
            LoadHighscores,
            SaveHighscores,
            LoadPlayer,
            SavePlayer
        }

        /// <summary>
        /// These double as the cached results: null means not yet loaded.
        /// </summary>
        private Highscores highscores;
        private PlayerData playerData;
        private GameMain game;
        /// <summary>
        /// Shared by device selection and container opening, which therefore never run at once;
        /// null means no call is pending.
        /// </summary>
        private IAsyncResult result;
        private PlayerIndex playerIndex;
        /// <summary>
        /// Cleared when the player declines a device; while false every request completes at once
        /// without touching storage, until Reset.
        /// </summary>
        private bool storageEnabled;
        /// <summary>
        /// Only one request is held; queuing another before Update finishes replaces the first.
        /// </summary>
        private StorageRequest request;
        private StorageDevice device;
        private StorageContainer container;

        public StorageManager(GameMain game)
        {
            this.game = game;
            this.request = StorageRequest.None;
            this.highscores = null;
            this.device = null;
            this.playerIndex = PlayerIndex.One;
            this.storageEnabled = true;
            StorageDevice.DeviceChanged += new EventHandler<EventArgs>(this.StorageDevice_DeviceChanged);
        }

        private void StorageDevice_DeviceChanged(object sender, EventArgs e)
        {
            // A removed device is dropped so the next request shows the selector again.
            if (device != null)
            {
                if (!device.IsConnected)
                {
                    device = null;
                }
            }
        }

        public bool LoadedHighscores
        {
            get
            {
                // False while a load is queued or before any data exists.
                return ((highscores != null) && (request != StorageRequest.LoadHighscores));
            }
        }

        public bool SavedHighscores
        {
            get
            {
                // True whenever no save is queued, including when none was ever asked for.
                return (request != StorageRequest.SaveHighscores);
            }
        }

        public bool LoadedPlayer
        {
            get
            {
                return ((playerData != null) && (request != StorageRequest.LoadPlayer));
            }
        }

        public bool SavedPlayer
        {
            get
            {
                return (request != StorageRequest.SavePlayer);
            }
        }

        public Highscores Highscores
        {
            get
            {
                return this.highscores;
            }
        }

        public PlayerData PlayerData
        {
            get
            {
                return this.playerData;
            }
        }

        public bool StorageEnabled
        {
            get
            {
                return this.storageEnabled;
            }
        }

        public void Reset()
        {
            this.storageEnabled = true;
            // Highscores survive a reset; player data and the device are dropped so the next
            // profile loads its own file and picks a device again.
            this.playerData = null;
            this.device = null;
        }

        public void LoadHighscores()
        {
            // A call after data is cached does nothing, so LoadedHighscores stays true.
            if (highscores == null)
            {
                request = StorageRequest.LoadHighscores;
            }
        }

        public void SaveHighscores()
        {
            if (highscores == null)
            {
                // A save needs something to write, so it must follow a completed load.
                throw new Exception("Highscores haven't been loaded/initialised!");
            }
            request = StorageRequest.SaveHighscores;
        }

        public void LoadPlayer(PlayerIndex playerIndex)
        {
            if (playerData == null)
            {
                request = StorageRequest.LoadPlayer;
                this.playerIndex = playerIndex;
            }
        }

        public void SavePlayer(PlayerIndex playerIndex)
        {
            if (this.playerData == null)
            {
                throw new Exception("Player data hasn't been loaded/initialised!");
            }
            // The slot given here picks the gamertag, and so the file, that DoSavePlayer writes.
            this.playerIndex = playerIndex;
            request = StorageRequest.SavePlayer;
        }

        private void DoLoadHighscores()
        {
            if (container != null)
            {
                try
                {
                    // A missing file or XML that does not match Highscores is swallowed below,
                    // leaving the field unset so the defaults are created.
                    using (Stream stream = container.OpenFile("highscores.xml", FileMode.Open))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(Highscores));
                        highscores = (Highscores)serializer.Deserialize(stream);
                    }
                }
                catch (FileNotFoundException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                // The container is disposed once used, so the next request opens it anew.
                container.Dispose();
                container = null;
                Console.WriteLine("StorageManager: Loaded highscores");
            }
            // Reached also when storage is off or no device was chosen, as the container is then
            // null.
            if (highscores == null)
            {
                highscores = new Highscores();
                Console.WriteLine("StorageManager: Created default highscores");
            }
        }

        private void DoSaveHighscores()
        {
            if (container != null)
            {
                Stream stream = container.OpenFile("highscores.xml", FileMode.Create);
                XmlSerializer serializer = new XmlSerializer(typeof(Highscores));
                serializer.Serialize(stream, highscores);
                stream.Close();
                container.Dispose();
                container = null;
                Console.WriteLine("StorageManager: Saved highscores");
            }
        }

        private String GetGamertagFromPlayerIndex()
        {
            // Returns null when no signed-in profile holds the slot; the player requests treat
            // that as no storage.
            string gamertag = null;
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == playerIndex)
                {
                    gamertag = gamer.Gamertag;
                    break;
                }
            }
            return gamertag;
        }

        private void DoLoadPlayer()
        {
            if (container != null)
            {
                try
                {
                    String gamertag = GetGamertagFromPlayerIndex();
                    if (gamertag != null)
                    {
                        // Each profile has its own file named after its gamertag.
                        using (Stream stream = container.OpenFile(gamertag + ".xml", FileMode.Open))
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(PlayerData));
                            playerData = (PlayerData)serializer.Deserialize(stream);
                        }
                        Console.WriteLine("StorageManager: Loaded player '" + gamertag + "' data");
                    }
                }
                catch (FileNotFoundException)
                {
                }
                catch (InvalidOperationException)
                {
                }
                container.Dispose();
                container = null;
            }
            // Also covers no signed-in profile, no device, and a missing or unreadable file.
            if (playerData == null)
            {
                playerData = new PlayerData();
                Console.WriteLine("StorageManager: Created default player data");
            }
        }

        private void DoSavePlayer()
        {
            if (container != null)
            {
                String gamertag = GetGamertagFromPlayerIndex();
                // Without a gamertag or container nothing is written, yet Update still clears the
                // request, so SavedPlayer reports true.
                if (gamertag != null)
                {
                    Stream stream = container.OpenFile(gamertag + ".xml", FileMode.Create);
                    XmlSerializer serializer = new XmlSerializer(typeof(PlayerData));
                    serializer.Serialize(stream, playerData);
                    stream.Close();
                    container.Dispose();
                    container = null;
                    Console.WriteLine("StorageManager: Saved player '" + gamertag + "' data");
                }
            }
        }

        public void Update()
        {
            bool doPerformRequest = false;

            if (request != StorageRequest.None)
            {
                if (storageEnabled)
                {
                    // Player requests go through storage only when a profile is signed in for the
                    // slot; otherwise the else branch below completes them at once, giving
                    // defaults on load.
                    if ((request == StorageRequest.LoadHighscores) ||
                        (request == StorageRequest.SaveHighscores) ||
                        ((request == StorageRequest.LoadPlayer || request == StorageRequest.SavePlayer) && GetGamertagFromPlayerIndex() != null))
                    {
                        if (device == null)
                        {
                            // The selector is started only when no guide screen shows and
                            // components exist; otherwise later frames retry.
                            if (result == null && this.game.Components.Count > 0 && !Guide.IsVisible)
                            {
                                result = StorageDevice.BeginShowSelector(null, null);
                            }
                            if (result != null && result.IsCompleted)
                            {
                                device = StorageDevice.EndShowSelector(result);
                                result = null;
                                // Declining the selector switches storage off and completes the
                                // request without a container.
                                if (device == null)
                                {
                                    this.storageEnabled = false;
                                    doPerformRequest = true;
                                }
                                else
                                {
                                    this.storageEnabled = true;
                                }
                            }
                        }
                        else
                        {
                            // A device unplugged since selection is forgotten, and the selector is
                            // shown again on the next Update.
                            if (!device.IsConnected)
                            {
                                device = null;
                            }
                        }
                        if (device != null)
                        {
                            if (container == null)
                            {
                                if (result == null && this.game.Components.Count > 0 && !Guide.IsVisible)
                                {
                                    // Opens the game's storage container; only when it is ready is
                                    // the request performed.
                                    result = device.BeginOpenContainer("Inferno", null, null);
                                }
                                if (result != null && result.IsCompleted)
                                {
                                    container = device.EndOpenContainer(result);
                                    result = null;
                                    doPerformRequest = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        doPerformRequest = true;
                    }
                }
                else
                {
                    doPerformRequest = true;
                }
                if (doPerformRequest)
                {
                    switch (request)
                    {
                        case StorageRequest.LoadHighscores:
                            this.DoLoadHighscores();
                            break;
                        case StorageRequest.SaveHighscores:
                            this.DoSaveHighscores();
                            break;
                        case StorageRequest.LoadPlayer:
                            this.DoLoadPlayer();
                            break;
                        case StorageRequest.SavePlayer:
                            this.DoSavePlayer();
                            break;
                    }
                    // Cleared only after a Do method has run, so the Loaded and Saved properties
                    // flip exactly when the work is done.
                    request = StorageRequest.None;
                }
            }
        }
    }
}
