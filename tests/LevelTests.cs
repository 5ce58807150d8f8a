/*
 * End-to-end tests that play real areas through GameRunner, so the game's own update and draw code
 * runs frame by frame. PlayLevel lifts the static trial flag just long enough to reach a chosen
 * zone and area, and returns a runner each test disposes through using. The helpers reach private
 * fields by reflection, and ReadText reads drawn text back from the last frame's back buffer by
 * matching each cell against every glyph of the small font. Many tests edit the map, objects,
 * robots or player first, then hold keys until a condition holds, and check the outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Inferno.Tests
{
    public class LevelTests
    {
        /// <summary>
        /// Base y of the panel on the 640 by 512 screen; panel reads add 2, 20 or 27 to it.
        /// </summary>
        private const int PanelTop = 448;

        /// <summary>
        /// The field is looked up on the target's runtime type, public or not. A name missing there
        /// gives a null FieldInfo, and the call then throws.
        /// </summary>
        private static T Get<T>(object target, string field)
        {
            return GameRunner.Get<T>(target, field);
        }

        /// <summary>
        /// Reaches an area as the menu and the level start screen do (the trial lifted for it)
        /// </summary>
        private static GameRunner PlayLevel(int zone, int level)
        {
            // A new runner per call, each with its own temporary storage folder.
            GameRunner run = new GameRunner();
            run.StartToMenu();
            // Guide.IsTrialMode is static and shared by all tests. The finally block puts it back
            // even when entering the level fails, so the next test still starts in trial mode.
            Guide.IsTrialMode = false;
            try
            {
                // A fresh Player drops whatever the menu left. The tests that expect a score of
                // 0000000 and 5 lives at the start rely on this.
                run.Game.gameEngine.Player = new Player(run.Game);
                // Zone is zero-based and level one-based: the first test shows zone 0, level 1 as
                // ZONE 1 and AREA 1.
                run.Game.levelStart.SetLevel(zone, level);
                run.Game.gameState.SetState(GameState.State.Play);
                run.Until(() => run.Screen() == "LevelStart");
                // One Enter is enough here, whereas a new game from the menu needs three (see the
                // first test).
                run.Press(Keys.Enter);
                run.Until(() => run.Screen() == "Game");
            }
            finally
            {
                Guide.IsTrialMode = true;
            }
            // The caller owns the runner and must dispose it. It is left on the Game screen.
            return run;
        }

        /// <summary>
        /// The small-font text drawn with its top left at x, y on the last frame, read glyph by glyph
        /// </summary>
        private static string ReadText(GameRunner run, int x, int y, int length)
        {
            // Sized for the 640 by 512 back buffer that all x, y reads here are measured on.
            Color[] screen = new Color[640 * 512];
            run.Game.GraphicsDevice.GetBackBufferData(screen);
            // The font sheet is 16 glyphs a row, each 8 by 14, starting at space. For example 'A'
            // (65) is index 33: column 1, row 2, top left at (8, 28).
            Texture2D font = run.Game.Content.Load<Texture2D>("Graphics/Fonts/Small");
            Color[] glyphs = new Color[font.Width * font.Height];
            font.GetData(glyphs);
            string text = "";
            for (int i = 0; i < length; i++)
            {
                // Characters sit 8 pixels apart with no gap, so character i starts at x + 8i.
                float[] cell = Cell(screen, 640, x + i * 8, y);
                char best = ' ';
                float bestDiff = float.MaxValue;
                // Every printable ASCII character is tried, and the one with the smallest sum of
                // squared differences wins. A blank cell and the space glyph both normalise to all
                // zeros, giving a difference of 0. Because space is tried first and only a
                // strictly smaller difference replaces it, blank reads as space.
                for (char c = ' '; c < 127; c++)
                {
                    float[] glyph = Cell(glyphs, font.Width, (c - 32) % 16 * 8, (c - 32) / 16 * 14);
                    float diff = 0;
                    for (int p = 0; p < cell.Length; p++)
                        diff += (cell[p] - glyph[p]) * (cell[p] - glyph[p]);
                    if (diff < bestDiff)
                    {
                        bestDiff = diff;
                        best = c;
                    }
                }
                text += best;
            }
            // Trailing spaces go, so a blank field reads as "" (the panel test relies on this).
            return text.TrimEnd();
        }

        // An 8x14 cell's brightness, its brightest pixel scaled to 1 (all 0 when dark)
        private static float[] Cell(Color[] pixels, int width, int left, int top)
        {
            float[] cell = new float[8 * 14];
            for (int p = 0; p < cell.Length; p++)
            {
                // Row-major, 8 wide: p / 8 is the row and p % 8 the column.
                Color c = pixels[(top + p / 8) * width + left + p % 8];
                // The brightest channel is taken, so coloured text compares against the font by
                // shape rather than hue.
                cell[p] = Math.Max(c.R, Math.Max(c.G, c.B));
            }
            float max = 0;
            foreach (float v in cell)
                max = Math.Max(max, v);
            // Scaling to the brightest pixel makes the match independent of text brightness: with
            // a maximum of 200, a pixel of 100 becomes 0.5. A cell whose brightest pixel is 40 or
            // less becomes all zeros and reads as space.
            return Array.ConvertAll(cell, v => max > 40 ? v / max : 0);
        }

        private static string Message(GameRunner run)
        {
            // A message counts only while messageTick is above 0. Null means nothing is shown, and
            // tests wait on that for a message to time out.
            return Get<int>(run.Game.panel, "messageTick") > 0 ? Get<string>(run.Game.panel, "message") : null;
        }

        private static Cue OverrideTune(GameRunner run)
        {
            // Null when no override tune is playing.
            return Get<Cue>(run.Game.audioManager, "overrideMusic");
        }

        private static int LavaCount(GameRunner run)
        {
            return Get<int>(run.Game.gameEngine, "lavaCount");
        }

        /// <summary>
        /// Placed straight into the engine's list, bypassing the level's own robots. Positions are
        /// in map squares: the turning test expects a robot at square 7 to have TileX 7 × 64.
        /// </summary>
        private static Robot AddRobot(GameRunner run, int type, int x, int y, Direction direction)
        {
            Robot robot = new Robot(type, x, y, direction);
            robot.SetGame(run.Game);
            run.Game.gameEngine.Robots.Add(robot);
            return robot;
        }

        [Fact]
        public void StartGameShowsTheIntroPagesThenTheAreaDescriptorThenTheArea()
        {
            using (GameRunner run = new GameRunner())
            {
                run.StartToMenu();
                run.Press(Keys.Enter);
                // Each Enter moves on one page. The test waits on levelStart's t before reading: 1
                // for the two text pages, 4 for the area page.
                run.Until(() => run.Screen() == "LevelStart" && Get<int>(run.Game.levelStart, "t") == 1);
                Assert.Equal("ALLUM POWER PLANT - EMERGENCY", ReadText(run, 84, 84, 29));

                run.Press(Keys.Enter);
                run.Until(() => Get<int>(run.Game.levelStart, "t") == 1);
                Assert.Equal("ZONE 1 - THE COOLING TOWERS", ReadText(run, 84, 84, 27));

                run.Press(Keys.Enter);
                run.Until(() => Get<int>(run.Game.levelStart, "t") == 4);
                Assert.Equal("AREA 1", ReadText(run, 188, 188, 6));
                Assert.Equal("GET READY!", ReadText(run, 280, 296, 10));

                run.Press(Keys.Enter);
                run.Until(() => run.Screen() == "Game");
                // Zone 0 is the zone shown as ZONE 1.
                Assert.Equal(0, run.Game.gameEngine.Zone);
                Assert.Equal(1, run.Game.gameEngine.Level);
            }
        }

        [Fact]
        public void FlyingOverTheLastLavaOpensTheExitAndReachingItEndsTheArea()
        {
            using (GameRunner run = PlayLevel(0, 1))
            {
                GameEngine engine = run.Game.gameEngine;
                Player player = engine.Player;
                // Only the lava along the bottom track is still burning
                for (int x = 0; x < engine.Width; x++)
                    for (int y = 0; y < 5; y++)
                        if (engine.Map[x, y] > 0 && engine.Map[x, y] < 16)
                            engine.Map[x, y] |= 4 << 8;
                GameRunner.Set(engine, "lavaCount", 3);
                // 16 s plus 2,000,000 ticks (0.2 s at 10^7 ticks a second) is 16.2 s. The clock
                // falls under 16 s before the craft reaches square 6, so the warning tune is
                // playing by then.
                long time = 16 * TimeSpan.TicksPerSecond + 2000000;
                GameRunner.Set(engine, "timeRemaining", time);

                // Speed rises above 0 within 10 frames but stays under 8, then reaches 8 by square
                // 6: the craft accelerates.
                run.HoldUntil(() => player.Speed > 0, 10, Keys.Right);
                Assert.True(player.Speed < 8);
                run.HoldUntil(() => player.X == 6, 200, Keys.Right);
                Assert.Equal(8, player.Speed);
                Assert.False(engine.ExitOpen);
                Assert.Equal("TimeWarning", OverrideTune(run).Name);    // under 16 seconds

                run.HoldUntil(() => engine.ExitOpen, 200, Keys.Right);
                Assert.Equal(0, LavaCount(run));
                // 115 is 100 plus 5 for each of the 3 lava squares put out.
                Assert.Equal(100 + 3 * 5, player.Score);
                run.HoldUntil(() => run.Screen() == "LevelEnd", 300, Keys.Right);
                // The craft ends on the exit square, and the lower clock shows time ran during the
                // flight.
                Assert.Equal(engine.ExitX, player.X);
                Assert.True(engine.TimeRemaining < time);
                Assert.Equal(1, Get<int>(run.Game.levelEnd, "level"));
            }
        }

        [Fact]
        public void LettingGoSlidesTheCraftOnToATileAndDeadEndsStopIt()
        {
            using (GameRunner run = PlayLevel(0, 1))
            {
                Player player = run.Game.gameEngine.Player;
                // 64 + 70 = 134 pixels is 6 past the start of square 2. After letting go the craft
                // must slide to a multiple of 64, so it stops at square 3 or beyond.
                run.HoldUntil(() => player.TileX > 64 + 70, 100, Keys.Right);
                run.Until(() => player.Speed == 0, 100);
                Assert.Equal(0, player.TileX % 64);
                Assert.True(player.X >= 3);

                // Back to square 1 and stopped. Holding Left 20 more frames leaves TileX at 64:
                // the track ends there.
                run.HoldUntil(() => player.X == 1 && player.Speed == 0, 300, Keys.Left);
                run.Hold(Keys.Left, 20);
                Assert.Equal(64, player.TileX);
            }
        }

        [Fact]
        public void AnAreaWithoutExitEndsWhenItsLastPartIsCollected()
        {
            using (GameRunner run = PlayLevel(3, 1))
            {
                GameEngine engine = run.Game.gameEngine;
                // ExitX -1 means the area has no exit.
                Assert.Equal(-1, engine.ExitX);
                // One part short of the total, so the first part collected finishes the area.
                GameRunner.Set(engine.Player, "pickupCount", engine.PickupTotal - 1);

                run.HoldUntil(() => run.Screen() == "LevelEnd", 400, Keys.Down);
                // One lava square still burning shows the area ended on the parts alone.
                Assert.Equal(1, LavaCount(run));
                Assert.Equal(3, Get<int>(run.Game.levelEnd, "zone"));
            }
        }

        [Fact]
        public void EachPickupGivesItsPowerMessageScoreAndBonusFigure()
        {
            using (GameRunner run = PlayLevel(0, 1))
            {
                GameEngine engine = run.Game.gameEngine;
                Player player = engine.Player;
                int[] pickups = { GameEngine.ObjectTime, GameEngine.ObjectEnergy1, GameEngine.ObjectSpeedup,
                    GameEngine.ObjectPower, GameEngine.ObjectLaser, GameEngine.ObjectAmmo, GameEngine.ObjectPart1,
                    GameEngine.ObjectExtraLife1, GameEngine.ObjectPlayerShield };
                // The nine pickups go on row 5, squares 2 to 10, in the order the messages and
                // bonuses are expected.
                for (int i = 0; i < pickups.Length; i++)
                    engine.Objects[2 + i, 5] = pickups[i];
                player.Lives = 4;
                player.ShieldTime = 0;
                GameRunner.Set(player, "energy", 30);
                // 15 s is under the warning threshold, so one frame later the override tune is
                // playing and the time pickup must stop it.
                GameRunner.Set(engine, "timeRemaining", 15 * TimeSpan.TicksPerSecond);
                run.Frames(1);
                Assert.NotNull(OverrideTune(run));

                List<string> messages = new List<string>();
                List<int> bonuses = new List<int>();
                // The condition runs every frame while a bonus overlay stays up. The set keeps
                // each overlay's score from being counted twice.
                HashSet<object> seen = new HashSet<object>();
                run.HoldUntil(() =>
                {
                    string message = Message(run);
                    if (message != null && !messages.Contains(message))
                        messages.Add(message);
                    foreach (Overlay overlay in Get<List<Overlay>>(engine, "overlays"))
                        if (overlay is Bonus && seen.Add(overlay))
                            bonuses.Add(((Bonus)overlay).Score);
                    return player.X == 11;
                }, 400, Keys.Right);

                Assert.Equal(new[] { "AREA COOLANT - EXTRA TIME!", "EXTRA ENERGY CELLS", "TURBO THRUSTER UPGRADE",
                    "PLASMA EXTINGUISHER UPGRADE", "THREE PLASMA LASER BLASTS", "5 UNITS AMMUNITION UPGRADE",
                    "ELECTRONIC MACHINE PARTS", "EXTRA LAYER OF ARMOUR !", "ELECTRON SHIELD" }, messages);
                Assert.Equal(new[] { 200, 100, 100, 100, 200, 50, 500, 500, 500 }, bonuses);
                // The parts add 1000 although their bonus figure shows 500. Five points per lava
                // put out, counted from 8, are taken off so only pickup points remain.
                Assert.Equal(200 + 100 + 100 + 100 + 200 + 50 + 1000 + 500 + 500, player.Score - 5 * (8 - LavaCount(run)));
                Assert.Null(OverrideTune(run));     // the warning tune stops
                // Energy goes from 30 to 72 after the energy cells.
                Assert.Equal(72, player.Energy);
                Assert.True(player.Speedup);
                Assert.Equal(2, player.Extinguisher);
                Assert.Equal(3, player.Plasma);
                Assert.Equal(5, player.Ammo);
                Assert.Equal(5, player.Lives);
                Assert.True(player.ShieldTime > 300);
            }
        }

        [Fact]
        public void KeysSwitchTheBeamsOfTheirColourOffAndOnAgain()
        {
            using (GameRunner run = PlayLevel(0, 2))
            {
                GameEngine engine = run.Game.gameEngine;
                Player player = engine.Player;
                player.ShieldTime = 0;
                engine.Objects[6, 3] = GameEngine.ObjectKeyRed;
                // The low byte of a map square indexes the tile characteristics. Door set there
                // means an active beam.
                Func<int, int, bool> active = (x, y) => run.Game.tileManager.Characteristics[engine.Map[x, y] & 0xff].Door;
                Assert.True(active(4, 5));

                // Picks up the red key placed at (6, 3). One frame later the red beam at (4, 5) is
                // off.
                run.HoldUntil(() => player.Y == 2, 200, Keys.Right, Keys.Up);
                Assert.Equal("RED SECURITY BEAMS DEACTIVATED", Message(run));
                run.Frames(1);
                Assert.False(active(4, 5));

                // Through the red beam, then up past a second red key to the key that works the yellow beams
                run.HoldUntil(() => player.Y == 5, 200, Keys.Down);
                run.HoldUntil(() => player.Y == 2, 300, Keys.Right, Keys.Up);
                // Still 5 lives: the beams were crossed while off.
                Assert.Equal(5, player.Lives);
                Assert.Equal(new[] { false, true, false, false }, player.HasKeyCards);
                Assert.Equal("YELLOW SECURITY BEAMS DEACTIVATED", Message(run));
                run.Frames(1);
                // The second red key switches the red beams back on, and the yellow beam at (8, 5)
                // goes off.
                Assert.True(active(4, 5));
                Assert.False(active(8, 5));
                // 100 for each of the three keys, plus 5 for each of the 4 lava squares put out.
                Assert.Equal(3 * 100 + 5 * (4 - LavaCount(run)), player.Score);
            }
        }

        [Fact]
        public void RobotsPatrolBumpAndDamageTheCraftAndTheSecondKindFires()
        {
            using (GameRunner run = PlayLevel(1, 1))
            {
                // A fixed seed makes robot behaviour the same every run, so the 900-frame limits
                // hold.
                run.Game.random = new Random(1);
                GameEngine engine = run.Game.gameEngine;
                engine.Player.ShieldTime = 0;

                run.Until(() => engine.Player.Energy < 72, 900);
                // One bump takes exactly BumpDamage off the starting 72.
                Assert.Equal(72 - Player.BumpDamage, engine.Player.Energy);

                // A robot of the second kind held on the void at the end of the craft's track
                engine.Robots.Clear();
                AddRobot(run, 2, 0, engine.Player.Y, Direction.Right);
                // Bullets is read through IList because its element type is only cast at use.
                run.Until(() => Get<IList>(engine, "bullets").Count > 0, 900);
                Assert.Equal(Bullet.BulletType.Enemy, ((Bullet)Get<IList>(engine, "bullets")[0]).Type);
                // A second drop shows the enemy bullet reached the craft.
                run.Until(() => engine.Player.Energy < 72 - Player.BumpDamage, 100);
            }
        }

        [Fact]
        public void RobotsBackOffWhenTheyBumpAndTurnWhereAMarkSays()
        {
            using (GameRunner run = PlayLevel(1, 1))
            {
                GameEngine engine = run.Game.gameEngine;
                engine.Robots.Clear();
                // Two robots of kind 1 on row 9 head towards each other from squares 3 and 6.
                Robot left = AddRobot(run, 1, 3, 9, Direction.Right);
                Robot right = AddRobot(run, 1, 6, 9, Direction.Left);
                engine.Objects[7, 9] = GameEngine.ObjectExplode1;   // turn up

                run.Until(() => left.Direction == Direction.Left && right.Direction == Direction.Right, 60);
                // Both have reversed and are at least 48 pixels apart, so each backed off after
                // the bump.
                Assert.True(right.TileX - left.TileX >= 48);
                run.Until(() => right.Direction != Direction.Right, 100);
                Assert.Equal(Direction.Up, right.Direction);
                // The turn happens exactly on the marked square, 7 × 64.
                Assert.Equal(7 * 64, right.TileX);
            }
        }

        [Fact]
        public void TheCraftShootsDownAGunWithThreeHitsAndGunsShootTheCraft()
        {
            using (GameRunner run = PlayLevel(2, 1))
            {
                GameEngine engine = run.Game.gameEngine;
                Player player = engine.Player;
                run.HoldUntil(() => player.Y == 3 && player.Speed == 0, 300, Keys.Right, Keys.Up);
                Assert.Equal(5, player.Ammo);

                // Two hits leave the gun's tile at 60. The third makes the whole square 62, with
                // no bits left above the low byte, and cuts GunsRemaining to 4. Ammo goes from 5
                // to 2, one per shot.
                run.Press(Keys.Enter);
                run.Press(Keys.Enter);
                run.Frames(5);
                Assert.Equal(60, engine.Map[4, 2] & 0xff);
                run.Press(Keys.Enter);
                run.Frames(5);
                Assert.Equal(62, engine.Map[4, 2]);
                Assert.Equal(4, engine.GunsRemaining);
                Assert.Equal(2, player.Ammo);

                // Down the track and over to face the gun under the right-hand column
                run.HoldUntil(() => player.Y == 5, 200, Keys.Down);
                run.HoldUntil(() => player.Y == 6 && player.Speed == 0, 400, Keys.Right, Keys.Down);
                player.ShieldTime = 0;
                run.Until(() => player.Energy < 72, 600);
                // One gun hit costs 8 energy: 72 to 64.
                Assert.Equal(64, player.Energy);
            }
        }

        [Fact]
        public void AnEightWayGunTurnsAndLeavesADeadTileAfterItsLastHit()
        {
            using (GameRunner run = PlayLevel(2, 1))
            {
                GameEngine engine = run.Game.gameEngine;
                Player player = engine.Player;
                run.HoldUntil(() => player.X == 5, 200, Keys.Right);
                run.HoldUntil(() => player.Y == 1, 400, Keys.Right, Keys.Up);
                run.HoldUntil(() => player.Y == 2 && player.Speed == 0, 300, Keys.Right, Keys.Down);
                Assert.Equal(10, player.X);
                // Within 60 frames the gun's tile must change to one of 50 to 57, the range it
                // turns through.
                int tile = engine.Map[10, 3] & 0xff;
                run.Until(() => (engine.Map[10, 3] & 0xff) != tile, 60);
                Assert.InRange(engine.Map[10, 3] & 0xff, 50, 57);

                // Three hits leave the dead tile 62, as with the fixed gun.
                for (int i = 0; i < 3; i++)
                    run.Press(Keys.Enter);
                run.Frames(5);
                Assert.Equal(62, engine.Map[10, 3]);
            }
        }

        [Fact]
        public void OnlyTheLaserDestroysTheFifthKindOfRobot()
        {
            using (GameRunner run = PlayLevel(1, 1))
            {
                GameEngine engine = run.Game.gameEngine;
                Player player = engine.Player;
                engine.Robots.Clear();
                // Clears the square-10 pickup so nothing but the robots changes the score.
                engine.Objects[10, 5] = GameEngine.ObjectNone;
                player.Ammo = 2;
                run.HoldUntil(() => player.X == engine.ExitX && player.Speed == 0, 300, Keys.Right);

                // Robots held on the void beyond the exit, in the line of fire
                AddRobot(run, 1, 15, 5, Direction.Left);
                run.Press(Keys.Enter);
                run.Frames(3);
                Assert.Empty(engine.Robots);
                // One shot destroys the kind-1 robot and scores 200.
                Assert.Equal(200, player.Score);

                AddRobot(run, 5, 15, 5, Direction.Left);
                run.Press(Keys.Enter);
                run.Frames(3);
                // The second shot leaves the kind-5 robot, and both shots are now spent. Plasma 1
                // makes the next Enter fire, using up the plasma and destroying it.
                Assert.Single(engine.Robots);
                player.Plasma = 1;
                run.Press(Keys.Enter);
                run.Frames(3);
                Assert.Empty(engine.Robots);
                Assert.Equal(0, player.Plasma);
            }
        }

        [Fact]
        public void ActiveBeamsCostALayerOfArmourAndTheLastLayerEndsTheGame()
        {
            using (GameRunner run = PlayLevel(0, 2))
            {
                GameEngine engine = run.Game.gameEngine;
                Player player = engine.Player;
                // ShieldTime is cleared before each contact below, and each contact is followed by
                // a drop in Lives.
                player.ShieldTime = 0;
                run.HoldUntil(() => player.Lives < 5, 200, Keys.Right);
                Assert.Equal("ATTACKING ACTIVE SECURITY BEAMS IS FUTILE", Message(run));
                // A beam costs a layer of armour, not energy.
                Assert.Equal(72, player.Energy);
                run.Frames(5);
                Assert.True(player.TileX < 4 * 64);     // thrown back
                Assert.Contains(Get<List<Overlay>>(engine, "overlays"), o => o is Explosion);

                // A beam met flying up throws the craft back down
                engine.Map[2, 4] = engine.Map[4, 5];
                player.ShieldTime = 0;
                run.HoldUntil(() => player.Lives < 4, 200, Keys.Left, Keys.Up);
                run.Frames(5);
                // Thrown back down: still on column 2, more than half a square below row 4.
                Assert.Equal(2 * 64, player.TileX);
                Assert.True(player.TileY > 4 * 64 + 32);

                // With one layer left, the next beam hit makes Lives 0 and the area ends on
                // LevelEnd.
                player.Lives = 1;
                player.ShieldTime = 0;
                run.HoldUntil(() => player.Lives == 0, 200, Keys.Right);
                run.Until(() => run.Screen() == "LevelEnd", 200);
                Assert.Equal(0, Get<int>(run.Game.levelEnd, "lives"));
            }
        }

        [Fact]
        public void ThePanelShowsTimeEnergyAreaScoreAmmoAndMessages()
        {
            using (GameRunner run = PlayLevel(0, 1))
            {
                Player player = run.Game.gameEngine.Player;
                string seconds = (run.Game.gameEngine.TimeRemaining / TimeSpan.TicksPerSecond).ToString();
                // The time is right-aligned so its last digit ends at x 81. For example, "90"
                // starts at 81 - 16 = 65.
                Assert.Equal(seconds, ReadText(run, 81 - seconds.Length * 8, PanelTop + 2, seconds.Length));
                Assert.Equal("72", ReadText(run, 89, PanelTop + 2, 2));
                Assert.Equal("1", ReadText(run, 297, PanelTop + 20, 1));
                Assert.Equal("0000000", ReadText(run, 321, PanelTop + 20, 7));

                run.HoldUntil(() => player.X == 4, 200, Keys.Right);
                // The message field is 18 characters starting at 361 (433 - 72); energy cells lie
                // at square 4.
                Assert.Equal("EXTRA ENERGY CELLS", ReadText(run, 433 - 9 * 8, PanelTop + 2, 18));
                // The displayed score counts up towards Score. One more frame is needed for the
                // final figure to be drawn before the back buffer is read.
                run.Until(() => Get<int>(run.Game.panel, "displayScore") == player.Score, 200);
                run.Frames(1);
                Assert.Equal(player.Score.ToString("D7"), ReadText(run, 321, PanelTop + 20, 7));

                player.Ammo = 12;
                run.Until(() => Message(run) == null, 400);
                run.Frames(1);
                // Ammo is drawn at x 161, 27 below the panel top. The message field reads "" once
                // messageTick runs out.
                Assert.Equal("12", ReadText(run, 161, PanelTop + 27, 2));
                Assert.Equal("", ReadText(run, 433 - 9 * 8, PanelTop + 2, 18));
            }
        }

        [Fact]
        public void PauseStopsTheClockAndReturnsToTheGame()
        {
            using (GameRunner run = PlayLevel(0, 1))
            {
                GameEngine engine = run.Game.gameEngine;
                // F1 pauses. The time is taken after the two frames of Press, so only paused
                // frames follow.
                run.Press(Keys.F1);
                long time = engine.TimeRemaining;
                run.Press(Keys.Down);
                run.Press(Keys.Down);    // two items only: back round to RETURN TO GAME
                run.Frames(10);
                Assert.Equal(time, engine.TimeRemaining);
                run.Press(Keys.Enter);
                // Enter on RETURN TO GAME unpauses, and its second Press frame already runs the
                // clock.
                Assert.False(Get<bool>(engine, "gamePaused"));
                Assert.True(engine.TimeRemaining < time);
            }
        }

        [Fact]
        public void InCheatModeThePauseMenuHandsOutTheCheats()
        {
            using (GameRunner run = PlayLevel(0, 1))
            {
                Player player = run.Game.gameEngine.Player;
                run.Game.CheatMode = true;
                run.Press(Keys.F1);
                // Up from the first item wraps to the last.
                run.Press(Keys.Up);      // round to the last item: TOGGLE BLUE KEY
                run.Press(Keys.Enter);
                Assert.True(player.HasKeyCards[(int)KeyCard.Blue]);
                for (int i = 0; i < 5; i++)
                    run.Press(Keys.Down);    // on to 50 EXTRA SHOTS
                run.Press(Keys.Enter);
                Assert.Equal(50, player.Ammo);
                // Using a cheat keeps the game paused.
                Assert.True(Get<bool>(run.Game.gameEngine, "gamePaused"));
            }
        }

        [Fact]
        public void TheMapViewStopsTheClockAndScrollsAcrossAWideArea()
        {
            using (GameRunner run = PlayLevel(3, 1))
            {
                GameEngine engine = run.Game.gameEngine;
                // The left x of the map view in pixels. It starts at 64, and the map is 16 pixels
                // a square.
                Func<int> left = () => Get<int>(engine, "miniMapLeft");
                run.Press(Keys.F2);
                long time = engine.TimeRemaining;
                Assert.Equal(64, left());

                // The view stops when the map's right edge is at 576. For example, a width of 40
                // stops at -64. Five more frames of Right must not move it further.
                run.HoldUntil(() => left() == 576 - engine.Width * 16, 100, Keys.Right);
                run.Hold(Keys.Right, 5);
                Assert.Equal(576 - engine.Width * 16, left());
                run.Hold(Keys.Left, 5);
                Assert.True(left() > 576 - engine.Width * 16);
                Assert.Equal(time, engine.TimeRemaining);

                run.Press(Keys.F2);
                Assert.False(Get<bool>(engine, "gameMap"));
                Assert.True(engine.TimeRemaining < time);
            }
        }

        [Fact]
        public void TracksLeadOnlyAlongOpenSidesAndActiveBeamsStopRobots()
        {
            using (GameRunner run = PlayLevel(0, 2))
            {
                GameEngine engine = run.Game.gameEngine;
                // The last argument is true for a robot. Track sides decide access: (2, 5) opens
                // up but not down, and (3, 5) not up.
                Assert.True(engine.GetMapSquareAccess(2, 5, Direction.Up, false));
                Assert.False(engine.GetMapSquareAccess(2, 5, Direction.Down, false));
                Assert.False(engine.GetMapSquareAccess(3, 5, Direction.Up, false));
                Assert.True(engine.GetMapSquareAccess(2, 4, Direction.Down, false));     // lava

                // Beside an active beam: the craft may go on, a robot not
                Assert.True(engine.GetMapSquareAccess(3, 5, Direction.Right, false));
                Assert.False(engine.GetMapSquareAccess(3, 5, Direction.Right, true));
                engine.Player.HasKeyCards[(int)KeyCard.Red] = true;
                // With the red card held, one frame switches the red beam off, and robots may then
                // pass it too.
                run.Frames(1);
                Assert.True(engine.GetMapSquareAccess(3, 5, Direction.Right, true));
                Assert.True(engine.GetMapSquareAccess(4, 5, Direction.Right, true));
            }
        }

        [Fact]
        public void BasicFoamCoolsHotLavaInTwoPassesAndPlasmaFoamInOne()
        {
            using (GameRunner run = PlayLevel(2, 1))
            {
                GameEngine engine = run.Game.gameEngine;
                Player player = engine.Player;
                // The bits above the low byte of a row-5 square. The tests read 4 as lava put out
                // and 2 as half cooled.
                Func<int, int> frame = x => engine.Map[x, 5] >> 8;
                run.HoldUntil(() => player.X == 6, 200, Keys.Right);
                // Square 5 was crossed before this, so it sits at 2. At level 2, square 8 reaches
                // 4 in one pass and the count falls to 4.
                player.Extinguisher = 2;
                run.HoldUntil(() => player.X == 9, 200, Keys.Right);
                player.Extinguisher = 1;
                run.Frames(60);
                Assert.Equal(2, frame(5));
                Assert.Equal(4, frame(8));
                Assert.Equal(4, LavaCount(run));

                // Crossing square 5 again at level 1 takes it from 2 to 4, and the count from 4 to
                // 3.
                run.HoldUntil(() => player.X == 4, 300, Keys.Left);
                run.Frames(60);
                Assert.Equal(4, frame(5));
                Assert.Equal(3, LavaCount(run));
            }
        }
    }
}
