/*
 * Drives the game through its menus with simulated keys, then checks the menu state, cursor
 * position and game data after each step. Each test opens a GameRunner in a using block and
 * reaches the main menu or zone list through ToMenu and ToSelectZone. It then presses, holds or
 * types keys and reads private fields by name through GameRunner.Get. Guide.IsTrialMode, the
 * signed-in profile and GameRunner.HeldKeys are static, so tests that change them put them back in
 * a finally block and the next test starts in trial mode with a signed-in profile. The persistence
 * test hands one storage folder to three runners in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Inferno.Tests
{
    /// <summary>
    /// The menus: main menu, select zone, passcodes, settings, highscores, how to play,
    /// credits, buying, trial, quitting, storage and signing out
    /// </summary>
    public class MenuTests
    {
        /// <summary>
        /// Runs an action on every update of the game (a frame may hold several
        /// updates when the game catches up), to see states that last one update
        /// </summary>
        private class Watch : GameComponent
        {
            /// <summary>
            /// Runs once per update; the closures passed here OR into a captured flag, so a state
            /// seen on any single update stays recorded after it ends.
            /// </summary>
            private readonly Action check;

            public Watch(Game game, Action check)
                : base(game)
            {
                this.check = check;
                // Adding itself to the game's components is what gets Update called, so callers
                // can create a Watch with new and discard the reference.
                game.Components.Add(this);
            }

            public override void Update(GameTime gameTime)
            {
                check();
            }
        }

        /// <summary>Types a passcode, letter by letter, keeping any held keys down</summary>
        private static void Type(GameRunner run, string code)
        {
            foreach (char letter in code)
            {
                // Enum.Parse maps each character to the Keys member of the same name, so codes
                // must use capital letters; a lowercase letter matches no member and throws.
                Keys key = (Keys)Enum.Parse(typeof(Keys), letter.ToString());
                GameRunner.HeldKeys.Add(key);
                // The key is held for one frame and released for the next, so each letter is a
                // fresh press even when the same letter repeats.
                run.Frames(1);
                GameRunner.HeldKeys.Remove(key);
                run.Frames(1);
            }
        }

        private static string Access(GameRunner run)
        {
            // The field is read as an object and turned to text, so tests compare enum member
            // names such as Allowed or Denied.
            return GameRunner.Get<object>(run.Game.menuScreen, "passwordAccess").ToString();
        }

        private static int Position(GameRunner run)
        {
            // Convert.ToInt32 accepts the boxed field whether it holds an int or an enum value.
            return Convert.ToInt32(GameRunner.Get<object>(run.Game.menuScreen, "menuPosition"));
        }

        private static void PressDown(GameRunner run, int times)
        {
            for (int i = 0; i < times; i++)
                run.Press(Keys.Down);
        }

        /// <summary>
        /// From PRESS START to the main menu, and one update on it (the cursor's
        /// held direction starts as Down, its default, until the menu has seen no key)
        /// </summary>
        private static void ToMenu(GameRunner run)
        {
            run.StartToMenu();
            run.Frames(1);
        }

        /// <summary>From PRESS START to the zone list</summary>
        private static void ToSelectZone(GameRunner run)
        {
            ToMenu(run);
            // Down then Enter picks the second main-menu entry, position 1, which opens the zone
            // list.
            run.Press(Keys.Down);
            run.Press(Keys.Enter);
            Assert.Equal(MenuScreen.MenuState.SelectZone, run.MenuState());
        }

        private static void UntilLevelStartFadedIn(GameRunner run)
        {
            // Waits until the level-start screen shows and its counter t has dropped to 3 or
            // below, the point these tests treat as faded in and ready for keys.
            run.Until(() => run.Screen() == "LevelStart" && GameRunner.Get<int>(run.Game.levelStart, "t") <= 3);
        }

        [Fact]
        public void MenuCursorMovesOnAPressRepeatsAfterHalfASecondHeldAndEnterPicks()
        {
            using (GameRunner run = new GameRunner())
            {
                ToMenu(run);
                run.Press(Keys.Down);
                // The cursor starts on the top entry, so one press moves it from 0 to 1.
                Assert.Equal(1, Position(run));
                run.Press(Keys.Enter);
                Assert.Equal(MenuScreen.MenuState.SelectZone, run.MenuState());
                // Back leaves the zone list for the main menu.
                run.Press(Keys.Back);
                Assert.Equal(MenuScreen.MenuState.MenuScreen, run.MenuState());

                // Held down: one step at once, none more before half a second
                run.Hold(Keys.Down, 18);
                // A fresh hold steps once, from 1 to 2, and the 18 frames stay within the repeat
                // delay.
                Assert.Equal(2, Position(run));
                // then one every eighth of a second (at 0.5, 0.625, 0.75 s)
                run.Hold(Keys.Down, 30);
                // The range of 4 to 7 allows two to five more steps from 2, so the check does not
                // depend on the exact frame a repeat falls on.
                Assert.InRange(Position(run), 4, 7);
            }
        }

        [Fact]
        public void WhenPaidTheCursorSkipsBuyFullGame()
        {
            using (GameRunner run = new GameRunner())
            {
                ToMenu(run);
                // Set after reaching the menu, so only the cursor's skip is under test; the
                // finally turns trial mode back on for later tests.
                Guide.IsTrialMode = false;
                try
                {
                    run.Press(Keys.Up);
                    // Up from the top entry wraps round to the last one.
                    Assert.Equal(7, Position(run)); // QUIT
                    run.Press(Keys.Up);
                    // Up from 7 passes over 6, the buy entry, when the game is paid.
                    Assert.Equal(5, Position(run)); // CREDITS
                    run.Press(Keys.Down);
                    // Down from 5 skips 6 the same way, back to 7.
                    Assert.Equal(7, Position(run));
                }
                finally
                {
                    Guide.IsTrialMode = true;
                }
            }
        }

        [Fact]
        public void SelectZoneStartsAnUnlockedZoneNotALockedOneAndGoesToPasscodeOrBack()
        {
            using (GameRunner run = new GameRunner())
            {
                ToSelectZone(run);
                // X opens passcode entry from the zone list, and each B backs out one level.
                run.Press(Keys.X);
                Assert.Equal(MenuScreen.MenuState.EnterPassword, run.MenuState());
                run.Press(Keys.B);
                Assert.Equal(MenuScreen.MenuState.SelectZone, run.MenuState());
                run.Press(Keys.B);
                Assert.Equal(MenuScreen.MenuState.MenuScreen, run.MenuState());

                run.Press(Keys.Enter);
                run.Press(Keys.Down);
                // Down moves the zone cursor from the first zone to the second.
                run.Press(Keys.Enter); // zone 2 is locked
                Assert.Equal(MenuScreen.MenuState.SelectZone, run.MenuState());
                // Still on the menu screen: Enter on a locked zone starts nothing.
                Assert.Equal("Menu", run.Screen());

                run.Press(Keys.Up);
                run.Press(Keys.Enter);
                run.Until(() => run.Screen() == "LevelStart");
                // Zones and levels count from 0, so the first zone's first level is zone 0, level
                // 0.
                Assert.Equal(0, GameRunner.Get<int>(run.Game.levelStart, "zone"));
                Assert.Equal(0, GameRunner.Get<int>(run.Game.levelStart, "level"));
            }
        }

        [Fact]
        public void RightPasscodeSaysAccessAllowedAndStartsItsZone()
        {
            using (GameRunner run = new GameRunner())
            {
                ToSelectZone(run);
                run.Press(Keys.X);
                Type(run, "AY");
                // With letters typed, B deletes the last one instead of leaving: AY becomes A.
                run.Press(Keys.B);
                Assert.Equal("A", GameRunner.Get<string>(run.Game.menuScreen, "password"));
                // This B removes the remaining A, so the passcode below is typed into an empty
                // entry.
                run.Press(Keys.B);

                // passwords is indexed by zone, so passwords[1] should open zone 1.
                Type(run, run.Game.passwords[1]);
                Assert.Equal("Allowed", Access(run));
                // A right passcode also marks its zone available in the player data, not only
                // starting it.
                Assert.True(run.Game.storageManager.PlayerData.zonesAvailable[1]);
                run.Until(() => run.Screen() == "LevelStart");
                Assert.Equal(1, GameRunner.Get<int>(run.Game.levelStart, "zone"));
            }
        }

        [Fact]
        public void EachPasscodeStartsItsZoneAndTheSixthTheFinalBonusLevel()
        {
            using (GameRunner run = new GameRunner())
            {
                ToSelectZone(run);
                for (int code = 0; code < 6; code++)
                {
                    run.Press(Keys.X);
                    Type(run, run.Game.passwords[code]);
                    Assert.Equal("Allowed", Access(run));
                    // Codes 0 to 4 start zones 0 to 4 at level 0; code 5 starts zone 4 at level
                    // 99.
                    Assert.Equal(code < 5 ? code : 4, GameRunner.Get<int>(run.Game.levelStart, "zone"));
                    Assert.Equal(code < 5 ? 0 : 99, GameRunner.Get<int>(run.Game.levelStart, "level"));
                    // Putting the menu back on the zone list through reflection lets the next X
                    // open passcode entry without playing or leaving the level.
                    GameRunner.Set(run.Game.menuScreen, "menuState", MenuScreen.MenuState.SelectZone);
                }
            }
        }

        [Fact]
        public void CheatCodeWithoutLeftShiftIsDeniedButWithLeftShiftTurnsCheatModeOn()
        {
            using (GameRunner run = new GameRunner())
            {
                ToSelectZone(run);
                run.Press(Keys.X);
                // Typed with no shift key held, the cheat passcode is refused like any wrong code.
                Type(run, run.Game.cheatPassword);
                Assert.Equal("Denied", Access(run));
                Assert.False(run.Game.CheatMode);
                // After a denial the menu goes back by itself to the main menu, not the zone list.
                run.Until(() => run.MenuState() == MenuScreen.MenuState.MenuScreen);
                Assert.Equal("Menu", run.Screen());

                run.Press(Keys.Enter);
                run.Press(Keys.X);
                // LeftShift stays held under every letter, because Type adds and removes only each
                // letter's own key. The finally releases it even if typing throws, since HeldKeys
                // is shared by later tests.
                GameRunner.HeldKeys.Add(Keys.LeftShift);
                try
                {
                    Type(run, run.Game.cheatPassword);
                }
                finally
                {
                    GameRunner.HeldKeys.Remove(Keys.LeftShift);
                }
                Assert.True(run.Game.CheatMode);
            }
        }

        [Fact]
        public void SettingsToggleSoundMusicAndVibrate()
        {
            using (GameRunner run = new GameRunner())
            {
                ToMenu(run);
                // Two steps down reach position 2, the settings entry.
                PressDown(run, 2);
                run.Press(Keys.Enter);
                Assert.Equal(MenuScreen.MenuState.Settings, run.MenuState());

                // Sound, music and vibrate all start on, since each first Enter turns one off. The
                // second Enter on vibrate turns it back on, showing that Enter toggles.
                run.Press(Keys.Enter);
                Assert.False(run.Game.audioManager.SoundEnabled);
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                Assert.False(run.Game.audioManager.MusicEnabled);
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                Assert.False(run.Game.Vibrate);
                run.Press(Keys.Enter);
                Assert.True(run.Game.Vibrate);

                // Back leaves settings for the main menu.
                run.Press(Keys.Back);
                Assert.Equal(MenuScreen.MenuState.MenuScreen, run.MenuState());
            }
        }

        [Fact]
        public void HighscoresShowTheDefaultTableTheFirstTime()
        {
            using (GameRunner run = new GameRunner())
            {
                ToMenu(run);
                // Position 3 is the highscores entry.
                PressDown(run, 3);
                run.Press(Keys.Enter);
                Assert.Equal(MenuScreen.MenuState.Highscores, run.MenuState());
                // The table is compared only after the storage manager reports it loaded.
                run.Until(() => run.Game.storageManager.LoadedHighscores);
                // A new Highscores holds the default table, and with no saved table the loaded one
                // must match it name for name and score for score.
                Highscores defaults = new Highscores();
                Assert.Equal(defaults.names, run.Game.storageManager.Highscores.names);
                Assert.Equal(defaults.scores, run.Game.storageManager.Highscores.scores);

                // Enter alone closes the table.
                run.Press(Keys.Enter);
                Assert.Equal(MenuScreen.MenuState.MenuScreen, run.MenuState());
            }
        }

        [Fact]
        public void HowToPlayPagesThroughGameInfoAndReturnsToTheMenu()
        {
            using (GameRunner run = new GameRunner())
            {
                ToMenu(run);
                // Position 4 opens how to play on its own screen, Information.
                PressDown(run, 4);
                run.Press(Keys.Enter);
                // Waits until the information screen is up with its counter t at 1 before paging.
                run.Until(() => run.Screen() == "Information" && GameRunner.Get<int>(run.Game.gameInfo, "t") == 1);

                // Pages are numbered 1 to 13 in the state field, one Enter each; the Enter on page
                // 13 returns to the menu.
                for (int page = 1; page <= 13; page++)
                {
                    Assert.Equal(page, Convert.ToInt32(GameRunner.Get<object>(run.Game.gameInfo, "state")));
                    run.Press(Keys.Enter);
                }
                run.Until(() => run.Screen() == "Menu");
                Assert.Equal(MenuScreen.MenuState.MenuScreen, run.MenuState());
            }
        }

        [Fact]
        public void CreditsShowUntilEnter()
        {
            using (GameRunner run = new GameRunner())
            {
                ToMenu(run);
                // Position 5 is credits.
                PressDown(run, 5);
                run.Press(Keys.Enter);
                Assert.Equal(MenuScreen.MenuState.Credits, run.MenuState());
                // Ten idle frames show that credits stay up until a key, with no timeout.
                run.Frames(10);
                Assert.Equal(MenuScreen.MenuState.Credits, run.MenuState());
                run.Press(Keys.Enter);
                Assert.Equal(MenuScreen.MenuState.MenuScreen, run.MenuState());
            }
        }

        [Fact]
        public void BuyFullGameShowsTheMarketplaceAndComesBackStillInTrial()
        {
            using (GameRunner run = new GameRunner())
            {
                ToMenu(run);
                bool marketplace = false;
                // The marketplace guide may be up only briefly, so the watch records whether it
                // was ever visible while the menu was in BuyFullGame.
                new Watch(run.Game, () => marketplace |= Guide.IsVisible && run.MenuState() == MenuScreen.MenuState.BuyFullGame);
                // Position 6 is the buy entry, reachable only in trial mode.
                PressDown(run, 6);
                run.Press(Keys.Enter);
                // The menu returns to its main state once the guide has closed.
                run.Until(() => run.MenuState() == MenuScreen.MenuState.MenuScreen);

                Assert.True(marketplace);
                // Coming back leaves no purchase in progress, and since nothing was bought the
                // game is still in trial.
                Assert.False(run.Game.purchaseManager.InProgress);
                Assert.True(Guide.IsTrialMode);
            }
        }

        [Fact]
        public void TrialZonesShowTheTrialTextEnterBuysAndBGoesBackToTheMenu()
        {
            using (GameRunner run = new GameRunner())
            {
                ToSelectZone(run);
                // Zone 1 is unlocked straight in the player data, so it can be picked without a
                // passcode.
                run.Game.storageManager.PlayerData.zonesAvailable[1] = true;
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                UntilLevelStartFadedIn(run);
                Assert.Equal(1, GameRunner.Get<int>(run.Game.levelStart, "zone"));
                // In trial mode, starting zone 1 shows the trial text.
                Assert.True(GameRunner.Get<bool>(run.Game.levelStart, "trialMode"));

                bool purchase = false, highscoreEntry = false;
                // Both states can last a single update, so the watch ORs them into flags.
                new Watch(run.Game, () =>
                {
                    purchase |= run.Game.purchaseManager.InProgress;
                    highscoreEntry |= run.MenuState() == MenuScreen.MenuState.EnterHighscore;
                });
                // Enter on the trial text starts a purchase; once it ends the game is still in
                // trial and still on the level-start screen.
                run.Press(Keys.Enter);
                run.Until(() => !run.Game.purchaseManager.InProgress);
                Assert.True(purchase);
                Assert.True(Guide.IsTrialMode);
                Assert.Equal("LevelStart", run.Screen());

                // B leaves through the highscore entry, which the watch records, before the main
                // menu returns.
                run.Press(Keys.B);
                run.Until(() => run.Screen() == "Menu" && run.MenuState() == MenuScreen.MenuState.MenuScreen);
                Assert.True(highscoreEntry);
            }
        }

        [Fact]
        public void OnlyTheFirstZonePlaysInTrialButEveryZonePlaysWhenPaid()
        {
            using (GameRunner run = new GameRunner())
            {
                ToSelectZone(run);
                run.Game.storageManager.PlayerData.zonesAvailable[1] = true;
                // The zone cursor is still on the first zone, which starts without the trial text
                // even though the game is in trial.
                run.Press(Keys.Enter);
                UntilLevelStartFadedIn(run);
                Assert.False(GameRunner.Get<bool>(run.Game.levelStart, "trialMode"));

                run.Press(Keys.B);
                run.Until(() => run.MenuState() == MenuScreen.MenuState.MenuScreen);
                // Set after backing out, so zone 1 is picked from the same menu in a paid game.
                Guide.IsTrialMode = false;
                try
                {
                    // Down and Enter reopen the zone list from the top of the main menu, then Down
                    // and Enter pick zone 1.
                    run.Press(Keys.Down);
                    run.Press(Keys.Enter);
                    run.Press(Keys.Down);
                    run.Press(Keys.Enter);
                    UntilLevelStartFadedIn(run);
                    Assert.Equal(1, GameRunner.Get<int>(run.Game.levelStart, "zone"));
                    Assert.False(GameRunner.Get<bool>(run.Game.levelStart, "trialMode"));

                    // Enter goes from the zone's intro on to its first area
                    run.Press(Keys.Enter);
                    Assert.Equal(1, GameRunner.Get<int>(run.Game.levelStart, "level"));
                    // Moving on into the level starts no purchase in a paid game.
                    Assert.False(run.Game.purchaseManager.InProgress);
                }
                finally
                {
                    Guide.IsTrialMode = true;
                }
            }
        }

        [Fact]
        public void QuitFadesTheMenuAndClosesTheGame()
        {
            using (GameRunner run = new GameRunner())
            {
                ToMenu(run);
                bool faded = false, exiting = false;
                // The watch records whether the menu's percent field ever went past 0.5 during the
                // quit.
                new Watch(run.Game, () => faded |= GameRunner.Get<float>(run.Game.menuScreen, "percent") > 0.5f);
                // Exiting is raised as the game begins to close, which ends the wait below.
                run.Game.Exiting += delegate { exiting = true; };

                // Up from the top entry wraps to the last entry, the quit entry.
                run.Press(Keys.Up);
                run.Press(Keys.Enter);
                run.Until(() => exiting, 100);
                Assert.True(faded);
            }
        }

        [Fact]
        public void UnlockedZonesAndHighscoresPersistBetweenRuns()
        {
            // The first runner's storage folder is passed to the next two runners so they load
            // what it saved.
            string folder;
            using (GameRunner run = new GameRunner())
            {
                folder = run.StorageFolder;
                ToSelectZone(run);
                run.Press(Keys.X);
                // passwords[2] unlocks zone 2 only, and the second run checks that zone 1 stays
                // locked.
                Type(run, run.Game.passwords[2]);
                // A score of 2000000 is set before the trial stops the zone, so the highscore
                // entry puts it at the top.
                GameRunner.Set(run.Game.gameEngine.Player, "score", 2000000);

                // The trial stops the zone: back to the menu through the highscore entry
                UntilLevelStartFadedIn(run);
                run.Press(Keys.B);
                // Waits for both the return to the main menu and the highscore save, then checks
                // the player was saved too.
                run.Until(() => run.MenuState() == MenuScreen.MenuState.MenuScreen && run.Game.storageManager.SavedHighscores);
                Assert.True(run.Game.storageManager.SavedPlayer);
            }

            using (GameRunner run = new GameRunner(folder))
            {
                ToMenu(run);
                Assert.True(run.Game.storageManager.PlayerData.zonesAvailable[2]);
                Assert.False(run.Game.storageManager.PlayerData.zonesAvailable[1]);

                PressDown(run, 3);
                run.Press(Keys.Enter);
                run.Until(() => run.Game.storageManager.LoadedHighscores);
                Assert.Equal(2000000, run.Game.storageManager.Highscores.scores[0]);
                // The new top entry's name begins with the signed-in gamertag in capitals.
                Assert.StartsWith(Gamer.SignedInGamers[PlayerIndex.One].Gamertag.ToUpper(), run.Game.storageManager.Highscores.names[0]);
                // 1500000, the default top score, moves down to second place.
                Assert.Equal(1500000, run.Game.storageManager.Highscores.scores[1]);
            }

            // Damaged files: the game starts on the defaults
            foreach (string file in Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories))
                File.WriteAllText(file, File.ReadAllText(file).Substring(0, 60));
            // The XML files were each cut to their first 60 characters, so loading fails and the
            // defaults return: zone 2 locked and 1500000 on top again.
            using (GameRunner run = new GameRunner(folder))
            {
                ToMenu(run);
                Assert.False(run.Game.storageManager.PlayerData.zonesAvailable[2]);
                PressDown(run, 3);
                run.Press(Keys.Enter);
                run.Until(() => run.Game.storageManager.LoadedHighscores);
                Assert.Equal(1500000, run.Game.storageManager.Highscores.scores[0]);
            }
        }

        [Fact]
        public void SigningOutAtTheMenuSaysSoAndReturnsToPressStart()
        {
            using (GameRunner run = new GameRunner())
            {
                ToMenu(run);
                bool told = false;
                // The watch records whether the guide was shown while the menu was in SignedOut.
                new Watch(run.Game, () => told |= Guide.IsVisible && run.MenuState() == MenuScreen.MenuState.SignedOut);
                try
                {
                    // The menu reacts at once: its state is SignedOut right after the call, before
                    // any frame runs.
                    SignedInGamer.SignOut(PlayerIndex.One);
                    Assert.Equal(MenuScreen.MenuState.SignedOut, run.MenuState());
                    run.Until(() => run.MenuState() == MenuScreen.MenuState.PreLoad);
                    Assert.True(told);
                    // The player data is marked unloaded, so the next start loads it again.
                    Assert.False(run.Game.storageManager.LoadedPlayer);

                    // PRESS START signs the profile in again
                    ToMenu(run);
                    Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.One]);
                }
                finally
                {
                    // Signs the profile back in only if the test stopped before ToMenu did, since
                    // later tests expect a signed-in gamer.
                    if (Gamer.SignedInGamers[PlayerIndex.One] == null)
                        Guide.ShowSignIn(1, false);
                }
            }
        }
    }
}
