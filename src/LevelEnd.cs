/*
 * Runs the screen shown after a level ends, choosing an outcome from zone, level and the counts
 * pushed in through the setters: aborted game, game over, time run out, bonus level done, game
 * completed, or a completed level with a bonus tally. SetLevel and the setters must be called
 * before Startup, which picks the tune and fills scores. Update and Draw then run each frame,
 * sharing stage, t, totalt and both score arrays. Update grows the frame, counts each bonus up,
 * adds it to the player, and on A or Enter either skips the tally or starts the next level.
 * Shutdown begins the fade-out that ends in ShutdownComplete.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace Inferno
{
    public class LevelEnd
    {
        private GameMain game;
        private int zone;
        private int level;
        private bool shuttingDown;
        private int pickupCount;
        private int powerupCount;
        private long timeRemaining;
        private int plasma;
        private int ammo;
        private int energy;
        private int lives;
        /// <summary>
        /// Current height of the frame in 32-pixel rows. It grows from 2 to totalt, one row every
        /// second Update, and Draw shows text only once it reaches totalt.
        /// </summary>
        private int t;
        /// <summary>
        /// Counts Update calls between increments of t.
        /// </summary>
        private int slower;
        /// <summary>
        /// Target height of the frame, recomputed on every Update: 10 rows for the tally and 6 for
        /// every other outcome.
        /// </summary>
        private int totalt;
        /// <summary>
        /// Both arrays are indexed by Stage, so they are sized 9 to cover None through Finish.
        /// Slots 0 and 8 are never assigned and stay zero, which lets Update compare them while
        /// stage is None or Finish.
        /// </summary>
        private int[] scores;
        private int[] displayScores;
        private Stage stage;

        /// <summary>
        /// Tick time at which the current stage's count finished, or, for the bonus-game ending,
        /// the deadline to leave. stageTickSet says whether this value is valid.
        /// </summary>
        private long stageTick;
        private bool stageTickSet;
        /// <summary>
        /// Counts increments so that the plink sound plays on every third one.
        /// </summary>
        private int plinkAlt;

        private Texture2D buttonA;
        private Texture2D buttonB;
        private Texture2D buttonX;
        private Texture2D buttonY;

        private SaveState saveState;

        private enum Stage
        {
            None, Pickups, Powerups, Time, PlasmaLaser, BasicLaser, Energy, Armour, Finish
        }

        private enum SaveState
        {
            None, Saving, Saved
        }

        /// <summary>
        /// Measured in TimeSpan ticks of 100 ns, so this is 0.5 seconds: the pause after one
        /// stage's count finishes before the next stage begins.
        /// </summary>
        private const long StageTime = 5000000;
        
        private const int PickupBonus = 100;
        private const int PowerupBonus = 100;
        /// <summary>
        /// Multiplies timeRemaining directly. For example, 60,000,000 gives a time bonus of 30.
        /// </summary>
        private const double TimeBonus = 0.0000005;
        private const int PlasmaBonus = 500;
        private const int AmmoBonus = 20;
        private const int EnergyBonus = 20;
        private const int LivesBonus = 250;

        public int PickupCount
        {
            set { pickupCount = value; }
        }

        public int PowerupCount
        {
            set { powerupCount = value; }
        }

        public long TimeRemaining
        {
            set { timeRemaining = value; }
        }

        public int Plasma
        {
            set { plasma = value; }
        }

        public int Ammo
        {
            set { ammo = value; }
        }

        public int Energy
        {
            set { energy = value; }
        }

        public int Lives
        {
            set { lives = value; }
        }

        public LevelEnd(GameMain game)
        {
            this.game = game;
            scores = new int[9];
            displayScores = new int[9];
        }

        public void Startup()
        {
            shuttingDown = false;

            // The frame restarts two rows tall. Stage defaults to Finish, so only the
            // level-complete path below, which resets it to None, runs a tally.
            t = 2;
            slower = 0;
            stage = Stage.Finish;
            stageTickSet = false;
            plinkAlt = 0;
            
            saveState = SaveState.None;

            // Zone -1 gets the game over tune and no scores. Draw shows it as an aborted mission.
            if (zone == -1)
            {
                game.audioManager.PlayTune(AudioManager.Tune.GameOver);
                return;
            }

            if (level == 99)
            {
                // Bonus game never runs out of time
                foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                {
                    gamer.Presence.PresenceMode = GamerPresenceMode.OnARoll;
                }

                game.audioManager.PlayTune(AudioManager.Tune.BonusComplete);

                return;
            }

            // With time remaining, no lives left means game over. With lives left, the level is
            // complete and the tally is prepared.
            if (timeRemaining > 0)
            {
                if (lives == 0)
                {
                    game.audioManager.PlayTune(AudioManager.Tune.GameOver);

                    foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                    {
                        gamer.Presence.PresenceMode = GamerPresenceMode.GameOver;
                    }
                }
                else
                {
                    game.audioManager.PlayTune(AudioManager.Tune.LevelComplete);

                    stage = Stage.None;
                    
                    foreach (SignedInGamer gamer in Gamer.SignedInGamers)
                    {
                        gamer.Presence.PresenceMode = GamerPresenceMode.OnARoll;
                    }

                    // Each slot matches its Stage value, so scores[7] is the Armour row. It counts
                    // lives beyond the current one, so 3 lives give (3 - 1) * 250 = 500.
                    scores[1] = pickupCount * PickupBonus;
                    scores[2] = powerupCount * PowerupBonus;
                    scores[3] = (int)(timeRemaining * TimeBonus);
                    scores[4] = plasma * PlasmaBonus;
                    scores[5] = ammo * AmmoBonus;
                    scores[6] = energy * EnergyBonus;
                    scores[7] = (lives - 1) * LivesBonus;

                    // Displayed values start at zero and are counted up in Update. The scores
                    // array is not cleared, but every slot the tally shows is reassigned just
                    // above.
                    for (int i = 0; i < displayScores.Length; i++)
                    {
                        displayScores[i] = 0;
                    }
                }
            }
            else
            {
                // Running out of time costs a life twice over: in this class's own count and
                // through Player.LoseLife. The local lives value then drives the messages and the
                // game-over check.
                --lives;
                game.audioManager.PlayTune(AudioManager.Tune.GameOver);
                game.gameEngine.Player.LoseLife();
            }
        }

        /// <summary>
        /// Stops the tune and starts game.blacken. From then on, Update waits for any pending save
        /// and for the fade before calling ShutdownComplete.
        /// </summary>
        public void Shutdown()
        {
            game.audioManager.StopTune();
            shuttingDown = true;
            game.blacken.Start();
        }

        public void LoadContent()
        {
            buttonA = game.Content.Load<Texture2D>("Graphics/Buttons/GameA");
            buttonB = game.Content.Load<Texture2D>("Graphics/Buttons/GameB");
            buttonX = game.Content.Load<Texture2D>("Graphics/Buttons/GameX");
            buttonY = game.Content.Load<Texture2D>("Graphics/Buttons/GameY");
        }
        
        public void SetLevel(int zone, int level)
        {
            this.zone = zone;
            this.level = level;
        }

        public void Update(GameTime gameTime)
        {
            if (shuttingDown)
            {
                // While a save started during level selection is pending, the fade is not advanced
                // and ShutdownComplete is held back until storageManager reports SavedPlayer.
                if (saveState == SaveState.Saving)
                {
                    if (game.storageManager.SavedPlayer)
                    {
                        saveState = SaveState.Saved;
                    }
                    else
                    {
                        return;
                    }
                }

                // After the final win, shutdown completes when game.whiten finishes. This method
                // does not advance it.
                if (zone == 4 && level == 1 && game.gameEngine.GunsRemaining == 0)
                {
                    // Completed the game!
                    if (game.whiten.IsComplete)
                    {
                        game.gameState.ShutdownComplete();
                    }
                }
                else
                {
                    game.blacken.Update(gameTime);

                    if (game.blacken.IsComplete)
                    {
                        game.gameState.ShutdownComplete();
                    }
                }
            }
            else
            {
                // Zone 4 ends here without a tally. Level 1 with no guns left moves to the Ending
                // state, and the bonus level returns to the menu two seconds later.
                if (zone == 4 && ((level == 1 && game.gameEngine.GunsRemaining == 0) || level == 99))
                {
                    if (level == 1)
                    {
                        // Completed the game
                        game.gameState.SetState(GameState.State.Ending);
                    }
                    else
                    {
                        // Completed the bonus game
                        if (!stageTickSet)
                        {
                            // 20,000,000 ticks is two seconds. Startup cleared stageTickSet, so
                            // the deadline is set once, on the first Update.
                            stageTick = gameTime.TotalGameTime.Ticks + 20000000;
                            stageTickSet = true;
                        }
                        if (stageTickSet)
                        {
                            if (gameTime.TotalGameTime.Ticks >= stageTick)
                            {
                                game.gameState.SetState(GameState.State.Menu);
                            }
                        }
                    }

                    return;
                }

                if (game.inputManager.IsButtonPressed(Buttons.A) || game.inputManager.IsKeyPressed(Keys.Enter))
                {
                    // Skipping makes every row show its final value. Bonuses are added only for
                    // stages after the current one, because each stage's bonus was already added
                    // when stage advanced to it. At stage Time (3) this adds scores[4] through
                    // scores[7]; at None it adds all seven.
                    if (stage < Stage.Finish)
                    {
                        for (int i = 0; i < displayScores.Length; i++)
                        {
                            displayScores[i] = scores[i];
                        }

                        for (int i = (int)stage + 1; i < (int)Stage.Finish; i++)
                        {
                            game.gameEngine.Player.AddBonus(scores[i]);
                        }

                        stage = Stage.Finish;
                    }
                    else if (zone == -1 || lives == 0)
                    {
                        // Game over
                        game.menuScreen.SetMenuState(MenuScreen.MenuState.EnterHighscore);

                        game.gameState.SetState(GameState.State.Menu);
                    }
                    else
                    {
                        int nextZone = zone;
                        int nextLevel = level;

                        // When time has run out on a normal level, nextZone and nextLevel keep
                        // their current values, so the same level is started again.
                        if (timeRemaining > 0 || level == 99)
                        {
                            // Levels 0 to NumberOfMaps are the numbered maps. After the last one
                            // comes the bonus map if the zone has one; otherwise the next zone at
                            // level 0, but only while zone is below 5. A level above NumberOfMaps
                            // can only be 99 here, so finishing the bonus moves on to the next
                            // zone.
                            if (level < game.zoneData[zone].NumberOfMaps)
                            {
                                nextLevel = level + 1;
                            }
                            else if (level == game.zoneData[zone].NumberOfMaps)
                            {
                                if (game.zoneData[zone].BonusMap != null)
                                {
                                    // Bonus time!
                                    nextLevel = 99;
                                }
                                else if (zone < 5)
                                {
                                    nextZone = zone + 1;
                                    nextLevel = 0;
                                }
                            }
                            else
                            {
                                nextZone = zone + 1;
                                nextLevel = 0;

                                // Only this path unlocks the next zone in player data. A save
                                // starts when storage is enabled, and saveState then makes Draw
                                // show its progress and makes the shutdown wait for it.
                                if (!game.storageManager.PlayerData.zonesAvailable[nextZone])
                                {
                                    game.storageManager.PlayerData.zonesAvailable[nextZone] = true;
                                    if (game.storageManager.StorageEnabled)
                                    {
                                        game.storageManager.SavePlayer(game.PlayerIndex);
                                        saveState = SaveState.Saving;
                                    }
                                }
                            }
                        }

                        game.levelStart.SetLevel(nextZone, nextLevel);
                        game.gameState.SetState(GameState.State.Start);
                    }
                }
            }

            // Every outcome except a completed level with time and lives left gets the shorter
            // frame.
            if (lives == 0 || level == 99 || timeRemaining <= 0 || zone == -1)
            {
                totalt = 6;
            }
            else
            {
                totalt = 10;
            }

            // At two Update calls per row, growing from 2 to 10 rows takes 16 calls.
            if (t < totalt)
            {
                ++slower;

                if (slower == 2)
                {
                    t++;
                    slower = 0;
                }
            }
            else
            {
                // Work out score increments
                if (displayScores[(int)stage] < scores[(int)stage])
                {
                    // Each step is smaller than the remaining gap, so the count lands exactly on
                    // the score. For 500, it adds 111 twice to reach 222, then 11 at a time until
                    // the gap drops to 91, then 1 at a time.
                    int delta = scores[(int)stage] - displayScores[(int)stage];

                    if (delta > 300)
                    {
                        displayScores[(int)stage] += 111;
                    }
                    else if (delta > 100)
                    {
                        displayScores[(int)stage] += 11;
                    }
                    else
                    {
                        displayScores[(int)stage] += 1;
                    }

                    // plinkAlt cycles through 0, 1 and 2, so the plink plays on every third
                    // increment.
                    if (plinkAlt == 2)
                    {
                        game.audioManager.PlaySound(AudioManager.Sound.Plink);
                        plinkAlt = 0;
                    }
                    else
                    {
                        plinkAlt++;
                    }
                }

                // This also runs while stage is None, whose slot is zero on both sides. That way
                // the first real row appears after the same pause as the others.
                if (displayScores[(int)stage] == scores[(int)stage] && stage < Stage.Finish)
                {
                    if (!stageTickSet)
                    {
                        // For Armour the wait is measured from tick 0, which passes once the game
                        // has run half a second. After the last row, then, in practice only the
                        // tune check delays Finish.
                        if (stage == Stage.Armour)
                        {
                            stageTick = 0;
                        }
                        else
                        {
                            stageTick = gameTime.TotalGameTime.Ticks;
                        }
                        stageTickSet = true;
                    }
                    if (stageTickSet)
                    {
                        // The next row waits both for the 0.5-second pause and for the playing
                        // tune to stop, such as the level-complete tune started in Startup.
                        if (gameTime.TotalGameTime.Ticks > stageTick + StageTime && !game.audioManager.IsTunePlaying())
                        {
                            stage++;

                            // Adding the bonus when its row appears is what the skip path relies
                            // on to avoid adding it twice.
                            if (stage < Stage.Finish)
                            {
                                game.gameEngine.Player.AddBonus(scores[(int)stage]);
                            }

                            if (stage == Stage.Pickups)
                            {
                                game.audioManager.PlaySound(AudioManager.Sound.Pickup);
                            }
                            else if (stage == Stage.Powerups)
                            {
                                game.audioManager.PlaySound(AudioManager.Sound.Pickup2);
                            }
                            else if (stage == Stage.Time)
                            {
                                game.audioManager.PlaySound(AudioManager.Sound.TimeAlarm);
                            }
                            else if (stage == Stage.PlasmaLaser)
                            {
                                game.audioManager.PlaySound(AudioManager.Sound.Fire);
                            }
                            else if (stage == Stage.BasicLaser)
                            {
                                game.audioManager.PlaySound(AudioManager.Sound.Fire);
                            }
                            else if (stage == Stage.Energy)
                            {
                                game.audioManager.PlaySound(AudioManager.Sound.Explo);
                            }
                            else if (stage == Stage.Armour)
                            {
                                game.audioManager.PlaySound(AudioManager.Sound.Teleport);
                            }

                            // Cleared so that the next stage records its own finish time.
                            stageTickSet = false;
                        }
                    }
                }
            }

            // The panel is updated only for the tally outcome.
            if (totalt == 10)
            {
                game.panel.Update(gameTime);
            }
        }
        
        /// <summary>
        /// Draws one row's value right-aligned at x 544. It is yellow while still counting up and
        /// green once it matches its score. The y argument is in the half-scale units Draw uses, so
        /// it is doubled here.
        /// </summary>
        private void DrawScore(Stage stage, int y)
        {
            Color color;

            if (displayScores[(int)stage] < scores[(int)stage])
            {
                color = Color.Yellow;
            }
            else
            {
                color = Color.Green;
            }

            game.textRenderer.DrawText(color, 544, y * 2, displayScores[(int)stage].ToString(), TextRenderer.Align.Right);
        }

        public void Draw(GameTime gameTime)
        {
            GraphicsDeviceManager graphics = game.graphics;
            SpriteBatch spriteBatch = game.spriteBatch;

            graphics.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();

            // The game view is drawn first, then the frame and text over it, and finally the panel
            // and the fades.
            game.gameEngine.DrawGame(gameTime);

            // A zone 4 screen with lives left draws no frame or text.
            if (zone != 4 || lives == 0)
            {
                // The bottom edge stays at (14 - t) * 32 + t * 32 = 448 while the top rises. At t
                // = 2 the frame spans y 384 to 448; at t = 10 it spans 128 to 448.
                game.frameRenderer.DrawFrame(new Rectangle(224, (14 - t) * 32, 416, t * 32));

                // Text waits until the frame has reached full height.
                if (t == totalt)
                {
                    if (zone == -1)
                    {
                        game.textRenderer.DrawText(Color.Green, 148 * 2, 160 * 2, "MISSION ABORTED - ALLUM IS DOOMED!", TextRenderer.Align.Left);
                        game.textRenderer.DrawText(Color.Green, 200 * 2, 172 * 2, "GAME OVER", TextRenderer.Align.Left);
                    }
                    else if (timeRemaining <= 0 && level != 99)
                    {
                        if (lives > 0)
                        {
                            game.textRenderer.DrawText(Color.Green, 148 * 2, 160 * 2, "ARMOUR LAYER IRRADIATED - RESTART!", TextRenderer.Align.Left);
                        }
                        else
                        {
                            game.textRenderer.DrawText(Color.Green, 148 * 2, 160 * 2, "CRAFT IRRADIATED - ALLUM IS DOOMED!", TextRenderer.Align.Left);

                            // Game over
                            game.textRenderer.DrawText(Color.Green, 200 * 2, 172 * 2, "GAME OVER", TextRenderer.Align.Left);
                        }
                    }
                    else if (level == 99)
                    {
                        game.textRenderer.DrawText(Color.Green, 172 * 2, 152 * 2, "BONUS LEVEL COMPLETE!", TextRenderer.Align.Left);
                        // The passcode shown is for the next zone. It is labelled zone + 2 and
                        // read from passwords[zone + 1].
                        game.textRenderer.DrawText(Color.Green, 170 * 2, 162 * 2, "PASSCODE FOR ZONE " + (zone + 2) + " IS ", TextRenderer.Align.Left);

                        for (int i = 0; i < game.passwords[zone + 1].Length; i++)
                        {
                            Texture2D image;

                            // Only A, X and Y are mapped to button images. Any other character
                            // throws.
                            switch (game.passwords[zone + 1][i])
                            {
                                case 'A':
                                    image = buttonA;
                                    break;
                                case 'X':
                                    image = buttonX;
                                    break;
                                case 'Y':
                                    image = buttonY;
                                    break;
                                default:
                                    throw new Exception("Unrecognised letter");
                            }

                            // Icons start at x 328 and are spaced by buttonA's width plus 4
                            // pixels, whichever image is drawn.
                            spriteBatch.Draw(
                                image,
                                new Vector2(164 * 2 + i * (buttonA.Width + 4), 172 * 2),
                                Color.White);
                        }
                    }
                    else if (lives == 0)
                    {
                        game.textRenderer.DrawText(Color.Green, 148 * 2, 160 * 2, "CRAFT DESTROYED - ALLUM IS DOOMED!", TextRenderer.Align.Left);

                        // Game over
                        game.textRenderer.DrawText(Color.Green, 200 * 2, 172 * 2, "GAME OVER", TextRenderer.Align.Left);
                    }
                    else
                    {
                        // y is in half-scale units and is doubled when drawn. Rows appear one at a
                        // time as stage reaches them: the first 20 units below the heading, then
                        // each 12 below the last.
                        int y = 84;

                        game.textRenderer.DrawText(Color.Yellow, 160 * 2, y * 2, "GOOD JOB. CONGRATULATIONS!", TextRenderer.Align.Left);

                        if (stage >= Stage.Pickups)
                        {
                            y += 20;
                            game.textRenderer.DrawText(Color.Green, 160 * 2, y * 2, "PICKUPS BONUS........", TextRenderer.Align.Left);
                            
                            DrawScore(Stage.Pickups, y);
                        }

                        if (stage >= Stage.Powerups)
                        {
                            y += 12;
                            game.textRenderer.DrawText(Color.Green, 160 * 2, y * 2, "POWERUPS BONUS.......", TextRenderer.Align.Left);

                            DrawScore(Stage.Powerups, y);
                        }

                        if (stage >= Stage.Time)
                        {
                            y += 12;
                            game.textRenderer.DrawText(Color.Green, 160 * 2, y * 2, "TIME BONUS...........", TextRenderer.Align.Left);

                            DrawScore(Stage.Time, y);
                        }

                        if (stage >= Stage.PlasmaLaser)
                        {
                            y += 12;
                            game.textRenderer.DrawText(Color.Green, 160 * 2, y * 2, "PLASMA LASER BONUS...", TextRenderer.Align.Left);

                            DrawScore(Stage.PlasmaLaser, y);
                        }

                        if (stage >= Stage.BasicLaser)
                        {
                            y += 12;
                            game.textRenderer.DrawText(Color.Green, 160 * 2, y * 2, "BASIC LASER BONUS....", TextRenderer.Align.Left);

                            DrawScore(Stage.BasicLaser, y);
                        }

                        if (stage >= Stage.Energy)
                        {
                            y += 12;
                            game.textRenderer.DrawText(Color.Green, 160 * 2, y * 2, "ENERGY BONUS.........", TextRenderer.Align.Left);

                            DrawScore(Stage.Energy, y);
                        }

                        if (stage >= Stage.Armour)
                        {
                            y += 12;
                            game.textRenderer.DrawText(Color.Green, 160 * 2, y * 2, "ARMOUR BONUS.........", TextRenderer.Align.Left);

                            DrawScore(Stage.Armour, y);
                        }
                    }

                    // Once the tally is over, the footer shows the save state: a continue prompt,
                    // a wait message while saving, or a confirmation.
                    if (stage >= Stage.Finish)
                    {
                        switch (saveState)
                        {
                            case SaveState.None:
                                // The text is centred at 43/64 of the viewport width, which is 860
                                // on a 1280-wide viewport. The A icon is drawn 35 pixels left of
                                // that and 4 pixels higher than the text, in the space the prompt
                                // leaves for it.
                                game.textRenderer.DrawText(Color.Yellow, (game.graphics.GraphicsDevice.Viewport.Width * 43) / 64, game.graphics.GraphicsDevice.Viewport.Height - 128, "PRESS     TO CONTINUE", TextRenderer.Align.Centre);
                                spriteBatch.Draw(buttonA, new Vector2(((game.graphics.GraphicsDevice.Viewport.Width * 43) / 64) - 24 - 11, game.graphics.GraphicsDevice.Viewport.Height - 128 + 7 - 11), Color.White);
                                break;
                            case SaveState.Saving:
                                game.textRenderer.DrawText(Color.Yellow, (game.graphics.GraphicsDevice.Viewport.Width * 43) / 64, game.graphics.GraphicsDevice.Viewport.Height - 128, "SAVING... PLEASE WAIT", TextRenderer.Align.Centre);
                                break;
                            case SaveState.Saved:
                                game.textRenderer.DrawText(Color.Yellow, (game.graphics.GraphicsDevice.Viewport.Width * 43) / 64, game.graphics.GraphicsDevice.Viewport.Height - 128, "SAVED SUCCESSFULLY", TextRenderer.Align.Centre);
                                break;
                        }
                    }
                    else
                    {
                        game.textRenderer.DrawText(Color.Yellow, (game.graphics.GraphicsDevice.Viewport.Width * 43) / 64, game.graphics.GraphicsDevice.Viewport.Height - 128, "PRESS     TO SKIP", TextRenderer.Align.Centre);
                        // Same placement as the continue prompt, but only 19 pixels left of centre
                        // to suit the shorter text.
                        spriteBatch.Draw(buttonA, new Vector2(((game.graphics.GraphicsDevice.Viewport.Width * 43) / 64) - 8 - 11, game.graphics.GraphicsDevice.Viewport.Height - 128 + 7 - 11), Color.White);
                    }
                }
            }

            game.panel.Draw(gameTime);

            // game.whiten is drawn every frame. The blacken overlay is drawn only after Shutdown
            // has run.
            game.whiten.Draw(gameTime);

            if (shuttingDown)
            {
                game.blacken.Draw(gameTime);
            }

            spriteBatch.End();
        }
    }
}
