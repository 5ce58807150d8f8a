using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;


namespace Inferno
{
    /// <summary>
    /// Displays the menu for the game, and handles the process
    /// of starting the game, entering a password, and all other
    /// menu options selections
    /// </summary>
    public class MenuScreen
	{
		/// <summary>
		/// Delays are in ticks, at 10,000 per millisecond. A held direction first waits 500 ms
		/// (5,000,000 ticks) and then repeats every 125 ms (1,250,000 ticks). CheckKeyHeld applies
		/// both.
		/// </summary>
		private const long KeyFirstFrequency = TimeSpan.TicksPerMillisecond * 500;
		private const long KeyRepeatFrequency = TimeSpan.TicksPerMillisecond * 125;

		/// <summary>
		/// Waits in ticks: 2 s (20,000,000) keeps the passcode verdict on screen, and 3 s
		/// (30,000,000) shows a saved highscore before returning to the menu.
		/// </summary>
		private const long PasswordNextStateWaitTime = TimeSpan.TicksPerMillisecond * 2000;
		private const long HighscoreNextStateWaitTime = TimeSpan.TicksPerMillisecond * 3000;

		/// <summary>
        /// Which state the menu is in
        /// </summary>
		public enum MenuState
		{
			MenuScreen,
			SelectZone,
			EnterPassword,
			Settings,
			Highscores,
			EnterHighscore,
			Credits,
			BuyFullGame,
            /// <summary>
            /// The menu starts in PreLoad. SetMenuState refuses SignedOut while the menu is still
            /// in this state.
            /// </summary>
            PreLoad,
            SignedOut,
        }

		/// <summary>
        /// Which menu position we are currently at
        /// when in the MenuScreen menu state
        /// </summary>
		private enum MenuPosition
		{
			/// <summary>
			/// The numeric order must match the row order in DrawMenuScreen, because the
			/// indicator's Y is (int)menuPosition * 24. BuyFullGame sits just before Quit so that,
			/// outside trial mode, the cursor can skip it and Quit can be drawn one row higher.
			/// </summary>
			StartGame,
			EnterPassword,
			Settings,
			Highscores,
            GameInformation,
			Credits,
			BuyFullGame,
			Quit,
		}

        /// <summary>
        /// Which menu position we are currently at
        /// when in the Settings menu state
        /// </summary>
        private enum SettingsMenuPosition
        {
            /// <summary>
            /// The order matches the rows in DrawSettings. Vibrate is the last value and is the
            /// wrap target in CheckKeyHeld.
            /// </summary>
            Sound,
            Music,
            Vibrate
        }

		/// <summary>
        /// The state the password is in
        /// </summary>
		private enum PasswordAccess
		{
			None,
			Denied,
			Allowed
		}

        /// <summary>
        /// How the pre-load state is progressing
        /// </summary>
        private enum PreLoadState
        {
            /// <summary>
            /// The states run in order from None to Complete. Sign-in is skipped when the chosen
            /// controller is already signed in. Each dialog state can send the flow back to the
            /// state before it.
            /// </summary>
            None,
            Controller,
            WaitForSignIn,
            WaitForSignInDialog,
            WaitForStorage,
            WaitForStorageDialog,
            Complete
        }

        /// <summary>
        /// Reference to the main game object.
        /// Use this to get access to the game
        /// </summary>
		private GameMain game;

		/// <summary>
        /// Image for the title screen
        /// </summary>
		private Texture2D titleScreen;

		/// <summary>
        /// Image for the title scroller
        /// </summary>
		private Texture2D titleScroller;

		/// <summary>
        /// Image for the advertisment
        /// </summary>
		private Texture2D advert;

		/// <summary>
        /// Image for the inferno logo
        /// </summary>
		private Texture2D infernoLogo;

		/// <summary>
        /// Image for the flashing menu indicator
        /// </summary>
		private Texture2D menuIndicator;

		/// <summary>
        /// Image for the A button
        /// </summary>
		private Texture2D buttonA;

		/// <summary>
        /// Image for the B button
        /// </summary>
		private Texture2D buttonB;

		/// <summary>
        /// Image for the X button
        /// </summary>
		private Texture2D buttonX;

		/// <summary>
        /// Image for the Y button
        /// </summary>
		private Texture2D buttonY;

		/// <summary>
        /// Image for an unfilled in button
        /// </summary>
		private Texture2D buttonNone;

		/// <summary>
        /// Verticle offsets on the screen where
        /// the title screen should be drawn
        /// </summary>
		private int[] titleOffsets = new int[] { 0, 22, 406, 508 };

		/// <summary>
        /// Position of the ticker at the top
        /// of the screen
        /// </summary>
		private float titleScrollerTop;

		/// <summary>
        /// Position of the ticker at the bottom
        /// of the screen
        /// </summary>
		private float titleScrollerBottom;

		/// <summary>
        /// Contains the Color we are going towards when
        /// fading the menu out (i.e. black)
        /// </summary>
		private Color targetColor;

		/// <summary>
        /// Percent represents the percentage step
        /// of the timer that is currently being
        /// displayed (e.g. 0% or 50%). Used for
        /// the fadeout animation when exiting the
        /// game
        /// </summary>
		private float percent;

		/// <summary>
        /// True if the menu is being shutdown
        /// </summary>
		private bool shuttingDown;

		/// <summary>
        /// Which state the menu is in
        /// </summary>
		private MenuState menuState = MenuState.PreLoad;

		/// <summary>
		/// Tick count for when we enter the current keyHeld or keyRepeating states.
		/// Used to control the repeat frequency of the menu scrolling
		/// </summary>
		private long downTicks;

		/// <summary>
        /// Indicates which direction on the menu is being held
        /// (i.e. not motionless). Used to implement the repetition
        /// frequency of the arrow keys
        /// </summary>
		private Direction keyHeld;

		/// <summary>
        /// Indicates if the user is currently holding the menu
        /// arrow keys down (or has been for longer than the first
        /// key press delay)
        /// </summary>
		private bool keyRepeating;

		/// <summary>
        /// Which menu position we are currently at
        /// when in the MenuScreen menu state
        /// </summary>
		private MenuPosition menuPosition;

        /// <summary>
        /// Which menu position we are currently at
        /// when in the Settings menu state
        /// </summary>
        private SettingsMenuPosition settingsMenuPosition;

        /// <summary>
        /// How the pre-load state is progressing
        /// </summary>
        private PreLoadState preloadState;

		/// <summary>
        /// Which menu position we are currently at
        /// when in the SelectZone menu state
        /// </summary>
		private int zoneMenuPosition;

		/// <summary>
        /// The state the password is in
        /// </summary>
		private PasswordAccess passwordAccess;

		/// <summary>
        /// Contains the password that has been entered
        /// so far
        /// </summary>
		private string password;

		/// <summary>
        /// Ticks to keep hold of the "Password allowed/denied" message,
        /// and what to do next (flash sprite/return to start screen)
        /// </summary>
		private long nextStateTicks;

		/// <summary>
        /// If a new highscore was achieved, which position
        /// it is in so we can flash it
        /// </summary>
		private int highscorePos;

        /// <summary>
        /// Handles asynchrounous message boxes and keyboard input
        /// </summary>
		private IAsyncResult result;

        /// <summary>
        /// True if we want to display the keyboard for the
        /// highscore name entry
        /// </summary>
		private bool wantTextEntry = false;

        /// <summary>
        /// True if we're waiting for the user to input
        /// their name (as part of a highscore)
        /// </summary>
		private bool waitTextEntry = false;

        /// <summary>
        /// True if we're waiting for the new highscore
        /// to be saved
        /// </summary>
		private bool waitSaveHighscore = false;

        /// <summary>
        /// True if we're after the highscores have been
        /// saved, and are waiting to show the new
        /// highscore flashing
        /// </summary>
		private bool waitDisplayHighscore = false;

		///----------------------------------------------------------------

		/// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="game">The main game object that this object
        /// resides within. This is needed so that this object
        /// can access what the main game object is up to</param>
		public MenuScreen(GameMain game)
		{
			this.game = game;
		}


		/// <summary>
        /// Called when this menu screen is starting up, and
        /// performs all initial reset functionality
        /// </summary>
		public void Startup()
		{
			this.targetColor = Color.White;
			this.shuttingDown = false;
			// The cursor returns to START GAME on every startup.
			this.menuPosition = 0;
			this.percent = 0.0f;
			this.wantTextEntry = false;
			this.waitTextEntry = false;
			this.waitSaveHighscore = false;
			this.waitDisplayHighscore = false;
			// Cleared on every startup so that a new EnterHighscore pass searches the table again
			// instead of reusing an old slot.
			this.preloadState = PreLoadState.None;

			// Reset the highscore shown arrow
			this.highscorePos = -1;

			// Setup for drawing the highscores (if they have loaded)
			if (this.menuState == MenuState.EnterHighscore)
			{
				// With no components registered, the highscore screen is skipped and the main menu
				// is shown instead.
				if (this.game.Components.Count > 0)
					game.storageManager.LoadHighscores();
				else
					this.menuState = MenuState.MenuScreen;
			}

			// Continue playing the same tune in the game as the menu
			if( this.menuState != MenuState.EnterHighscore &&
                !game.audioManager.IsTunePlaying() )
                game.audioManager.PlayTune(AudioManager.Tune.TitleMusic);

            // Indicate status in all possible signed in gamers
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
                signedInGamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;
        }


		/// <summary>
        /// Called when this menu is being exited and
        /// performs any shutdown functionality required
        /// </summary>
		public void Shutdown()
		{
			// Update sees this flag and lerps every colour towards targetColor in 0.04 steps, then
			// calls ShutdownComplete once percent reaches 1.
			this.shuttingDown = true;
			this.targetColor = Color.Black;
		}


        /// <summary>
        /// Called to change the current menu state to the
        /// given value, but only under particular circumstances
        /// </summary>
        /// <param name="state">The new state to set</param>
        public void SetMenuState(MenuState state)
        {
            // Only allow setting of SignedOut state (from another thread),
            // as we don't want to reset the game menu to PreLoad as this
            // is building up content on another thread
            if(state != MenuState.SignedOut || this.menuState != MenuState.PreLoad)
                this.menuState = state;
        }


		/// <summary>
        /// Called when needing to load any graphical
        /// or audio content for the menu screens
        /// </summary>
		public void LoadContent()
		{
			this.titleScreen = game.Content.Load<Texture2D>("Graphics/TitleScreen");
			this.titleScroller = game.Content.Load<Texture2D>("Graphics/TitleScroller");
			this.advert = game.Content.Load<Texture2D>("Graphics/advert");
			this.infernoLogo = game.Content.Load<Texture2D>("Graphics/InfernoLogo");
			this.menuIndicator = game.Content.Load<Texture2D>("Graphics/MenuIndicator");
			this.buttonA = game.Content.Load<Texture2D>("Graphics/Buttons/MenuA");
			this.buttonB = game.Content.Load<Texture2D>("Graphics/Buttons/MenuB");
			this.buttonX = game.Content.Load<Texture2D>("Graphics/Buttons/MenuX");
			this.buttonY = game.Content.Load<Texture2D>("Graphics/Buttons/MenuY");
			this.buttonNone = game.Content.Load<Texture2D>("Graphics/Buttons/MenuBlank");
		}


		/// <summary>
        /// Called to handle the frequency of key presses.
        /// There are four states:
        ///		1) Not holding down the key
        ///		2) Holding down the key and it was the first press
        ///		3) Holding down the key, it's not the first press, but it isn't repeating yet
        ///		4) Holding down the key and it is repeating
        ///	The differences between these states are as follows:
        ///		1 => 2) The key has not been pressed previously. It is allowed immediately
        ///		2 => 3) The key had been pressed immediately before. It will stay in this state
        ///			for the KeyFirstFrequency time, and then move to the next state
        ///		3 => 4) The key had been pressed long enough to go into the repeating state.
        ///			It will stay in this state for the KeyRepeatFrequency, but then move to the
        ///			first state if the key is not being pressed
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        /// <param name="direction">The direction the menu cursor is being moved</param>
		private void CheckKeyHeld(GameTime gameTime, Direction direction)
		{
			// Only move on a new press, or once the hold time has passed
			if (this.keyHeld != direction || 
                (this.keyRepeating && this.downTicks + KeyRepeatFrequency < gameTime.TotalGameTime.Ticks) ||
                (!this.keyRepeating && this.downTicks + KeyFirstFrequency < gameTime.TotalGameTime.Ticks ) )
			{
				// Record when we entered this current state
				this.downTicks = gameTime.TotalGameTime.Ticks;

				// Detect first key pressed, or repeat of same key
				if (this.keyHeld == direction)
					this.keyRepeating = true;

				// The previous keyHeld is compared above before it is overwritten here. Holding
				// one direction from t = 0 moves the cursor at 0, just after 500 ms, and then
				// roughly every 125 ms (625, 750, 875, 1000), so a one-second hold moves it about
				// six times.
				this.keyHeld = direction;

				// Always allow the key to be moved during the menu screen
				if (this.menuState == MenuState.MenuScreen )
				{
					// Only the cursor for the current state moves. In every other state a press
					// only updates the timing fields.
					switch (direction)
					{
					case Direction.Up:
						// Enum arithmetic: decrementing StartGame (0) gives -1, which the wrap
						// below catches.
						--this.menuPosition;
						// Outside trial mode the BUY FULL GAME row is not drawn, so the cursor
						// steps over it, and Up from Quit lands on Credits. The skip runs before
						// the wrap check, which relies on BuyFullGame being neither the first nor
						// the last value.
						if (this.menuPosition == MenuPosition.BuyFullGame && !Guide.IsTrialMode)
							--this.menuPosition;
						if (this.menuPosition < 0)
							this.menuPosition = MenuPosition.Quit;
						break;

					case Direction.Down:
						this.menuPosition++;
						// Outside trial mode, Down from Credits goes straight to Quit.
						if (this.menuPosition == MenuPosition.BuyFullGame && !Guide.IsTrialMode)
							++this.menuPosition;
						// Past Quit wraps to the top row.
						if (this.menuPosition > MenuPosition.Quit)
							this.menuPosition = MenuPosition.StartGame;
						break;
					}
				}

				// Always allow the key to be moved in the settings screen
				if (this.menuState == MenuState.Settings)
				{
					switch (direction)
					{
                    case Direction.Up:
						--this.settingsMenuPosition;
						// Above Sound wraps to Vibrate, the last settings row.
						if (this.settingsMenuPosition < 0)
							this.settingsMenuPosition = SettingsMenuPosition.Vibrate;
						break;

					case Direction.Down:
						this.settingsMenuPosition++;
						if (this.settingsMenuPosition > SettingsMenuPosition.Vibrate)
							this.settingsMenuPosition = SettingsMenuPosition.Sound;
						break;
					}
				}

				// Always allow the key to be moved in the select zone screen
				if (this.menuState == MenuState.SelectZone)
				{
					switch (direction)
					{
					case Direction.Up:
						--this.zoneMenuPosition;
						// The zone cursor covers five rows, 0 to 4, and wraps at both ends.
						if (this.zoneMenuPosition < 0)
							this.zoneMenuPosition = 4;
						break;

					case Direction.Down:
						++this.zoneMenuPosition;
						if (this.zoneMenuPosition > 4)
							this.zoneMenuPosition = 0;
						break;
					}
				}
			}
		}


		/// <summary>
		/// Checks the move up keys to see if this is being done in the menu
		/// </summary>
		/// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
		private void CheckUp(GameTime gameTime)
		{
			// Move cursor up
			if (game.inputManager.IsKeyDown(Keys.OemTilde) ||
				game.inputManager.IsKeyDown(Keys.Up) ||
				game.inputManager.IsButtonDown(Buttons.LeftThumbstickUp))
			{
				// Keyboard tilde, the Up arrow and the left thumbstick all count as the same Up
				// input.
				this.CheckKeyHeld(gameTime, Direction.Up);
			}

			// Work out if we can reset the held move
			if (game.inputManager.IsKeyUp(Keys.OemTilde) &&
				game.inputManager.IsKeyUp(Keys.Up) &&
				game.inputManager.IsButtonUp(Buttons.LeftThumbstickUp) &&
				this.keyHeld == Direction.Up)
			{
				// The reset happens only when every Up input is released and Up was the held
				// direction. Releasing Up while Down is held therefore leaves Down's timing alone.
				this.keyHeld = Direction.None;
				this.keyRepeating = false;
			}
		}


		/// <summary>
		/// Checks the move down keys to see if this is being done in the menu
		/// </summary>
		/// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
		private void CheckDown(GameTime gameTime)
		{
			// Move cursor down
			if (game.inputManager.IsKeyDown(Keys.OemQuestion) ||
				game.inputManager.IsKeyDown(Keys.Down) ||
				game.inputManager.IsButtonDown(Buttons.LeftThumbstickDown))
			{
				this.CheckKeyHeld(gameTime, Direction.Down);
			}

			// Work out if we can reset the held move
			if (game.inputManager.IsKeyUp(Keys.OemQuestion) &&
				game.inputManager.IsKeyUp(Keys.Down) &&
				game.inputManager.IsButtonUp(Buttons.LeftThumbstickDown) &&
				this.keyHeld == Direction.Down)
			{
				// This mirrors the Up reset. The next Down press moves the cursor immediately.
				this.keyHeld = Direction.None;
				this.keyRepeating = false;
			}
		}


        /// <summary>
        /// Sets up the game to be played from now on, by
        /// setting the player to a new instance
        /// </summary>
        /// <param name="zone">The start zone number (0-4)</param>
        /// <param name="level">The level to start the game on (0-98)</param>
        private void SetupGame(int zone, int level)
        {
            // Reset player for starting the first zone
            game.gameEngine.Player = new Player(game);
            // A new Player is created before the level is set, so score and lives from an earlier
            // game never carry over.
            game.levelStart.SetLevel(zone, level);
        }

		/// <summary>
        /// Updates the main menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
		private void UpdateMenuScreen(GameTime gameTime)
		{
			// Input for cursor movements
			this.CheckUp(gameTime);
			this.CheckDown(gameTime);

			// User has selected something
			if (game.inputManager.IsButtonPressed(Buttons.A) ||
				game.inputManager.IsKeyPressed(Keys.Enter))
			{
				switch (this.menuPosition)
				{
                    // Start game at zone 1 level 1
                    case MenuPosition.StartGame:
                        // Zone 0, level 0 is the first level of zone 1.
                        this.SetupGame(0, 0);
                        game.gameState.SetState(GameState.State.Play);
                        break;

					// Show zone selection
					case MenuPosition.EnterPassword:
						// Each visit to the zone list starts with the cursor on the first zone.
						this.zoneMenuPosition = 0;
						this.menuState = MenuState.SelectZone;
						break;

					// View Settings
					case MenuPosition.Settings:
						foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
							signedInGamer.Presence.PresenceMode = GamerPresenceMode.ConfiguringSettings;

						// Change to settings menu state
                        this.settingsMenuPosition = SettingsMenuPosition.Sound;
                        // Each visit to Settings starts on the Sound row. Presence was switched
                        // above and is set back to AtMenu when B is pressed in UpdateSettings.
                        this.menuState = MenuState.Settings;
						break;

					// View Highscores
					case MenuPosition.Highscores:

						// Highscores
						if (this.game.Components.Count > 0)
						{
							// Loading starts before the switch. DrawHighscores shows a loading
							// message until LoadedHighscores is true. With no components
							// registered, this selection does nothing.
							this.game.storageManager.LoadHighscores();
                            this.menuState = MenuState.Highscores;
						}

						break;

                    // Display game information
                    case MenuPosition.GameInformation:
                        game.gameState.SetState(GameState.State.Control);
                        break;

					// View Credits
					case MenuPosition.Credits:
						this.menuState = MenuState.Credits;
						break;

                    // Click to buy the fullgame
                    case MenuPosition.BuyFullGame:
						// The state is set first, so UpdateBuyFullGame returns to the menu as soon
						// as no purchase is in progress, including when none was started.
						this.menuState = MenuState.BuyFullGame;
						// Only attempt to start a purchase if we are actually
						// in trial mode. We won't be if we don't actually buy
						// the game and return to the MenuScreen
						if (Guide.IsTrialMode)
							this.game.purchaseManager.StartPurchase();
                        break;

                    // Exit the game (send the state to Shutdown)
                    case MenuPosition.Quit:
                        game.gameState.SetState(GameState.State.Shutdown);
                        break;
                }
			}
		}


		/// <summary>
        /// Updates the credits menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
		private void UpdateCredits(GameTime gameTime)
		{
			// Awknowledged back in credits (exit to menu screen)
			if (game.inputManager.IsButtonPressed(Buttons.A) ||
				game.inputManager.IsButtonPressed(Buttons.B) ||
				game.inputManager.IsButtonPressed(Buttons.X) ||
				game.inputManager.IsButtonPressed(Buttons.Y) ||
				game.inputManager.IsKeyPressed(Keys.Enter))
			{
				this.menuState = MenuState.MenuScreen;
			}
		}


		/// <summary>
        /// Updates the zone selection menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
		private void UpdateSelectZone(GameTime gameTime)
		{
			// Input for cursor movements
			this.CheckUp(gameTime);
			this.CheckDown(gameTime);

			// Input for entering a password
			if (game.inputManager.IsButtonPressed(Buttons.X) ||
				game.inputManager.IsKeyPressed(Keys.X))
			{
				// A previous entry is cleared so the passcode screen opens with eight blank slots
				// and no verdict.
				this.password = "";
				this.passwordAccess = PasswordAccess.None;
				this.menuState = MenuState.EnterPassword;
			}

			// Return from password screen
			if (game.inputManager.IsButtonPressed(Buttons.B) ||
				game.inputManager.IsKeyPressed(Keys.Back) ||
				game.inputManager.IsKeyPressed(Keys.B))
			{
				this.menuState = MenuState.MenuScreen;
			}

            // Choose a zone
			if (game.inputManager.IsButtonPressed(Buttons.A) || game.inputManager.IsKeyPressed(Keys.Enter) )
			{
				// Locked zones ignore A. zonesAvailable must have at least five entries to cover
				// cursor positions 0 to 4.
				if (game.storageManager.PlayerData.zonesAvailable[this.zoneMenuPosition])
				{
					this.SetupGame(this.zoneMenuPosition, 0);
					game.gameState.SetState(GameState.State.Play);
				}
			}
		}


		/// <summary>
        /// Updates the password entry menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
		private void UpdateEnterPassword(GameTime gameTime)
		{
			// None accepts letters. Allowed and Denied only wait out the 2 s verdict display and
			// take no further input.
			switch (this.passwordAccess)
			{
			// nextStateTicks was set when the eighth letter was entered, so play starts 20,000,000
			// ticks (2 s) later.
			case PasswordAccess.Allowed:

				// Go to the game 2 seconds after we stop entering a password (keep the
				// "password allowed" on the screen)
				if (gameTime.TotalGameTime.Ticks >= this.nextStateTicks+PasswordNextStateWaitTime)
				{
                    game.gameState.SetState(GameState.State.Play);
				}
				break;

			case PasswordAccess.Denied:

				// Go back to menu screen 2 seconds after we stop entering a password (keep the
				// "password denied" on the screen)
				if (gameTime.TotalGameTime.Ticks >= this.nextStateTicks + PasswordNextStateWaitTime)
				{
					this.menuState = MenuState.MenuScreen;
				}
				break;

			case PasswordAccess.None:

				// Detect single letters and add them to the password
				if (this.password.Length < 8)
				{
					// At most one letter is taken per update, checked in the order A, X, Y, B, so
					// two buttons pressed together add only the first.
					if (game.inputManager.IsButtonPressed(Buttons.A) ||
						game.inputManager.IsKeyPressed(Keys.A))
					{
						this.password += "A";
					}
					else if (game.inputManager.IsButtonPressed(Buttons.X) ||
						game.inputManager.IsKeyPressed(Keys.X))
					{
						this.password += "X";
					}
					else if (game.inputManager.IsButtonPressed(Buttons.Y) ||
						game.inputManager.IsKeyPressed(Keys.Y))
					{
						this.password += "Y";
					}
					else if (game.inputManager.IsButtonPressed(Buttons.B) ||
						game.inputManager.IsKeyPressed(Keys.B) ||
						game.inputManager.IsKeyPressed(Keys.Back))
					{
						// B deletes the last letter. On an empty entry it goes back to the zone
						// list instead.
						if (this.password.Length > 0)
							this.password = this.password.Remove(this.password.Length - 1, 1);
						else
							this.menuState = MenuState.SelectZone;
					}
				}
				else
				{
					// Record when the password was completed
					this.nextStateTicks = gameTime.TotalGameTime.Ticks;

					// Now we have entered 8 characters make sure we can response
					// to the fact that the password was wrong
					this.passwordAccess = PasswordAccess.Denied;

					// Check each of the passwords
					for (int zone=0; zone < game.passwords.Length; zone++)
					{
						// Every password is compared, so if two zones share one, the later zone
						// wins. A match on the last entry starts zone index 4 at level 99 rather
						// than level 0.
						if (this.game.passwords[zone] == this.password)
						{
							this.passwordAccess = PasswordAccess.Allowed;

							// Last zone has more than one level
							if (zone == game.passwords.Length-1)
								this.SetupGame(4, 99);
							else
								this.SetupGame(zone, 0);
						}
					}

					// Turn cheat mode on if we need to
					if (this.game.cheatPassword == this.password)
					{
						// This check runs only on the update that completes the eighth letter,
						// because passwordAccess leaves None here. Left Trigger or Left Shift must
						// already be held at that moment. The screen still shows ACCESS DENIED
						// unless the string also matches a zone password.
						if (game.inputManager.IsButtonDown(Buttons.LeftTrigger) ||
							game.inputManager.IsKeyDown(Keys.LeftShift))
						{
							game.CheatMode = true;
							Console.WriteLine("Cheat mode activated");
							game.audioManager.PlaySound(AudioManager.Sound.Plink);
						}
					}

					// Turn disable trial mode on if we need to
					if (this.game.CanDisableTrialMode && this.game.disableTrialPassword == this.password)
					{
						// This has the same one-shot timing as the cheat check above, and it also
						// requires CanDisableTrialMode.
						if (game.inputManager.IsButtonDown(Buttons.LeftTrigger) ||
							game.inputManager.IsKeyDown(Keys.LeftShift))
						{
							game.TrialModeDisabled = true;
							Console.WriteLine("Trial mode disabled");
							game.audioManager.PlaySound(AudioManager.Sound.Teleport);
						}
					}
				}
				break;
			}
		}

        /// <summary>
        /// Updates the settings menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        private void UpdateSettings(GameTime gameTime)
        {
			// Input for cursor movements
			this.CheckUp(gameTime);
			this.CheckDown(gameTime);

            // Return to the menu, or toggle the sound/music/vibration
            if (game.inputManager.IsButtonPressed(Buttons.B) ||
                game.inputManager.IsKeyPressed(Keys.Back) ||
                game.inputManager.IsKeyPressed(Keys.B))
            {
                foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
                    signedInGamer.Presence.PresenceMode = GamerPresenceMode.AtMenu;

                this.menuState = MenuState.MenuScreen;
            }

            // B and A are tested in the same update, so pressing both toggles the highlighted
            // setting and also returns to the menu.
            if(game.inputManager.IsButtonPressed(Buttons.A) ||
                game.inputManager.IsKeyPressed(Keys.Enter))
            {
                switch (this.settingsMenuPosition)
                {
                    default:
                        break;

                    case SettingsMenuPosition.Sound:
                        if( game.audioManager.SoundEnabled )
                            game.audioManager.SoundEnabled = false;
                        else
                            game.audioManager.SoundEnabled = true;
                        break;

                    case SettingsMenuPosition.Music:
                        if (game.audioManager.MusicEnabled)
                            game.audioManager.MusicEnabled = false;
                        else
                            game.audioManager.MusicEnabled = true;
                        break;

                    case SettingsMenuPosition.Vibrate:
                        if (game.Vibrate)
                            game.Vibrate = false;
                        else
                            game.Vibrate = true;
                        break;
                }
            }
        }


		/// <summary>
        /// Updates the highscores menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
		private void UpdateHighscores(GameTime gameTime)
		{
			// Awknowledged back in highscores (exit to menu screen)
			if (game.inputManager.IsButtonPressed(Buttons.A) ||
				game.inputManager.IsButtonPressed(Buttons.B) ||
				game.inputManager.IsButtonPressed(Buttons.X) ||
				game.inputManager.IsButtonPressed(Buttons.Y) ||
				game.inputManager.IsKeyPressed(Keys.Enter))
			{
				this.menuState = MenuState.MenuScreen;
			}
		}

		/// <summary>
        /// Updates the enter highscore menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
		private void UpdateEnterHighscore(GameTime gameTime)
		{
			// If the highscores have loaded
			if (this.game.storageManager.LoadedHighscores)
			{
				// The table is edited in place. SaveHighscores below writes this same object.
				Highscores highscoreTable = this.game.storageManager.Highscores;

				// Work out if the user has a new highscore. Stop when we find
				// one, if we get the end of the scores then we don't get a new
				// highscore
				if (this.highscorePos == -1)
				{
					// The scan finds the first slot whose score is not above the player's, so a
					// tie goes above the existing equal entry. Example: with scores {500, 400,
					// 300}, a score of 400 gives pos 1. If pos reaches the table length, there is
					// no new highscore.
					int pos = 0;
					int score = this.game.gameEngine.Player.Score;
					for (; pos < highscoreTable.scores.Length && score < highscoreTable.scores[pos]; pos++);

					// Got to a position, so move the rest of the names/scores down
					if (pos < highscoreTable.scores.Length)
					{
						// Move all the scores down
					    for (int move=highscoreTable.scores.Length-1; move > pos; --move)
						{
							// Entries are shifted from the bottom up so each one is copied before
							// it is overwritten, and the last entry drops off. In the example
							// above, 400 moves to index 2 and 300 is dropped.
							highscoreTable.names[move] = highscoreTable.names[move-1];
							highscoreTable.scores[move] = highscoreTable.scores[move-1];
						}

						// Write past the new score
						highscoreTable.scores[pos] = score;
						// A blank 13-character placeholder, the same width that the entered name
						// is padded to.
						highscoreTable.names[pos] = "             ";
						this.highscorePos = pos;
						this.wantTextEntry = true;
                        this.game.audioManager.PlayTune(AudioManager.Tune.HighScore);
					}
					else
					{
						// No new highscore
                        this.menuState = MenuState.MenuScreen;
                        // The score was too low, so title music is restored, replacing the tune
                        // that was playing.
                        game.audioManager.StopTune();
                        game.audioManager.PlayTune(AudioManager.Tune.TitleMusic);
					}
				}

				// If we have a new highscore, draw the screen and flash
				// it until the screen timer runs out
				if (this.highscorePos != -1)
				{
                    // Find a gamertag to default the entry to
					if (!Guide.IsVisible && this.wantTextEntry)
					{
                        // This is null when no gamer is signed in on the player's controller, in
                        // which case the keyboard opens with an empty default.
                        SignedInGamer signedInGamer = SignedInGamer.SignedInGamers[game.PlayerIndex];
                        String gamertag = "";
                        if (signedInGamer != null)
                            gamertag = signedInGamer.Gamertag;

						// Start the dialog
						this.result = Guide.BeginShowKeyboardInput(game.PlayerIndex, "You have a highscore!", "Please enter your name", gamertag, null, null);
						// Both flags flip in the same update, so the keyboard is requested only
						// once and later updates just poll result.
						this.wantTextEntry = false;
						this.waitTextEntry = true;
					}

					// result is only read after BeginShowKeyboardInput has set it, because
					// waitTextEntry is true only from that point.
					if (this.waitTextEntry && this.result.IsCompleted)
					{
						// Work out the result from the player
						string name = Guide.EndShowKeyboardInput(result);

						// Default the name if it hasn't been entered
						if (name == null || name.Length == 0 )
							name = "UNKNOWN PILOT";
						// The name is uppercased, cut to 13 characters and padded with dots to
						// exactly 13. For example, "Ace" becomes "ACE..........". An empty or
						// cancelled entry becomes "UNKNOWN PILOT", which is already 13 characters.
						name = name.ToUpper();

						// Only allow 13 characters
						if (name.Length > 13)
							name = name.Substring(0, 13);

						// Ensure we have 13 characters
						name = name.PadRight(13, '.');

						// Put the value back in, and save the highscores
						highscoreTable.names[this.highscorePos] = name;
						// waitSaveHighscore is set before the save is started, so SavedHighscores
						// is polled on the following updates.
						this.waitTextEntry = false;
						this.waitSaveHighscore = true;

						// Save the new highscores
						this.game.storageManager.SaveHighscores();
					}

					// Wait for the highscores to save
					if (this.waitSaveHighscore && this.game.storageManager.SavedHighscores)
					{
                        // The 3 s display timer starts when the save completes, not when the name
                        // was entered.
                        this.waitDisplayHighscore = true;
						this.waitSaveHighscore = false;
						this.nextStateTicks = gameTime.TotalGameTime.Ticks;
					}

					// after x ticks, exit the highscores
					if (this.waitDisplayHighscore)
					{
						// The tune switches back and the menu returns 30,000,000 ticks (3 s) after
						// the save.
						if (gameTime.TotalGameTime.Ticks >= this.nextStateTicks + HighscoreNextStateWaitTime)
						{
                            game.audioManager.StopTune();
                            game.audioManager.PlayTune(AudioManager.Tune.TitleMusic);
							this.menuState = MenuState.MenuScreen;
							this.waitDisplayHighscore = false;
						}
					}
				}
			}
		}


		/// <summary>
        /// Updates the buy full game message menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
		private void UpdateBuyFullGame(GameTime gameTime)
		{
			// Purchase finished (exit to menu screen)
            if (!game.purchaseManager.InProgress)
            {
				this.menuState = MenuState.MenuScreen;
				// After a successful purchase the BUY FULL GAME row disappears, so the cursor is
				// moved off it to START GAME.
				if (!Guide.IsTrialMode)
					this.menuPosition = MenuPosition.StartGame;
			}
		}


        /// <summary>
        /// Detect whether the current player index and signed in
        /// gamer is the same. If not, they need to be logged in
        /// before they can play a game (not to mention saving
        /// will not be possible)
        /// </summary>
        /// <returns>True if this controller is a signed in user, otherwise false</returns>
        private bool IsCurrentPlayerSignedIn()
        {
            // A match is by controller index only. Any gamer signed in on game.PlayerIndex counts.
            foreach (SignedInGamer signedInGamer in SignedInGamer.SignedInGamers)
            {
                if (signedInGamer.PlayerIndex == game.PlayerIndex)
                    return true;
            }

            return false;
        }


        /// <summary>
        /// When the game starts up the menu is set to PreLoad mode. This states works out which controller is
        /// the one that should be used, and then waits for this controller to be signed in and storage to be
        /// available (or continue without it). This function updates the state of this particular process
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        private void UpdatePreLoad(GameTime gameTime)
        {
            bool isSignedIn;

            switch (this.preloadState)
            {
                default:
                    break;

                case PreLoadState.None:
                    // Polled every update until a device presses. Nothing here blocks.
                    GamePadState[] gamepadStates = new GamePadState[4];
                    gamepadStates[0] = GamePad.GetState(PlayerIndex.One);
                    gamepadStates[1] = GamePad.GetState(PlayerIndex.Two);
                    gamepadStates[2] = GamePad.GetState(PlayerIndex.Three);
                    gamepadStates[3] = GamePad.GetState(PlayerIndex.Four);

                    // Keyboard input
                    KeyboardState keyboardState = Keyboard.GetState();
                    // Enter on the keyboard selects controller one. The pad loop below runs
                    // afterwards, so a pad pressed on the same update overrides the index while
                    // UseKeyboard stays true.
                    if (keyboardState.IsKeyDown(Keys.Enter))
                    {
                        // Use keyboard
                        game.UseKeyboard = true;

                        // Move on, and use default controller
                        this.preloadState = PreLoadState.Controller;
                        game.PlayerIndex = PlayerIndex.One;
                    }

                    // Controller input
                    for (int i = 0; i < 4 ; i++)
                    {
                        // If several pads press A or Start on the same update, the
                        // highest-numbered pad wins.
                        if (gamepadStates[i].IsButtonDown(Buttons.A) ||
                            gamepadStates[i].IsButtonDown(Buttons.Start))
                        {
                            // Move to signed in test
                            this.preloadState = PreLoadState.Controller;
                            switch (i)
                            {
                                case 0:
                                    game.PlayerIndex = PlayerIndex.One;
                                    break;

                                case 1:
                                    game.PlayerIndex = PlayerIndex.Two;
                                    break;

                                case 2:
                                    game.PlayerIndex = PlayerIndex.Three;
                                    break;

                                case 3:
                                    game.PlayerIndex = PlayerIndex.Four;
                                    break;

                                default:
                                    // This cannot be reached while the loop bound stays at four
                                    // pads.
                                    throw new Exception("Unknown player index");
                            }
                        }
                    }
                    break;

                case PreLoadState.Controller:
                    isSignedIn = IsCurrentPlayerSignedIn();

                    // The current player is signed in, we can skip this test
                    if (isSignedIn)
                    {
                        this.preloadState = PreLoadState.WaitForStorage;
                    }
                    else
                    {
                        // Move onto waiting for sign in. Don't allow guests
                        this.preloadState = PreLoadState.WaitForSignIn;
                        // One sign-in pane. WaitForSignIn waits for the Guide to close before
                        // checking the result.
                        Guide.ShowSignIn(1, false);
                    }

                    break;

                case PreLoadState.WaitForSignIn:
                    // The current player has now been signed in, and we can continue loading
                    if (!Guide.IsVisible)
                    {
                        // Work out if the current player is still not signed in
                        isSignedIn = IsCurrentPlayerSignedIn();

                        // Work out if we need to show a sign-in dialog message box
                        if (!isSignedIn)
                        {
                            // Button order matters: index 0 is treated as "sign in" when the
                            // dialog ends.
                            List<String> buttons = new List<string>();
                            buttons.Add("Sign in this controller");
                            buttons.Add("Continue without saving");

                            // Display the options
                            this.result =
                                Guide.BeginShowMessageBox(game.PlayerIndex, "Inferno",
                                "This controller is not currently signed in. A signed in profile is required in order to save your progress in the game.",
                                buttons, 0, MessageBoxIcon.None, null, null);

                            // Choose whether to sign in, or continue without storage
                            this.preloadState = PreLoadState.WaitForSignInDialog;
                        }
                        else
                        {
                            // Let the storage be loaded
                            this.preloadState = PreLoadState.WaitForStorage;
                        }
                    }
                    break;

                case PreLoadState.WaitForSignInDialog:
                    if (this.result != null && this.result.IsCompleted)
                    {
                        // Wait for the user to have dismissed the dialog, or timeout
                        if (!Guide.IsVisible)
                        {
                            // Returns the index of the chosen button, or null when the box is
                            // cancelled. Both null and index 1 continue without storage.
                            int? pressedButton = Guide.EndShowMessageBox(this.result);
                            this.result = null;

                            // Option 0 equals "sign in". Cancel will be null
                            if (pressedButton != null && pressedButton == 0)
                            {
                                // Move onto sign-in wait box again
                                this.preloadState = PreLoadState.WaitForSignIn;
                                Guide.ShowSignIn(1, false);
                            }
                            else
                            {
                                // Continue onto waiting for the storage
                                this.preloadState = PreLoadState.WaitForStorage;
                            }
                        }
                    }
                    break;

                case PreLoadState.WaitForStorage:
                    // Once the player data has been loaded, check whether
                    // storage is available
                    if (game.storageManager.LoadedPlayer)
                    {
                        // The "no storage" box is opened only once the Guide is closed, because
                        // only one Guide dialog can show at a time.
                        if (game.storageManager.StorageEnabled == false)
                        {
                            // Wait for the "storage unavaiable" message to be displayed
                            if (!Guide.IsVisible)
                            {
                                List<String> buttons = new List<string>();
                                buttons.Add("Select storage device");
                                buttons.Add("Continue without saving");

                                // Display the options
                                this.result =
                                    Guide.BeginShowMessageBox(game.PlayerIndex, "Inferno",
                                    "No storage device was selected. A storage device is required in order to save your progress in the game.",
                                    buttons, 0, MessageBoxIcon.None, null, null);

                                // Choose whether to select storage, or continue without storage
                                this.preloadState = PreLoadState.WaitForStorageDialog;
                            }
                        }
                        else
                        {
                            // We are going to load our status now
                            this.preloadState = PreLoadState.Complete;
                        }
                    }
                    else
                    {
                        // Start loading the player status
                        game.storageManager.LoadPlayer(game.PlayerIndex);
                    }
                    break;

                case PreLoadState.WaitForStorageDialog:
                    // Unlike the sign-in dialog, this ends as soon as the result completes,
                    // without waiting for Guide.IsVisible to clear.
                    if (this.result != null && this.result.IsCompleted)
                    {
                        int? pressedButton = Guide.EndShowMessageBox(this.result);
                        this.result = null;

                        // Option 0 equals "select storage". Cancel will be null
                        if (pressedButton != null && pressedButton == 0)
                        {
                            // Re-select the storage device
                            game.storageManager.Reset();

                            // Try and load the data again
                            game.storageManager.LoadPlayer(game.PlayerIndex);

                            // Move onto waiting for the storage to load
                            this.preloadState = PreLoadState.WaitForStorage;
                        }
                        else
                        {
                            // Continue without storage
                            this.preloadState = PreLoadState.Complete;
                        }
                    }
                    break;

                // Reaching here leaves PreLoad. A later sign-out restarts from PreLoadState.None
                // through UpdateSignedOut.
                case PreLoadState.Complete:
                    // Continue onto the main menu screen
                    this.menuState = MenuState.MenuScreen;
                    break;
            }
        }


        /// <summary>
        /// If at any point the Guide goes through the OnSignInChanged event, and the current player is
        /// declared as signed out, then we need to go back to the start (and choose another controller if
        /// necessary)
        /// This updates the screen that tell them they have been signed out
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time</param>
        public void UpdateSignedOut(GameTime gameTime)
        {
            // Initiate the message box telling them they've been signed out
            if (!Guide.IsVisible)
            {
                // A single OK button. The box is not tied to a controller, so any pad can dismiss
                // it.
                List<String> buttons = new List<string>();
                buttons.Add("OK");

                // Display the message that they are signed out
                this.result =
                    Guide.BeginShowMessageBox("Inferno",
                    "The profile that was playing has changed or been signed out. Returning to the start screen.",
                    buttons, 0, MessageBoxIcon.None, null, null);
            }
            else
            {
                if (this.result != null && this.result.IsCompleted)
                {
                    // Go back to redo the pre-load state of the game
                    Guide.EndShowMessageBox(this.result);
                    this.result = null;
                    // The controller choice, sign-in and storage all start again from the
                    // beginning, so a different controller can take over.
                    this.menuState = MenuState.PreLoad;
                    this.preloadState = PreLoadState.None;
                    game.storageManager.Reset();
                }
            }
        }


        /// <summary>
        /// Updates the menu screen, detecting all user input, and changing the menu
        /// screen that is being displayed
        /// Additionally, updates the animation of the scrolling ticker on the title
        /// screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
		public void Update(GameTime gameTime)
		{
			// Fadeout out of the menu (to go onto the credits screen, playing a tune, shutting the game
			// down, or what have you)
			if (this.shuttingDown)
			{
				// Increment at 4% step to make 25 fadeouts = 1 second
				this.percent += 0.04f;
				// A float sum of 0.04 steps may need 25 or 26 updates to reach 1.0. The >= test
				// handles both.
				if (percent >= 1.0f)
				{
					// Shutdown the menu screen
					this.menuState = MenuState.MenuScreen;

					// Indicate that shutdown has also completed
					this.game.gameState.ShutdownComplete();
				}
			}
			else
			{
				// Select the menu state function to use
				switch (this.menuState)
				{
					case MenuState.MenuScreen:
						this.UpdateMenuScreen(gameTime);
						break;

					case MenuState.Credits:
						this.UpdateCredits(gameTime);
						break;

					case MenuState.Settings:
						this.UpdateSettings(gameTime);
						break;

					case MenuState.SelectZone:
						this.UpdateSelectZone(gameTime);
						break;

					case MenuState.EnterPassword:
						this.UpdateEnterPassword(gameTime);
						break;

					case MenuState.BuyFullGame:
						this.UpdateBuyFullGame(gameTime);
						break;

					case MenuState.Highscores:
						this.UpdateHighscores(gameTime);
						break;

					case MenuState.EnterHighscore:
						this.UpdateEnterHighscore(gameTime);
						break;

                    case MenuState.PreLoad:
                        this.UpdatePreLoad(gameTime);
                        break;

                    case MenuState.SignedOut:
                        this.UpdateSignedOut(gameTime);
                        break;
				}

				// Work out how far we need to move the ticker
				int miliseconds = gameTime.ElapsedGameTime.Milliseconds;
				// The ticker moves 4 px per whole 16 ms of this frame, and any remainder is
				// dropped. For example, a 33 ms frame gives two steps (8 px) and loses 1 ms.
				while (miliseconds >= 16)
				{
					this.titleScrollerTop -= 4;
					// The top row stays within (-Width, 0], so the tiling loop in Draw always
					// covers the left edge.
					if (this.titleScrollerTop < -titleScroller.Width)
						this.titleScrollerTop += titleScroller.Width;

					this.titleScrollerBottom += 4;
					// The bottom row also stays within (-Width, 0] while moving right.
					if (this.titleScrollerBottom > 0.0f)
						this.titleScrollerBottom -= titleScroller.Width;

					miliseconds -= 16;
				}
			}
		}


		/// <summary>
        /// Draws the main menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        /// <param name="spriteBatch">The graphics renderer that writes the information
        /// to the screen</param>
		private void DrawMenuScreen(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// Middle of the screen
			int x = game.graphics.GraphicsDevice.Viewport.Width * 2 / 6;
			// Menu rows start 44 px below the logo. The select-zone, password, highscore and
			// settings screens share this base.
			int y = titleOffsets[1] + infernoLogo.Height + 44;

			// Position the menu indicator next to the text
			int indicatorX = x - this.menuIndicator.Width*3/2;
			// The indicator is centred vertically on the row: half its height above the row, then
			// 6 px down (+8 - 2), plus 24 px per row.
			int indicatorY = y - this.menuIndicator.Height / 2 + 8 + (int)this.menuPosition * 24 - 2;
			// Without the BUY FULL GAME row, QUIT is drawn one row higher, so Quit (7) is placed
			// at row 6.
			if (this.menuPosition == MenuPosition.Quit && !Guide.IsTrialMode)
				indicatorY -= 24;
			spriteBatch.Draw(this.menuIndicator, new Vector2(indicatorX, indicatorY), Color.Lerp(Color.White, this.targetColor, this.percent));

            // Menu positions
            game.textRenderer.DrawBigText(Color.Lerp(Color.Aquamarine, this.targetColor, this.percent), x, y, "START GAME", TextRenderer.Align.Left);
            y += 24;
            game.textRenderer.DrawBigText(Color.Lerp(Color.LawnGreen, this.targetColor, this.percent), x, y, "SELECT ZONE", TextRenderer.Align.Left);
            y += 24;
            game.textRenderer.DrawBigText(Color.Lerp(Color.GreenYellow, this.targetColor, this.percent), x, y, "SETTINGS", TextRenderer.Align.Left);
            y += 24;
            game.textRenderer.DrawBigText(Color.Lerp(Color.Yellow, this.targetColor, this.percent), x, y, "HIGHSCORES", TextRenderer.Align.Left);
            y += 24;
            game.textRenderer.DrawBigText(Color.Lerp(Color.Orange, this.targetColor, this.percent), x, y, "HOW TO PLAY", TextRenderer.Align.Left);
			y += 24;
            game.textRenderer.DrawBigText(Color.Lerp(Color.OrangeRed, this.targetColor, this.percent), x, y, "CREDITS", TextRenderer.Align.Left);
			y += 24;
            // Buy this option if we are in TRIAL mode
			if (Guide.IsTrialMode)
			{
				// y only advances when this row is drawn, which keeps QUIT directly under CREDITS
				// outside trial mode.
				game.textRenderer.DrawBigText(Color.Lerp(new Color(255, 32, 00), this.targetColor, this.percent), x, y, "BUY FULL GAME", TextRenderer.Align.Left);
				y += 24;
			}
            game.textRenderer.DrawBigText(Color.Lerp(Color.Red, this.targetColor, this.percent), x, y, "QUIT", TextRenderer.Align.Left);
		}


		/// <summary>
        /// Draws the settings menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        /// <param name="spriteBatch">The graphics renderer that writes the information
        /// to the screen</param>
        private void DrawSettings(GameTime gameTime, SpriteBatch spriteBatch)
        {
			int centreX = game.graphics.GraphicsDevice.Viewport.Width / 2;

            // Menu positions
			int x = game.graphics.GraphicsDevice.Viewport.Width * 2 / 7;
			int y = titleOffsets[1] + infernoLogo.Height + 44;

			// Position the menu indicator next to the text
			int indicatorX = x - this.menuIndicator.Width * 3 / 2;
			// The rows are 24 px apart, matching the y += 24 steps below.
			int indicatorY = y - this.menuIndicator.Height / 2 + 8 + (int)this.settingsMenuPosition * 24 - 2;
			spriteBatch.Draw(this.menuIndicator, new Vector2(indicatorX, indicatorY), Color.Lerp(Color.White, this.targetColor, this.percent));


            // The active option is drawn yellow and the inactive one dark red.
            Color soundOn, soundOff, musicOn, musicOff, vibrateOn, vibrateOff;

            if (game.audioManager.SoundEnabled)
            {
                soundOn =	Color.Yellow;
                soundOff =	Color.DarkRed;
            }
            else
            {
                soundOn =	Color.DarkRed;
                soundOff =	Color.Yellow;
            }

            if (game.audioManager.MusicEnabled)
            {
                musicOn = Color.Yellow;
                musicOff = Color.DarkRed;
            }
            else
            {
                musicOn = Color.DarkRed;
                musicOff = Color.Yellow;
            }

            if(game.Vibrate)
            {
                vibrateOn = Color.Yellow;
                vibrateOff = Color.DarkRed;
            }
            else
            {
                vibrateOn = Color.DarkRed;
                vibrateOff = Color.Yellow;
            }

            game.textRenderer.DrawBigText(Color.Lerp(Color.GreenYellow, this.targetColor, this.percent), x, y, "SOUND", TextRenderer.Align.Left);
            // The ON and OFF columns sit at x + 144 and x + 208 on every row.
            game.textRenderer.DrawBigText(Color.Lerp(soundOn, this.targetColor, this.percent), x+216-72, y, "ON", TextRenderer.Align.Left);
            game.textRenderer.DrawBigText(Color.Lerp(soundOff, this.targetColor, this.percent), x+280-72, y, "OFF", TextRenderer.Align.Left);
            y += 24;
            game.textRenderer.DrawBigText(Color.Lerp(Color.GreenYellow, this.targetColor, this.percent), x, y, "MUSIC", TextRenderer.Align.Left);
            game.textRenderer.DrawBigText(Color.Lerp(musicOn, this.targetColor, this.percent), x + 216-72, y, "ON", TextRenderer.Align.Left);
            game.textRenderer.DrawBigText(Color.Lerp(musicOff, this.targetColor, this.percent), x + 280-72, y, "OFF", TextRenderer.Align.Left);
            y += 24;
            game.textRenderer.DrawBigText(Color.Lerp(Color.GreenYellow, this.targetColor, this.percent), x, y, "VIBRATE", TextRenderer.Align.Left);
            game.textRenderer.DrawBigText(Color.Lerp(vibrateOn, this.targetColor, this.percent), x + 216-72, y, "ON", TextRenderer.Align.Left); 
            game.textRenderer.DrawBigText(Color.Lerp(vibrateOff, this.targetColor, this.percent), x + 280-72, y, "OFF", TextRenderer.Align.Left);

			// Action buttons
			y = this.titleOffsets[2] - 48 - 16;
			// The button image sits 48 px left of centre, inside the run of spaces in the centred
			// text.
			spriteBatch.Draw(this.buttonA, new Vector2(centreX - 48, y + 8 - 14), Color.Lerp(Color.White, this.targetColor, this.percent));
            game.textRenderer.DrawBigText(Color.Lerp(Color.Aquamarine, this.targetColor, this.percent), centreX, y, "PRESS    TO TOGGLE", TextRenderer.Align.Centre);

			y = this.titleOffsets[2] - 16 - 16;
			spriteBatch.Draw(this.buttonB, new Vector2(centreX - 48, y + 8 - 14), Color.Lerp(Color.White, this.targetColor, this.percent));
            game.textRenderer.DrawBigText(Color.Lerp(Color.Aquamarine, this.targetColor, this.percent), centreX, y, "PRESS    TO RETURN", TextRenderer.Align.Centre);
        }


        /// <summary>
        /// Draws the credits menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        /// <param name="spriteBatch">The graphics renderer that writes the information
        /// to the screen</param>
        private void DrawCredits(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Middle of the screen
			int x = game.graphics.GraphicsDevice.Viewport.Width / 2;
            // This starts 22 px closer to the logo than the other screens, so all the credit lines
            // fit above the advert.
            int y = titleOffsets[1] + infernoLogo.Height + 22;

            // Copyright info
            game.textRenderer.DrawBigText(Color.Lerp(Color.White, this.targetColor, this.percent), x, y, "INFERNO. © HALCYON 1996", TextRenderer.Align.Centre);
            y += 20;
            game.textRenderer.DrawBigText(Color.Lerp(Color.Aquamarine, this.targetColor, this.percent), x, y, "© VELNOLIO SOFTWARE 2010-2011", TextRenderer.Align.Centre);
            y += 32;

            // Names of production staff
            game.textRenderer.DrawBigText(Color.Lerp(Color.Magenta, this.targetColor, this.percent), x, y, "360 PROGRAMMING...PETER HALLWOOD BROWN", TextRenderer.Align.Centre);
        	y += 32;
            game.textRenderer.DrawBigText(Color.Lerp(Color.Red, this.targetColor, this.percent), x, y, "  RISC OS PROGRAMMING...TOM HARLOWE     ", TextRenderer.Align.Centre);
			y += 20;
            game.textRenderer.DrawBigText(Color.Lerp(Color.OrangeRed, this.targetColor, this.percent), x, y, "  GRAPHICS..............MARK BENTON     ", TextRenderer.Align.Centre);
			y += 20;
            game.textRenderer.DrawBigText(Color.Lerp(Color.Orange, this.targetColor, this.percent), x, y, "  MUSIC / SOUND.........ANN REID        ", TextRenderer.Align.Centre);
			y += 32;
            game.textRenderer.DrawBigText(Color.Lerp(Color.Yellow, this.targetColor, this.percent), x, y, "STORY.................THE IDEA GROUP", TextRenderer.Align.Centre);
			y += 20;
            game.textRenderer.DrawBigText(Color.Lerp(Color.GreenYellow, this.targetColor, this.percent), x, y, "PRODUCTION............HALCYON       ", TextRenderer.Align.Centre);
			y += 32;
            game.textRenderer.DrawBigText(Color.Lerp(Color.LawnGreen, this.targetColor, this.percent), x, y, "ORIGINAL CONCEPT BY THE IDEA GROUP", TextRenderer.Align.Centre);
			y += 32;
            game.textRenderer.DrawBigText(Color.Lerp(Color.Aquamarine, this.targetColor, this.percent), x, y, "WWW.FACEBOOK.COM/HALCYONGAMES", TextRenderer.Align.Centre);
			y += 20;
            game.textRenderer.DrawBigText(Color.Lerp(Color.Aquamarine, this.targetColor, this.percent), x, y, "WWW.FACEBOOK.COM/VELNOLIOSOFTWARE", TextRenderer.Align.Centre);
        }


		/// <summary>
        /// Draws the zone selection menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        /// <param name="spriteBatch">The graphics renderer that writes the information
        /// to the screen</param>
		private void DrawSelectZone(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// Middle of the screen
			int x = game.graphics.GraphicsDevice.Viewport.Width / 4;
			int y = titleOffsets[1] + infernoLogo.Height + 44;

			// Position the menu indicator next to the text
			int indicatorX = x - this.menuIndicator.Width * 3 / 2;
			// Zone rows are 32 px apart, matching y += 32 in the loop below.
			int indicatorY = y - this.menuIndicator.Height / 2 + 8 + this.zoneMenuPosition * 32 - 2;
			spriteBatch.Draw(this.menuIndicator, new Vector2(indicatorX, indicatorY), Color.Lerp(Color.White, this.targetColor, this.percent));

			// List the zones and their unlock status
			for (int zone=0; zone < this.game.passwords.Length; zone++)
            {
				// Don't allow access to the 24 hour version unless bought
				if (zone == 5 && !game.storageManager.PlayerData.zonesAvailable[5])
					continue;

				// Names of zones
				game.textRenderer.DrawBigText(Color.Lerp(Color.Yellow, this.targetColor, this.percent), x, y, "ZONE " + (zone+1), TextRenderer.Align.Left);

				// Passwords
				int xpassword = x + 128;
				// The passcode is shown only for unlocked zones. Locked ones show LOCKED in its
				// place.
				if (game.storageManager.PlayerData.zonesAvailable[zone])
				{
					Texture2D texture;
					for (int letter = 0; letter < game.passwords[zone].Length; letter++)
					{
						// Only A, X and Y have button images. Any other character in
						// game.passwords throws.
						switch (game.passwords[zone][letter])
						{
						case 'A':
							texture = this.buttonA;
							break;

						case 'X':
							texture = this.buttonX;
							break;

						case 'Y':
							texture = this.buttonY;
							break;

						default:
							throw new Exception("Should never happen");
						}

						// Glyphs are 32 px apart and raised 8 px to line up with the zone name.
						spriteBatch.Draw(texture, new Vector2(xpassword+letter*16*2, y-8), Color.Lerp(Color.White, this.targetColor, this.percent));
					}
				}
				else
				{
					game.textRenderer.DrawBigText(Color.Lerp(Color.Red, this.targetColor, this.percent), xpassword, y, "LOCKED", TextRenderer.Align.Left);
				}
				y += 32;
			} 
			
			// The button prompts are placed from the bottom up, each 32 px above the last.
			x = game.graphics.GraphicsDevice.Viewport.Width / 2;
			y = this.titleOffsets[2] - 16 - 16;

			// Back button at the bottom of the screen
			spriteBatch.Draw(this.buttonB, new Vector2(x - 48, y + 8 - 14), Color.Lerp(Color.White, this.targetColor, this.percent));
            game.textRenderer.DrawBigText(Color.Lerp(Color.Aquamarine, this.targetColor, this.percent), x, y, "PRESS    TO RETURN", TextRenderer.Align.Centre);
			y -= 32;

			// Action buttons
			spriteBatch.Draw(this.buttonX, new Vector2(x - 112, y + 8 - 14), Color.Lerp(Color.White, this.targetColor, this.percent));
			game.textRenderer.DrawBigText(Color.Lerp(Color.Aquamarine, this.targetColor, this.percent), x, y, "PRESS    TO ENTER PASSCODE", TextRenderer.Align.Centre);
			y -= 32;

			spriteBatch.Draw(this.buttonA, new Vector2(x - 80 - 8, y + 8 - 14), Color.Lerp(Color.White, this.targetColor, this.percent));
			game.textRenderer.DrawBigText(Color.Lerp(Color.Aquamarine, this.targetColor, this.percent), x, y, "PRESS    TO SELECT ZONE", TextRenderer.Align.Centre);
		}


		/// <summary>
        /// Draws the enter passwordmenu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        /// <param name="spriteBatch">The graphics renderer that writes the information
        /// to the screen</param>
		private void DrawEnterPassword(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// Middle of the screen
			int x = game.graphics.GraphicsDevice.Viewport.Width / 2;
			int y = titleOffsets[1] + infernoLogo.Height + 44;

			// Enter a password
            game.textRenderer.DrawBigText(Color.Lerp(Color.Yellow, this.targetColor, this.percent), x, y, "ENTER PASSCODE", TextRenderer.Align.Centre);
			y += 32;

			// Password letters
			int xpassword = x - 16 * 2 * 4;
			// Slots start at x - 128, so eight 32 px slots (256 px) are centred on x.
			Texture2D texture;
			for (int letter = 0; letter < this.password.Length; letter++)
			{
				switch (this.password[letter])
				{
				case 'A':
					texture = this.buttonA;
					break;

				case 'X':
					texture = this.buttonX;
					break;

				case 'Y':
					texture = this.buttonY;
					break;

				default:
					throw new Exception("Should never happen");
				}

				spriteBatch.Draw(texture, new Vector2(xpassword+letter*16*2, y), Color.Lerp(Color.White, this.targetColor, this.percent));
			}

			// Show blank letters after
			for (int letter = this.password.Length; letter < 8; letter++)
			{
				// Unfilled slots up to eight show the blank button, so the entry length is always
				// visible.
				texture = this.buttonNone;
				spriteBatch.Draw(texture, new Vector2(xpassword+letter*16*2, y), Color.Lerp(Color.White, this.targetColor, this.percent));
			}
			y += 64;

			// Password success
			switch (this.passwordAccess)
			{
			case PasswordAccess.Allowed:
				game.textRenderer.DrawBigText(Color.Lerp(Color.OrangeRed, this.targetColor, this.percent), x, y, "ACCESS ALLOWED", TextRenderer.Align.Centre);
				break;

			case PasswordAccess.Denied:
				game.textRenderer.DrawBigText(Color.Lerp(Color.OrangeRed, this.targetColor, this.percent), x, y, "ACCESS DENIED", TextRenderer.Align.Centre);
				break;

			case PasswordAccess.None:
				break;
			}

			// Back button at the bottom of the screen
			y = this.titleOffsets[2] - 16 - 16;
			spriteBatch.Draw(this.buttonB, new Vector2(x - 48, y + 8 - 14), Color.Lerp(Color.White, this.targetColor, this.percent));

			// Depending on whether to allow deletion of the letter or return
			// to the menu screen
			if (this.password.Length > 0)
				game.textRenderer.DrawBigText(Color.Lerp(Color.Aquamarine, this.targetColor, this.percent), x, y, "PRESS    TO DELETE", TextRenderer.Align.Centre);
			else
				game.textRenderer.DrawBigText(Color.Lerp(Color.Aquamarine, this.targetColor, this.percent), x, y, "PRESS    TO RETURN", TextRenderer.Align.Centre);
		}


		/// <summary>
        /// Draws the highscores menu screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        /// <param name="spriteBatch">The graphics renderer that writes the information
        /// to the screen</param>
		private void DrawHighscores(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// If the highscores have loaded
			if (this.game.storageManager.LoadedHighscores)
			{

				// Middle of the screen
				int x = game.graphics.GraphicsDevice.Viewport.Width / 2;
				int y = titleOffsets[1] + infernoLogo.Height + 44;

				// High scores
				Color[] colors = new Color[8];
				// There is one colour per row, so the table must have no more than eight entries.
				colors[0] = Color.White;
				colors[1] = Color.LightCyan;
				colors[2] = Color.Yellow;
				colors[3] = Color.GreenYellow;
				colors[4] = Color.LawnGreen;
				colors[5] = Color.Pink;
				colors[6] = Color.LightPink;
				colors[7] = Color.DarkSalmon;

				Highscores highscoreTable = this.game.storageManager.Highscores;
				for (int table = 0; table < highscoreTable.names.Length; table++)
				{
					// The score is zero-padded to 8 digits. For example, 1234 is shown as
					// "00001234" followed by the name.
					string score = highscoreTable.scores[table].ToString().PadLeft(8, '0') + " " + highscoreTable.names[table];
					game.textRenderer.DrawBigText(Color.Lerp(colors[table], this.targetColor, this.percent), x, y, score, TextRenderer.Align.Centre);
					y += 16;
				}
			}
			else
			{
				// Display some text
				if (game.storageManager.StorageEnabled)
				{
					int x = game.graphics.GraphicsDevice.Viewport.Width / 2;
					int y = (game.graphics.GraphicsDevice.Viewport.Height - this.infernoLogo.Height) / 2;

					game.textRenderer.DrawBigText(Color.Lerp(Color.Yellow, this.targetColor, this.percent), x, y, "LOADING HIGHSCORES... PLEASE WAIT", TextRenderer.Align.Centre);
				}
			}
		}


		/// <summary>
        /// Draws the enter highscore screen that can show a new highscore being entered
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        /// <param name="spriteBatch">The graphics renderer that writes the information
        /// to the screen</param>
		private void DrawEnterHighscore(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// If we have an actual highscore
			if (this.highscorePos != -1)
			{
				// If the highscores have loaded
				if (this.game.storageManager.LoadedHighscores)
				{

					// Middle of the screen
					int x = game.graphics.GraphicsDevice.Viewport.Width / 2;
					int y = titleOffsets[1] + infernoLogo.Height + 44;

					// High scores
					Color highColor = Color.Red;
					Color flashColor = Color.Yellow;
					Color finalColor = Color.White;

					Highscores highscoreTable = this.game.storageManager.Highscores;
					for (int table = 0; table < highscoreTable.names.Length; table++)
					{
						// Work out what color to draw the text in to flash the new highscore
						Color color;
						// Only the new entry changes colour. It is yellow while the name is
						// entered and saved, and white during the final 3 s display. All other
						// rows are red.
						if (table == this.highscorePos)
						{
							if (this.waitDisplayHighscore)
								color = finalColor;
							else
								color = flashColor;
						}
						else
							color = highColor;

						string score = highscoreTable.scores[table].ToString().PadLeft(8, '0') + " " + highscoreTable.names[table];
						game.textRenderer.DrawBigText(Color.Lerp(color, this.targetColor, this.percent), x, y, score, TextRenderer.Align.Centre);
						y += 16;
					}
				}
				else
				{
					// Display some text
					if (game.storageManager.StorageEnabled)
					{
						int x = game.graphics.GraphicsDevice.Viewport.Width / 2;
						int y = (game.graphics.GraphicsDevice.Viewport.Height - this.infernoLogo.Height) / 2;

						game.textRenderer.DrawBigText(Color.Lerp(Color.Yellow, this.targetColor, this.percent), x, y, "LOADING HIGHSCORES... PLEASE WAIT", TextRenderer.Align.Centre);
					}
				}
			}
		}

		/// <summary>
        /// Draws the buy full game screen
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        /// <param name="spriteBatch">The graphics renderer that writes the information
        /// to the screen</param>
		private void DrawBuyFullGame(GameTime gameTime, SpriteBatch spriteBatch)
		{
			// NO OP
			// The Guide intercepts all logic and display
		}


        /// <summary>
        /// Draws the pre-load screen alerting the player to press START if their
        /// controller is the one with the signed in profile
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        /// <param name="spriteBatch">The graphics renderer that writes the information
        /// to the screen</param>
        private void DrawPreLoad(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Middle of the screen
            int x = game.graphics.GraphicsDevice.Viewport.Width / 2;
            int y = (game.graphics.GraphicsDevice.Viewport.Height - this.infernoLogo.Height) / 2;

            switch (this.preloadState)
            {
                default:
                    break;

                case PreLoadState.None:
                    game.textRenderer.DrawBigText(Color.Lerp(Color.Yellow, this.targetColor, this.percent), x, y, "PRESS START", TextRenderer.Align.Centre);
                    break;

                case PreLoadState.WaitForStorage:
                case PreLoadState.WaitForStorageDialog:
                case PreLoadState.Complete:
                    // This shows only when no sign-in or storage dialog is pending, i.e. storage
                    // is enabled and the controller is signed in.
                    if (!game.storageManager.LoadedPlayer)
                    {
                        // Display some text
                        if (game.storageManager.StorageEnabled && IsCurrentPlayerSignedIn())
                        {
                            // We are not otherwise asked to sign in or continue without storage
                            game.textRenderer.DrawBigText(Color.Lerp(Color.Yellow, this.targetColor, this.percent), x, y, "LOADING PLAYER DATA... PLEASE WAIT", TextRenderer.Align.Centre);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Draws the sign in screen alerting the player that they have been signed out
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
        /// <param name="spriteBatch">The graphics renderer that writes the information
        /// to the screen</param>
        private void DrawSignedOut(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Display nothing
        }


		/// <summary>
        /// Called to draw the menu screen and all of the objects therein
        /// </summary>
        /// <param name="gameTime">Provides access to timing information of the main game
        /// over time. This is important so the scroller is moving independent of the
        /// game frame-rate</param>
		public void Draw(GameTime gameTime)
		{
			// Enable access to the graphics renderer and spritedevice
			GraphicsDeviceManager graphics = game.graphics;
			SpriteBatch spriteBatch = game.spriteBatch;

			// Clear the screen
			graphics.GraphicsDevice.Clear(Color.Black);

			// Work out where the title screen goes
			this.titleOffsets[0] = 0;
			this.titleOffsets[1] = 22;
			// Offsets are recomputed every frame from the viewport. [2] sits above the advert and
			// the lower ticker pair, and [3] is the bottom ticker pair. For example, with a 720 px
			// viewport, a 10 px scroller and a 60 px advert, [2] = 720 - 40 - 60 = 620 and [3] =
			// 700.
			this.titleOffsets[2] = graphics.GraphicsDevice.Viewport.Height - titleScroller.Height * 2 * 2 - advert.Height;
			this.titleOffsets[3] = graphics.GraphicsDevice.Viewport.Height - titleScroller.Height * 2;

			// Draw all of the menu screens
			spriteBatch.Begin();

			Vector2 pos = new Vector2();

			// Bottom advert
			pos.X = (graphics.GraphicsDevice.Viewport.Width - this.advert.Width) / 2;
			// The advert sits directly above the bottom ticker pair, filling the gap between
			// titleOffsets[2] and titleOffsets[3].
			pos.Y = graphics.GraphicsDevice.Viewport.Height - titleScroller.Height * 2 - advert.Height;
			spriteBatch.Draw(advert, pos, Color.Lerp(Color.White, this.targetColor, this.percent));

			// Draw the title screen
			Rectangle destRect = new Rectangle();
			Rectangle sourceRect = new Rectangle();
			if (this.titleScreen.Width > graphics.GraphicsDevice.Viewport.Width)
			{
				// Stretch width from middle of title to end of main font
				sourceRect.Width = this.titleScreen.Width;
				sourceRect.Height = (int)(this.titleScreen.Height * ((double)sourceRect.Width / (double)this.titleScreen.Width));
			}
			else
			{
				sourceRect.Width = this.titleScreen.Width;
				sourceRect.Height = this.titleScreen.Height;
			}
			if( sourceRect.Height > this.titleOffsets[2] - this.titleOffsets[1])
			{
				sourceRect.Height = this.titleOffsets[2] - this.titleOffsets[1];
				sourceRect.Height = (int)(sourceRect.Height * (double) this.titleScreen.Width / graphics.GraphicsDevice.Viewport.Width);
			}
			destRect.X = 0;
			destRect.Y = this.titleOffsets[1];
			destRect.Width = graphics.GraphicsDevice.Viewport.Width;
            destRect.Height = this.titleOffsets[2] - this.titleOffsets[1];
			sourceRect.X = 0;
			// The source is taken from the bottom of the title image, so any rows cut off are
			// removed from the top.
			sourceRect.Y = this.titleScreen.Height - sourceRect.Height;
			spriteBatch.Draw(this.titleScreen, destRect, sourceRect, Color.Lerp(Color.White, this.targetColor, this.percent));

			// Draw the inferno logo
			pos.X = (graphics.GraphicsDevice.Viewport.Width - this.infernoLogo.Width) / 2;
			pos.Y = this.titleOffsets[1] + 8;
			spriteBatch.Draw(this.infernoLogo, pos, Color.Lerp(Color.White, this.targetColor, this.percent));

			// Draw the upper row of each ticker, scrolling left
			pos.X = this.titleScrollerTop;
			// The ticker is tiled from its scrolled start until it passes the right edge, once per
			// offset in titleOffsets.
			while (pos.X < graphics.GraphicsDevice.Viewport.Width)
			{
				for (int i = 0; i < this.titleOffsets.Length; i++)
				{
					pos.Y = this.titleOffsets[i];
					spriteBatch.Draw(this.titleScroller, pos, Color.Lerp(Color.White, this.targetColor, this.percent));
				}
				pos.X += this.titleScroller.Width;
			}

			// Draw the lower row of each ticker, scrolling right
			pos.X = this.titleScrollerBottom;
			while (pos.X < graphics.GraphicsDevice.Viewport.Width)
			{
				for (int i = 0; i < this.titleOffsets.Length; i++)
				{
					// The second row of each pair is drawn one scroller height lower and scrolls
					// the opposite way.
					pos.Y = this.titleOffsets[i] + titleScroller.Height;
					spriteBatch.Draw(this.titleScroller, pos, Color.Lerp(Color.White, this.targetColor, this.percent));
				}
				pos.X += this.titleScroller.Width;
			}

			// Draw the rest of the title screen and menu text
			game.textRenderer.DrawBigText(Color.Lerp(Color.LightSeaGreen, this.targetColor, this.percent), graphics.GraphicsDevice.Viewport.Width/2,this.titleOffsets[0]+6, "HALCYON + VELNOLIO SOFTWARE PRESENT", TextRenderer.Align.Centre);

			// Select the appropriate menu screen to display
			switch (this.menuState)
			{
			case MenuState.MenuScreen:
				this.DrawMenuScreen(gameTime, spriteBatch);
				break;

			case MenuState.Credits:
				this.DrawCredits(gameTime, spriteBatch);
				break;

			case MenuState.SelectZone:
				this.DrawSelectZone(gameTime, spriteBatch);
				break;

			case MenuState.EnterPassword:
				this.DrawEnterPassword(gameTime, spriteBatch);
				break;

			case MenuState.Settings:
				this.DrawSettings(gameTime, spriteBatch);
				break;

			case MenuState.Highscores:
				this.DrawHighscores(gameTime, spriteBatch);
				break;

			case MenuState.EnterHighscore:
				this.DrawEnterHighscore(gameTime, spriteBatch);
				break;

            case MenuState.BuyFullGame:
                this.DrawBuyFullGame(gameTime, spriteBatch);
				break;

            case MenuState.PreLoad:
                this.DrawPreLoad(gameTime, spriteBatch);
				break;

            case MenuState.SignedOut:
                this.DrawSignedOut(gameTime, spriteBatch);
				break;
			}

			// Finish drawing sprites
			spriteBatch.End();
		}
	}
}
