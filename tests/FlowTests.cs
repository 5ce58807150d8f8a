using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Inferno.Tests
{
    /// <summary>
    /// Level end, bonus level, boss level, ending, highscore entry, sound and
    /// music, the pause menu's exit, and the zone data these rest on
    /// </summary>
    public class FlowTests
    {
        static T Get<T>(object target, string field)
        {
            return GameRunner.Get<T>(target, field);
        }

        /// <summary>Pages through the level start screen with Enter until the area is played</summary>
        static void EnterArea(GameRunner run)
        {
            run.Until(() => run.Screen() == "LevelStart");
            while (!Get<bool>(run.Game.levelStart, "shuttingDown"))
                run.Press(Keys.Enter);
            run.Until(() => run.Screen() == "Game");
            run.Frames(1);
        }

        /// <summary>START GAME, then zone 1's intro pages and area 1's descriptor</summary>
        static void StartGame(GameRunner run, int area = 1)
        {
            run.StartToMenu();
            run.Press(Keys.Enter);
            run.Until(() => run.Screen() == "LevelStart");
            if (area != 1)
                GameRunner.Set(run.Game.levelStart, "level", area);
            EnterArea(run);
        }

        /// <summary>SELECT ZONE, down to the zone (unlocked here), Enter; needs trial mode off</summary>
        static void StartZone(GameRunner run, int zone)
        {
            run.StartToMenu();
            run.Game.storageManager.PlayerData.zonesAvailable[zone] = true;
            run.Frames(30);     // the menu takes keys as held for the game's first 0.5 s
            run.Press(Keys.Down);
            run.Press(Keys.Enter);
            for (int i = 0; i < zone; i++)
                run.Press(Keys.Down);
            run.Press(Keys.Enter);
            EnterArea(run);
        }

        /// <summary>The names of the XACT cues sounding now</summary>
        static IEnumerable<string> Cues(GameRunner run)
        {
            AudioEngine engine = Get<AudioEngine>(run.Game.audioManager, "audioEngine");
            return Get<List<Cue>>(engine, "ActiveCues").Select(cue => cue.Name).ToList();
        }

        static Cue Tune(GameRunner run)
        {
            return Get<Cue>(run.Game.audioManager, "music");
        }

        [Fact]
        public void LevelEndCountsUpTheBonusEnterSkipsItAndEnterGoesOnToTheNextArea()
        {
            using (GameRunner run = new GameRunner())
            {
                StartGame(run);
                Player player = run.Game.gameEngine.Player;
                // The lava is out and the craft one tile before the exit
                GameRunner.Set(run.Game.gameEngine, "lavaCount", 0);
                player.X = 10;
                run.Hold(Keys.Right, 10);
                run.Until(() => run.Screen() == "LevelEnd");

                int scoreBefore = player.Score;
                int[] scores = Get<int[]>(run.Game.levelEnd, "scores");
                int[] shown = Get<int[]>(run.Game.levelEnd, "displayScores");
                Assert.True(scores[3] > 300);                   // time
                Assert.Equal(72 * 20, scores[6]);               // energy
                Assert.Equal(4 * 250, scores[7]);               // armour layers beyond the first
                run.Until(() => shown[3] > 0 && shown[3] < scores[3]);

                run.Press(Keys.Enter);
                Assert.Equal(scores, shown);
                Assert.Equal(scoreBefore + scores.Sum(), player.Score);

                run.Press(Keys.Enter);
                run.Until(() => run.Screen() == "LevelStart");
                Assert.Equal(0, Get<int>(run.Game.levelStart, "zone"));
                Assert.Equal(2, Get<int>(run.Game.levelStart, "level"));
            }
        }

        [Fact]
        public void TheLastAreaLeadsToTheBonusLevelWhoseEndShowsThePasscodeAndUnlocksTheNextZone()
        {
            using (GameRunner run = new GameRunner())
            {
                StartGame(run, 2);
                GameRunner.Set(run.Game.gameEngine, "lavaCount", 0);
                run.Game.gameEngine.Player.X = 17;
                run.Hold(Keys.Right, 10);
                run.Until(() => run.Screen() == "LevelEnd");
                run.Press(Keys.Enter);
                run.Press(Keys.Enter);
                run.Until(() => run.Screen() == "LevelStart");
                Assert.Equal(99, Get<int>(run.Game.levelStart, "level"));

                // The bonus level: its time runs; every part but the one beside the start taken
                EnterArea(run);
                long time = run.Game.gameEngine.TimeRemaining;
                int[,] objects = run.Game.gameEngine.Objects;
                Array.Clear(objects, 0, objects.Length);
                objects[3, 1] = GameEngine.ObjectPart1;
                GameRunner.Set(run.Game.gameEngine, "pickupTotal", 1);
                run.Hold(Keys.Right, 30);
                Assert.True(run.Game.gameEngine.TimeRemaining < time);
                run.Until(() => run.Screen() == "LevelEnd");
                run.Until(() => Get<int>(run.Game.levelEnd, "t") == 6);     // the passcode is drawn

                Assert.False(run.Game.storageManager.PlayerData.zonesAvailable[1]);
                run.Press(Keys.Enter);
                Assert.True(run.Game.storageManager.PlayerData.zonesAvailable[1]);
                run.Until(() => run.Screen() == "LevelStart");
                Assert.Equal(1, Get<int>(run.Game.levelStart, "zone"));
                Assert.Equal(0, Get<int>(run.Game.levelStart, "level"));
                string saved = File.ReadAllText(Path.Combine(run.StorageFolder, "Inferno", Gamer.SignedInGamers[0].Gamertag + ".xml"));
                Assert.Equal(2, saved.Split("<boolean>true</boolean>").Length - 1);
            }
        }

        [Fact]
        public void DestroyingEveryMegaGunWhitensTheScreenAndLeadsToTheEnding()
        {
            Guide.IsTrialMode = false;
            try
            {
                using (GameRunner run = new GameRunner())
                {
                    StartZone(run, 4);
                    Player player = run.Game.gameEngine.Player;
                    List<Gun> guns = Get<List<Gun>>(run.Game.gameEngine, "guns");
                    Assert.Equal(13, guns.Count);
                    foreach (Gun gun in guns.ToArray())
                    {
                        // One laser hit each; the craft beside the gun, facing it
                        gun.Health = 1;
                        if (gun.Y == 4 || gun.Y == 7)
                        {
                            player.X = gun.X;
                            player.Y = gun.Y == 4 ? 3 : 8;
                            player.Direction = gun.Y == 4 ? Direction.Down : Direction.Up;
                        }
                        else
                        {
                            player.X = gun.X == 4 ? 3 : 9;
                            player.Y = gun.Y;
                            player.Direction = gun.X == 4 ? Direction.Right : Direction.Left;
                        }
                        run.Press(Keys.Enter);
                        run.Until(() => !guns.Contains(gun), 30);
                    }

                    int whitest = 0;
                    run.Until(() =>
                    {
                        whitest = Math.Max(whitest, Get<int>(run.Game.whiten, "whitenTick"));
                        return run.Screen() == "Ending";
                    });
                    Assert.Equal(48, whitest);
                }
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void TheEndingShowsFiveScreensThenTheClosingTextThenTheHighscoreEntry()
        {
            Guide.IsTrialMode = false;
            try
            {
                using (GameRunner run = new GameRunner())
                {
                    StartZone(run, 4);
                    run.Game.CheatMode = true;
                    run.Press(Keys.F1);
                    run.Press(Keys.Down);
                    run.Press(Keys.Down);
                    run.Press(Keys.Enter);                          // SKIP THIS AREA
                    // The white-out (drawn in the boss test) is slow to draw in software: skip its drawing
                    run.Until(() =>
                    {
                        run.Game.SuppressDraw();
                        return run.Screen() == "Ending" && Get<int>(run.Game.whiten, "whitenTick") == 0;
                    });

                    GameComplete ending = run.Game.gameComplete;
                    for (int screen = 1; screen <= 5; screen++)
                    {
                        Assert.Equal(screen, Get<int>(ending, "screen"));
                        run.Press(Keys.Enter);                      // not before the story has been told
                        Assert.Equal(screen, Get<int>(ending, "screen"));
                        // Each screen stays 7 s, the last 14 s: shorten the wait
                        GameRunner.Set(ending, "screenTickStart", Get<long>(ending, "screenTickStart") - 140000000L);
                        run.Frames(1);
                    }
                    Assert.Equal(1, Get<int>(ending, "screen"));
                    Assert.True(Get<bool>(ending, "hasLooped"));

                    run.Press(Keys.Enter);
                    Assert.Equal(7, Get<int>(ending, "screen"));    // the closing text
                    run.Press(Keys.Enter);
                    Assert.Equal(MenuScreen.MenuState.EnterHighscore, run.MenuState());
                    run.Until(() => run.Screen() == "Menu");
                    run.Until(() => run.MenuState() == MenuScreen.MenuState.MenuScreen);
                }
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
        }

        [Fact]
        public void AScoreThatMakesTheTableIsEnteredWithThePlayersNameSavedAndShownAfterARestart()
        {
            string folder;
            string name = Environment.UserName.ToUpper().PadRight(13, '.').Substring(0, 13);
            using (GameRunner run = new GameRunner())
            {
                folder = run.StorageFolder;
                StartGame(run, 2);
                Player player = run.Game.gameEngine.Player;
                player.Lives = 1;
                player.ShieldTime = 0;
                GameRunner.Set(player, "score", 20000);
                run.Hold(Keys.Right, 60);                           // into the red security beam
                run.Until(() => run.Screen() == "LevelEnd");
                Assert.Equal(0, player.Lives);                      // CRAFT DESTROYED, GAME OVER

                run.Press(Keys.Enter);
                run.Until(() => run.Screen() == "Menu");
                Assert.Equal(MenuScreen.MenuState.EnterHighscore, run.MenuState());
                run.Until(() => Get<bool>(run.Game.menuScreen, "waitDisplayHighscore"));   // saved, flashing
                Assert.Equal(6, Get<int>(run.Game.menuScreen, "highscorePos"));
                Assert.Contains(name, File.ReadAllText(Path.Combine(folder, "Inferno", "highscores.xml")));
                run.Until(() => run.MenuState() == MenuScreen.MenuState.MenuScreen, 300);
            }

            using (GameRunner run = new GameRunner(folder))
            {
                run.StartToMenu();
                run.Frames(30);
                for (int i = 0; i < 3; i++)
                    run.Press(Keys.Down);
                run.Press(Keys.Enter);                              // HIGHSCORES
                run.Until(() => run.MenuState() == MenuScreen.MenuState.Highscores && run.Game.storageManager.LoadedHighscores);
                Assert.Equal(name, run.Game.storageManager.Highscores.names[6]);
                Assert.Equal(20000, run.Game.storageManager.Highscores.scores[6]);
                Assert.Equal(10000, run.Game.storageManager.Highscores.scores[7]);
            }
        }

        [Fact]
        public void EachScreenPlaysItsTuneAndEventsTheirSoundsUnlessTheSettingsTurnThemOff()
        {
            using (GameRunner run = new GameRunner())
            {
                run.StartToMenu();
                Assert.Equal("TitleMusic", Tune(run).Name);
                Assert.True(Tune(run).IsPlaying);
                run.Press(Keys.Enter);
                run.Until(() => run.Screen() == "LevelStart");
                Assert.Equal("Zone1Intro", Tune(run).Name);
                Assert.True(Tune(run).IsPlaying);
                while (!Get<bool>(run.Game.levelStart, "shuttingDown"))
                    run.Press(Keys.Enter);
                HashSet<string> heard = new HashSet<string>();
                run.Until(() => { heard.UnionWith(Cues(run)); return run.Screen() == "Game"; });
                Assert.Contains("Teleport", heard);
                Assert.Equal("Zone1Music", Tune(run).Name);
                Assert.True(Tune(run).IsPlaying);

                // Pause: the tune waits; EXIT TO MAIN MENU: game over tune, then the title music again
                run.Press(Keys.F1);
                Assert.True(Tune(run).IsPaused);
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                run.Until(() => run.Screen() == "LevelEnd");
                Assert.Equal("GameOver", Tune(run).Name);
                run.Press(Keys.Enter);
                run.Until(() => run.MenuState() == MenuScreen.MenuState.MenuScreen && run.Screen() == "Menu");
                Assert.Equal("TitleMusic", Tune(run).Name);

                // SETTINGS: sound off, music off
                run.Press(Keys.Down);
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                run.Press(Keys.Enter);
                run.Press(Keys.Down);
                run.Press(Keys.Enter);
                Assert.False(run.Game.audioManager.SoundEnabled);
                Assert.False(run.Game.audioManager.MusicEnabled);
                Assert.True(Tune(run).IsPaused);
                run.Press(Keys.B);
                run.Press(Keys.Up);
                run.Press(Keys.Up);
                run.Press(Keys.Enter);
                run.Until(() => run.Screen() == "LevelStart");
                Assert.Equal("Zone1Intro", Tune(run).Name);
                Assert.False(Tune(run).IsPlaying);
                while (!Get<bool>(run.Game.levelStart, "shuttingDown"))
                    run.Press(Keys.Enter);
                heard.Clear();
                run.Until(() => { heard.UnionWith(Cues(run)); return run.Screen() == "Game"; });
                Assert.Empty(heard);
                Assert.False(Tune(run).IsPlaying);
            }
        }

        [Fact]
        public void ExitToMainMenuShowsMissionAbortedThenTheMenu()
        {
            using (GameRunner run = new GameRunner())
            {
                StartGame(run);
                run.Press(Keys.F1);
                run.Press(Keys.Down);
                run.Press(Keys.Enter);                              // EXIT TO MAIN MENU
                run.Until(() => run.Screen() == "LevelEnd");
                Assert.Equal(-1, Get<int>(run.Game.levelEnd, "zone"));
                run.Until(() => Get<int>(run.Game.levelEnd, "t") == 6);     // MISSION ABORTED drawn

                run.Press(Keys.Enter);
                Assert.Equal(MenuScreen.MenuState.EnterHighscore, run.MenuState());
                run.Until(() => run.Screen() == "Menu");
                run.Until(() => run.MenuState() == MenuScreen.MenuState.MenuScreen);   // 0 does not make the table
            }
        }

        [Fact]
        public void RunningOutOfTimeCostsAnArmourLayerAndRestartsTheAreaUntilNoneIsLeft()
        {
            using (GameRunner run = new GameRunner())
            {
                StartGame(run);
                Player player = run.Game.gameEngine.Player;
                GameRunner.Set(run.Game.gameEngine, "timeRemaining", 1L);
                run.Until(() => run.Screen() == "LevelEnd");
                Assert.Equal(4, player.Lives);                      // ARMOUR LAYER IRRADIATED - RESTART!
                run.Press(Keys.Enter);
                run.Until(() => run.Screen() == "LevelStart");
                Assert.Equal(0, Get<int>(run.Game.levelStart, "zone"));
                Assert.Equal(1, Get<int>(run.Game.levelStart, "level"));

                player.Lives = 1;
                EnterArea(run);
                GameRunner.Set(run.Game.gameEngine, "timeRemaining", 1L);
                run.Until(() => run.Screen() == "LevelEnd");
                Assert.Equal(0, player.Lives);                      // CRAFT IRRADIATED, GAME OVER
                run.Press(Keys.Enter);
                Assert.Equal(MenuScreen.MenuState.EnterHighscore, run.MenuState());
                run.Until(() => run.Screen() == "Menu");
            }
        }

        [Fact]
        public void EveryZoneLoadsWithTheMapsTheJobsNeed()
        {
            using (GameRunner run = new GameRunner())
            {
                InfernoZoneData[] zones = run.Game.zoneData;
                Assert.Equal(5, zones.Length);
                foreach (InfernoZoneData zone in zones)
                {
                    for (int level = 1; level <= zone.NumberOfMaps; level++)
                    {
                        InfernoMapData map = zone.GetMap(level);
                        Assert.Equal(map.Width, map.Map.GetLength(0));
                        Assert.Equal(map.Height, map.Map.GetLength(1));
                        Assert.Equal(map.Width, map.Objects.GetLength(0));
                        Assert.InRange(map.Map[map.StartX, map.StartY], 16, 30);
                    }
                }
                Assert.Equal(1, zones[0].IntroText.Count(line => line == "+"));
                Assert.True(zones[0].NumberOfMaps >= 2);
                Assert.NotNull(zones[0].BonusMap);
                int[] boss = zones[4].GetMap(1).Map.Cast<int>().ToArray();
                Assert.Contains(107, boss);
                Assert.Contains(50 + 7, boss);
                Assert.DoesNotContain(31, boss);
                Assert.NotNull(zones[4].BonusMap);
            }
        }
    }
}
