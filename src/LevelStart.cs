/*
 * Runs the screen shown before a level: the paged intro story of a zone at level 0, the descriptor
 * of the chosen map with a get-ready prompt, or, in trial mode for zones other than 0, a purchase
 * offer. SetLevel chooses zone and level, Startup resets state and music, then Update and Draw
 * alternate each frame. Update reads nextLineIndex, which Draw recomputes, to learn whether more
 * story pages remain. A frame grows from a small box to its final size before any text appears,
 * and Shutdown fades the screen out through the shared Blacken before the game state is told the
 * screen is done.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;

namespace Inferno
{
    public class LevelStart
    {
        /// <summary>
        /// Vertical spacing of body text in pixels; Draw also uses it as the frame's height in
        /// 32-pixel units.
        /// </summary>
        private const int LineHeight = 16;

        private GameMain game;

        /// <summary>
        /// Indexed by zone, except that Startup uses index 5 when zone is 4 and level is 99.
        /// </summary>
        private AudioManager.Tune[] tunes =
        {
            AudioManager.Tune.Zone1Intro,
            AudioManager.Tune.Zone2Intro,
            AudioManager.Tune.Zone3Intro,
            AudioManager.Tune.Zone3Intro,
            AudioManager.Tune.Zone4Intro,
            AudioManager.Tune.Zone5Intro
        };

        private Texture2D buttonA;
        private Texture2D buttonB;

        /// <summary>
        /// Story pictures chosen in Draw by index; pos holds each one's position in units that Draw
        /// scales by 4 horizontally and 2 vertically.
        /// </summary>
        private Texture2D[] stories;
        private int[,] pos = new int[,]
        {
            { 30, 88 },
            { 100, 80 },
            { 98, 76 },
            { 26, 88 },
            { 0, 0 },
            { 100, 88 }
        };
        private string[] trialText;

        private int zone;
        private int level;
        private int lineIndex;
        /// <summary>
        /// Start of the next story page found by the last Draw, or -1 when the page shown is the
        /// last one.
        /// </summary>
        private int nextLineIndex;
        /// <summary>
        /// Frame inset in 32-pixel steps; counts down from 7, and content is drawn only when it
        /// equals the target for the current screen.
        /// </summary>
        private int t;
        /// <summary>
        /// Counts Update calls so t drops by one every second call.
        /// </summary>
        private int slower;
        private bool shuttingDown;
        private bool purchasing;
        private bool trialMode;

        public LevelStart(GameMain game)
        {
            this.game = game;
            this.stories = new Texture2D[6];
        }

        public void Startup()
        {
            lineIndex = 0;
            nextLineIndex = -1;

            // Zone 0 always gets its music; other zones only outside trial mode, since they will
            // show the purchase offer instead.
            if (zone == 0 || game.TrialModeDisabled || !Guide.IsTrialMode)
            {
                if (zone == 4 && level == 99)
                {
                    game.audioManager.PlayTune(tunes[5]);
                }
                else
                {
                    game.audioManager.PlayTune(tunes[zone]);
                }
            }
            else
            {
                game.audioManager.StopTune();
            }
            t = 7;
            slower = 0;
            shuttingDown = false;
            purchasing = false;

            // Fixed here for the whole screen, whereas Update and Draw also consult
            // Guide.IsTrialMode and the purchase state on every frame.
            trialMode = (!game.TrialModeDisabled && Guide.IsTrialMode && zone != 0);

            // Change the presence mode of each signed-in gamer
            foreach (SignedInGamer gamer in Gamer.SignedInGamers)
            {
                gamer.Presence.PresenceMode = GamerPresenceMode.StartingGame;
            }
        }

        public void Shutdown()
        {
            // Rewinds the fade; Update and Draw drive it from here on.
            game.blacken.Start();
            this.shuttingDown = true;
        }

        public void LoadContent()
        {
            this.buttonA = game.Content.Load<Texture2D>("Graphics/Buttons/GameA");
            this.buttonB = game.Content.Load<Texture2D>("Graphics/Buttons/GameB");

            this.stories[0] = game.Content.Load<Texture2D>("Graphics/Story_0");
            this.stories[1] = game.Content.Load<Texture2D>("Graphics/Story_1");
            this.stories[2] = game.Content.Load<Texture2D>("Graphics/Story_2");
            this.stories[3] = game.Content.Load<Texture2D>("Graphics/Story_3");
            this.stories[4] = game.Content.Load<Texture2D>("Graphics/Story_3");
            this.stories[5] = game.Content.Load<Texture2D>("Graphics/Story_4");

            Stream stream = TitleContainer.OpenStream("Content/Trial.txt");
            TextReader reader = new StreamReader(stream);
            // One entry per line; Draw paints the first as a heading and skips "@" entries.
            this.trialText = reader.ReadToEnd().Split(new char[] { '\n' });
            stream.Close();
        }

        public void SetLevel(int zone, int level)
        {
            // A zone with no intro text goes straight to its first map.
            if (level == 0 && game.zoneData[zone].IntroText == null)
            {
                level = 1;
            }

            this.zone = zone;
            this.level = level;

            // Entering a zone's intro unlocks it for the player, and the save happens only when
            // storage is on. A zone without intro text was moved to level 1 above, so it is not
            // unlocked here.
            if (!game.storageManager.PlayerData.zonesAvailable[zone] && level == 0)
            {
                game.storageManager.PlayerData.zonesAvailable[zone] = true;
                if (game.storageManager.StorageEnabled)
                {
                    game.storageManager.SavePlayer(game.PlayerIndex);
                }
            }
        }

        public void Update(GameTime gameTime)
        {
            // While fading out, input is ignored; the game state is told once the fade reaches its
            // limit.
            if (shuttingDown)
            {
                game.blacken.Update(gameTime);
                if (game.blacken.IsComplete)
                {
                    game.gameState.ShutdownComplete();
                }
            }
            else
            {
                if (purchasing)
                {
                    // Waits until the purchase flow ends, then moves on only if trial mode is
                    // gone.
                    if (!game.purchaseManager.InProgress)
                    {
                        purchasing = false;
                        if (!Guide.IsTrialMode) // Purchase has completed
                        {
                             game.gameState.SetState(GameState.GameStateType.Loading);
                        }
                    }
                }

                if (game.inputManager.IsButtonPressed(Buttons.B) || game.inputManager.IsKeyPressed(Keys.B))
                {
                    // Unlike the A button test below, this one does not exclude zone 0.
                    if (!game.TrialModeDisabled && Guide.IsTrialMode)
                    {                    
                        game.menuScreen.SetMenuState(MenuScreen.MenuState.EnterHighscore);
                        game.gameState.SetState(GameState.GameStateType.Menu);
                    }
                }

                if (game.inputManager.IsButtonPressed(Buttons.A) || game.inputManager.IsKeyPressed(Keys.Enter))
                {
                    // -1 means Draw found no further page marker, so the current page is the last
                    // one.
                    if (nextLineIndex == -1)
                    {
                        if (!game.TrialModeDisabled && Guide.IsTrialMode && zone != 0)
                        {
                            game.purchaseManager.StartPurchase();
                            purchasing = true;
                        }
                        else
                        {
                            // Finishing the intro moves to the descriptor of map 1; resetting t
                            // replays the frame animation toward its new target of 4.
                            if (level == 0)
                            {
                                level++;
                                t = 7;
                            }
                            else
                            {
                                game.gameEngine.SetLevel(zone, level);
                                game.gameState.SetState(GameState.GameStateType.Game);
                            }
                        }
                    }
                    else
                    {
                        // Shows the next story page and replays the frame animation.
                        t = 7;
                        lineIndex = nextLineIndex;
                    }
                }

                int destT; // The lowest frame - then the animation stops
                if (trialMode)
                {
                    destT = 3;
                }
                else
                {
                    if (level == 0)
                    {
                        destT = 1;
                    }
                    else
                    {
                        destT = 4;
                    }
                }
                // t falls once every second Update: from 7 to a target of 4 takes 6 Updates, to 1
                // takes 12.
                if (t > destT)
                {
                    slower++;
                    if (slower == 2)
                    {
                        t -= 1;
                        slower = 0;
                    }
                }
            }
        }

        public void Draw(GameTime gameTime)
        {
            GraphicsDeviceManager graphics = game.graphics;
            SpriteBatch spriteBatch = game.spriteBatch;

            graphics.GraphicsDevice.Clear(Color.Black);
            spriteBatch.Begin();
            // Reset each frame so that only a page marker found below sets it; Update then acts on
            // this value.
            nextLineIndex = -1;

            // Inset t steps of 32 pixels from the top left, with a 20 by 16 grid shrunk by 2 steps
            // per t: t = 7 gives a 192 by 64 box at (224, 224), t = 1 a 576 by 448 box at (32,
            // 32).
            game.frameRenderer.DrawFrame(new Rectangle(t * 32, t * 32, (20 - t * 2) * 32, (LineHeight - t * 2) * 32));

            // The offer also stays up while a purchase runs, even if trialMode is false.
            if (trialMode || game.purchaseManager.InProgress)
            {
                // 3 is the trial target in Update, so the text appears only once the frame has
                // fully grown.
                if (t == 3)
                {
                    int x = 152;
                    int y = 160;
                    for (int i = 0; i < trialText.Length; i++)
                    {
                        // "@" lines are neither drawn nor given space.
                        if (trialText[i] != "@")
                        {
                            Color color;
                            if (i == 0)
                                color = Color.Yellow;
                            else
                                color = Color.Green;

                            game.textRenderer.DrawText(color, x, y, trialText[i], TextRenderer.Align.Left);
                            y += LineHeight;

                            if (i == 0)
                                y += 8; // Gap above heading
                        }
                    }

                    // The spaces in the prompt leave a gap where the button icon is drawn next;
                    // the offsets move the icon into that gap.
                    game.textRenderer.DrawText(Color.Yellow, graphics.GraphicsDevice.Viewport.Width / 2, graphics.GraphicsDevice.Viewport.Height - 192, "PRESS     TO PURCHASE NOW", TextRenderer.Align.Centre);
                    spriteBatch.Draw(this.buttonA, new Vector2(graphics.GraphicsDevice.Viewport.Width / 2 - 40 - 11, graphics.GraphicsDevice.Viewport.Height - 192 + 7 - 11), Color.White);

                    game.textRenderer.DrawText(Color.Yellow, graphics.GraphicsDevice.Viewport.Width / 2, graphics.GraphicsDevice.Viewport.Height - 160, "PRESS     TO EXIT TO THE MAIN MENU", TextRenderer.Align.Centre);
                    spriteBatch.Draw(this.buttonB, new Vector2(graphics.GraphicsDevice.Viewport.Width / 2 - 64 - 22, graphics.GraphicsDevice.Viewport.Height - 160 + 7 - 11), Color.White);
                }
            }
            else
            {
                if (level == 0)
                {
                    if (t == 1)
                    {
                        int x = 84;
                        int y = 84;
                        // Draws from the start of the current page up to the next "+" marker,
                        // which records where the next page starts and stops the loop; with no
                        // marker the page runs to the end of the intro text.
                        for (int i = this.lineIndex; i < game.zoneData[this.zone].IntroText.Length; i++)
                        {
                            if (game.zoneData[this.zone].IntroText[i] != "+")
                            {
                                if (game.zoneData[this.zone].IntroText[i] != "@")
                                {
                                    // The page's first line is its heading.
                                    if (i == this.lineIndex)
                                    {
                                        game.textRenderer.DrawText(Color.Yellow, x, y, game.zoneData[this.zone].IntroText[i], TextRenderer.Align.Left);
                                        y += 32; // Extra line-spacing after first line
                                    }
                                    else
                                    {
                                        game.textRenderer.DrawText(Color.Green, x, y, game.zoneData[this.zone].IntroText[i], TextRenderer.Align.Left);
                                        y += LineHeight;
                                    }
                                }
                            }
                            else
                            {
                                nextLineIndex = i + 1;
                                break;
                            }
                         }

                        int index;
                        // Zone 0 shows picture 1 on its first page and picture 0 on later pages;
                        // every other zone uses the picture one above its number. For zone 1 that
                        // is picture 2 at pos (98, 76), drawn at (392, 152).
                        if (this.zone == 0 && this.lineIndex > 0)
                        {
                            index = 0;
                        }
                        else
                        {
                            index = this.zone + 1;
                        }
                        spriteBatch.Draw(this.stories[index], new Vector2(this.pos[index, 0] * 4, this.pos[index, 1] * 2), Color.White);

                        game.textRenderer.DrawText(Color.Yellow, graphics.GraphicsDevice.Viewport.Width / 2, graphics.GraphicsDevice.Viewport.Height - 96, "PRESS     TO CONTINUE", TextRenderer.Align.Centre);
                        spriteBatch.Draw(this.buttonA, new Vector2(graphics.GraphicsDevice.Viewport.Width / 2 - 24 - 11, graphics.GraphicsDevice.Viewport.Height - 96 + 7 - 11), Color.White);
                    }
                }
                else
                {
                    if (t == 4)
                    {
                        int x = 188;
                        int y = 188;
                        // Descriptor lines of the current map, laid out like the trial text:
                        // heading in yellow, the rest in green, "@" entries skipped.
                        for (int i = 0; i < game.zoneData[this.zone].GetMap(this.level).Descriptor.Length; i++)
                        {
                            if (game.zoneData[this.zone].GetMap(this.level).Descriptor[i] != "@")
                            {
                                Color color;
                                if (i == 0)
                                    color = Color.Yellow;
                                else
                                    color = Color.Green;

                                game.textRenderer.DrawText(color, x, y, game.zoneData[this.zone].GetMap(this.level).Descriptor[i], TextRenderer.Align.Left);
                                y += LineHeight;

                                if (i == 0)
                                    y += 8; // Gap above heading
                            }
                        }
                        game.textRenderer.DrawText(Color.Green, graphics.GraphicsDevice.Viewport.Width / 2, graphics.GraphicsDevice.Viewport.Height - 224 + 8, "GET READY!", TextRenderer.Align.Centre);
                        game.textRenderer.DrawText(Color.Yellow, graphics.GraphicsDevice.Viewport.Width / 2, graphics.GraphicsDevice.Viewport.Height - 192, "PRESS     TO CONTINUE", TextRenderer.Align.Centre);
                        spriteBatch.Draw(this.buttonA, new Vector2(graphics.GraphicsDevice.Viewport.Width / 2 - 24 - 11, graphics.GraphicsDevice.Viewport.Height - 192 + 7 - 11), Color.White);
                    }
                }
            }

            // Drawn last inside the same batch so the fade covers everything above it.
            if (shuttingDown)
            {
                game.blacken.Draw(gameTime);
            }
            spriteBatch.End();
        }
    }
}
