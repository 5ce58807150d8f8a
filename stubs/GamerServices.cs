// Microsoft.Xna.Framework.GamerServices stand-in: a plain replacement of the
// Xbox LIVE sign-in, rich presence, Guide dialogs and marketplace (sign-in and
// billing services) with only what the game calls. One local profile signs in;
// dialogs complete at once with their focused button or default text; the
// marketplace buys nothing, so the game stays in trial mode.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("Inferno.Tests")]

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Presence modes the game shows (values as XNA had them)
    /// </summary>
    public enum GamerPresenceMode
    {
        Level = 9,
        OnARoll = 32,
        InCombat = 33,
        BattlingBoss = 34,
        AtMenu = 46,
        StartingGame = 47,
        Paused = 48,
        GameOver = 49,
        WonTheGame = 50,
        ConfiguringSettings = 51,
        FoundSecret = 58
    }

    public enum MessageBoxIcon
    {
        None
    }

    public class GamerPresence
    {
        public GamerPresenceMode PresenceMode { get; set; }
        public int PresenceValue { get; set; }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent
        {
            get { return true; }
        }
    }

    public abstract class Gamer
    {
        internal static readonly List<SignedInGamer> signedIn = new List<SignedInGamer>();
        private static readonly SignedInGamerCollection signedInGamers = new SignedInGamerCollection(signedIn);

        public string Gamertag { get; internal set; }

        public static SignedInGamerCollection SignedInGamers
        {
            get { return signedInGamers; }
        }
    }

    public class SignedInGamer : Gamer
    {
        private readonly GamerPresence presence = new GamerPresence();
        private readonly GamerPrivileges privileges = new GamerPrivileges();

        /// <summary>
        /// Raised when a signed in profile signs out
        /// </summary>
        public static event EventHandler<SignedOutEventArgs> SignedOut;

        public PlayerIndex PlayerIndex { get; internal set; }

        public GamerPresence Presence
        {
            get { return presence; }
        }

        public GamerPrivileges Privileges
        {
            get { return privileges; }
        }

        /// <summary>
        /// Signs out the profile at the given controller (the test's way
        /// of doing what the player does from the Guide)
        /// </summary>
        internal static void SignOut(PlayerIndex playerIndex)
        {
            SignedInGamer gamer = SignedInGamers[playerIndex];
            if (gamer == null)
                return;
            signedIn.Remove(gamer);
            if (SignedOut != null)
                SignedOut(null, new SignedOutEventArgs(gamer));
        }
    }

    public class SignedOutEventArgs : EventArgs
    {
        public SignedOutEventArgs(SignedInGamer gamer)
        {
            Gamer = gamer;
        }

        public SignedInGamer Gamer { get; private set; }
    }

    public class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer>
    {
        internal SignedInGamerCollection(IList<SignedInGamer> list)
            : base(list)
        {
        }

        /// <summary>
        /// The gamer signed in at this controller, or null
        /// </summary>
        public SignedInGamer this[PlayerIndex index]
        {
            get
            {
                foreach (SignedInGamer gamer in this)
                {
                    if (gamer.PlayerIndex == index)
                        return gamer;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Added to the game's components: each update moves the Guide's
    /// dialogs on (see Guide.IsVisible)
    /// </summary>
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }

        public override void Update(GameTime gameTime)
        {
            Guide.CloseStep();
        }
    }

    public static class Guide
    {
        // A dialog completes at once but stays on screen over the next two
        // gamer services updates, as the Guide took time to close
        private static int visibleUpdates;

        // The controller the Guide was last shown for; sign-in goes there
        private static PlayerIndex lastPlayerIndex = PlayerIndex.One;

        static Guide()
        {
            IsTrialMode = true;
        }

        public static bool IsVisible
        {
            get { return visibleUpdates > 0; }
        }

        /// <summary>
        /// True: nothing is ever bought. Only a test may set it
        /// </summary>
        public static bool IsTrialMode { get; internal set; }

        internal static void CloseStep()
        {
            if (visibleUpdates > 0)
                visibleUpdates--;
        }

        private static IAsyncResult Show(object answer, AsyncCallback callback, object state)
        {
            visibleUpdates = 2;
            return CompletedResult.Complete(answer, callback, state);
        }

        /// <summary>
        /// Signs the one local profile in at the controller the Guide was
        /// last shown for (Player One at first)
        /// </summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (Gamer.signedIn.Count == 0)
            {
                string name = Environment.UserName;
                SignedInGamer gamer = new SignedInGamer();
                gamer.Gamertag = string.IsNullOrEmpty(name) ? "Player" : name;
                Gamer.signedIn.Add(gamer);
            }
            Gamer.signedIn[0].PlayerIndex = lastPlayerIndex;
            Show(null, null, null);
        }

        public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            lastPlayerIndex = player;
            return BeginShowMessageBox(title, text, buttons, focusButton, icon, callback, state);
        }

        /// <summary>
        /// The player presses the focused button
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string title, string text,
            IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state)
        {
            return Show((int?)focusButton, callback, state);
        }

        public static int? EndShowMessageBox(IAsyncResult result)
        {
            return (int?)((CompletedResult)result).Answer;
        }

        /// <summary>
        /// The player accepts the default text
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description,
            string defaultText, AsyncCallback callback, object state)
        {
            lastPlayerIndex = player;
            return Show(defaultText, callback, state);
        }

        public static string EndShowKeyboardInput(IAsyncResult result)
        {
            return (string)((CompletedResult)result).Answer;
        }

        /// <summary>
        /// Shows the marketplace; nothing is bought
        /// </summary>
        public static void ShowMarketplace(PlayerIndex player)
        {
            lastPlayerIndex = player;
            Show(null, null, null);
        }
    }

    /// <summary>
    /// An operation that has already completed with its answer
    /// </summary>
    internal class CompletedResult : IAsyncResult
    {
        private WaitHandle waitHandle;

        public CompletedResult(object answer, object state)
        {
            Answer = answer;
            AsyncState = state;
        }

        /// <summary>
        /// A completed operation, handed to its callback at once
        /// </summary>
        public static IAsyncResult Complete(object answer, AsyncCallback callback, object state)
        {
            IAsyncResult result = new CompletedResult(answer, state);
            if (callback != null)
                callback(result);
            return result;
        }

        public object Answer { get; private set; }
        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (waitHandle == null)
                    waitHandle = new ManualResetEvent(true);
                return waitHandle;
            }
        }

        public bool CompletedSynchronously
        {
            get { return true; }
        }

        public bool IsCompleted
        {
            get { return true; }
        }
    }
}
