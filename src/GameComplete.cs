/*
 * Runs the end-of-game sequence: Startup starts the end music and resets the state, LoadContent
 * loads the pictures, Update advances two clocks every frame, and Draw renders whichever screen is
 * current. Screens 1 to 5 each show a picture with a timed animation and a caption, and they
 * cycle. After one full cycle, pressing A or Enter opens a congratulations text page (screen 7),
 * and a further press switches to the menu for high score entry. Shutdown starts the blacken fade,
 * after which Update only advances the fade until it completes and then notifies gameState.
 */
namespace Inferno
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Audio;
	using Microsoft.Xna.Framework.Content;
	using Microsoft.Xna.Framework.GamerServices;
	using Microsoft.Xna.Framework.Graphics;
	using Microsoft.Xna.Framework.Input;
	using Microsoft.Xna.Framework.Storage;

	public class GameComplete
	{
		/// <summary>
		/// GameTime ticks are 100 ns each, so 70,000,000 ticks is 7 seconds per picture.
		/// </summary>
		private const long ScreenFrameRate = 70000000;

		/// <summary>
		/// 1,250,000 ticks is 0.125 s, the period at which the screen 1 animation toggles between
		/// its two frames.
		/// </summary>
		private const long Anim1FrameRate = 1250000;

		/// <summary>
		/// subScreen advances every 0.125 s, so it counts eighths of a second since the current
		/// picture began; for example, 24 steps is 3 s.
		/// </summary>
		private const long SubScreenFrameRate = 1250000;

		/// <summary>
		/// Indexed directly by screen number 1 to 5; slot 0 is never loaded.
		/// </summary>
		private Texture2D[] endPics;

		private Texture2D buttonA;

		private int screen;

		private int subScreen;

		private long screenTickStart;

		private bool screenTickStartSet;

		private long subScreenTickStart;

		private bool subScreenTickStartSet;

		/// <summary>
		/// Set when the screens wrap from 5 back to 1; it gates both the continue prompt in Draw
		/// and the button check in Update.
		/// </summary>
		private bool hasLooped;

		private bool shuttingDown;

		private GameMain game;

		public GameComplete(GameMain game)
		{
			this.game = game;
			this.endPics = new Texture2D[6];
		}

		public void Startup()
		{
			this.game.audioManager.PlayTune(AudioManager.Tune.EndMusic);
			this.screen = 1;
			this.screenTickStartSet = false;
			this.subScreen = 0;
			this.subScreenTickStartSet = false;
			this.hasLooped = false;
			this.shuttingDown = false;
			foreach (SignedInGamer gamer in Gamer.SignedInGamers)
			{
				gamer.Presence.PresenceMode = GamerPresenceMode.WonTheGame;
			}
		}

		public void Shutdown()
		{
			this.game.audioManager.StopTune();
			this.game.blacken.Start();
			this.shuttingDown = true;
		}

		public void LoadContent()
		{
			this.buttonA = this.game.Content.Load<Texture2D>("Graphics/Buttons/GameA");
			this.endPics[1] = this.game.Content.Load<Texture2D>("Graphics/EndPic1");
			this.endPics[2] = this.game.Content.Load<Texture2D>("Graphics/EndPic2");
			this.endPics[3] = this.game.Content.Load<Texture2D>("Graphics/EndPic3");
			this.endPics[4] = this.game.Content.Load<Texture2D>("Graphics/EndPic4");
			this.endPics[5] = this.game.Content.Load<Texture2D>("Graphics/EndPic5");
		}

		public void Update(GameTime gameTime)
		{
			if (this.shuttingDown)
			{
				this.game.blacken.Update(gameTime);
				if (this.game.blacken.IsComplete)
				{
					this.game.gameState.ShutdownComplete();
				}
			}
			else
			{
				this.game.whiten.UpdateDown(gameTime);
				// The first Update after Startup anchors the screen clock to the current game
				// time.
				if (!this.screenTickStartSet)
				{
					this.screenTickStart = gameTime.TotalGameTime.Ticks;
					this.screenTickStartSet = true;
				}
				if (this.screenTickStartSet)
				{
					if (gameTime.TotalGameTime.Ticks >= this.screenTickStart + ScreenFrameRate)
					{
						bool changeScreen = false;
						// Screen 5 waits for twice the interval, i.e. 14 s, before wrapping back
						// to screen 1.
						if (this.screen == 5)
						{
							if (gameTime.TotalGameTime.Ticks >= this.screenTickStart + 2 * ScreenFrameRate)
							{
								changeScreen = true;
							}
						}
						else
						{
							changeScreen = true;
						}
						if (changeScreen)
						{
							this.screen++;
							if (this.screen == 6)
							{
								this.screen = 1;
								this.hasLooped = true;
							}
							// The sub-screen clock is reset together with subScreen, so each
							// picture's animation starts from its first step.
							this.screenTickStart = gameTime.TotalGameTime.Ticks;
							this.subScreen = 0;
							this.subScreenTickStart = gameTime.TotalGameTime.Ticks;
						}
					}
				}
				if (!this.subScreenTickStartSet)
				{
					this.subScreenTickStart = gameTime.TotalGameTime.Ticks;
					this.subScreenTickStartSet = true;
				}
				if (this.subScreenTickStartSet)
				{
					if (gameTime.TotalGameTime.Ticks >= this.subScreenTickStart + SubScreenFrameRate)
					{
						this.subScreen++;
						this.subScreenTickStart = gameTime.TotalGameTime.Ticks;
					}
				}
				if (this.hasLooped)
				{
					if (this.game.inputManager.IsButtonPressed(Buttons.A) || this.game.inputManager.IsKeyPressed(Keys.Enter))
					{
						// The first press jumps to the text page, and a later press leaves for the
						// high score menu.
						if (this.screen < 7)
						{
							this.screen = 7;
						}
						else
						{
							this.game.menuScreen.SetMenuState(MenuScreen.MenuState.EnterHighscore);
							this.game.gameState.SetState(GameState.State.Menu);
						}
					}
				}
			}
		}

		public void Draw(GameTime gameTime)
		{
			GraphicsDeviceManager graphics = this.game.graphics;
			SpriteBatch spriteBatch = this.game.spriteBatch;
			int yStart = 140;
			int textHeight = 120;
			graphics.GraphicsDevice.Clear(Color.Black);
			spriteBatch.Begin();
			if (this.screen < 7)
			{
				// Centres the picture horizontally; y comes out as 2 * (120 - 50) = 140.
				int x = (graphics.GraphicsDevice.Viewport.Width - this.endPics[this.screen].Width) / 2;
				int y = 2 * (textHeight - 50);
				Color color = Color.Green;
				spriteBatch.Draw(this.endPics[this.screen], new Vector2(x, y), Color.White);
				switch (this.screen)
				{
				case 1:
					{
						Rectangle src;
						Texture2D texture;
						if (this.subScreen < 24)
						{
							// For the first 24 steps (3 s), the frame alternates between 0 and 1
							// every 0.125 s using absolute game time; after that it holds frame 1.
							texture = game.tileManager.GetEndAnim1Texture((int)((gameTime.TotalGameTime.Ticks / Anim1FrameRate) % 2), out src);
						}
						else
						{
							texture = game.tileManager.GetEndAnim1Texture(1, out src);
						}
						spriteBatch.Draw(texture, new Vector2(x + 96, y + 40), src, Color.White);
						game.textRenderer.DrawText(
							color,
							graphics.GraphicsDevice.Viewport.Width / 2,
							yStart * 2,
							"AFTER THE CRISIS, AN EERIE SILENCE.",
							TextRenderer.Align.Centre);
						break;
					}

				case 2:
					{
						Rectangle src;
						Texture2D texture;
						// Steps 9 to 18 map to frames 1 to 10 via subScreen - 8, i.e. roughly 1.1
						// s to 2.4 s into the picture; outside that window this layer is not
						// drawn.
						if (this.subScreen > 8 && this.subScreen < 19)
						{
							texture = game.tileManager.GetEndAnim2Texture(this.subScreen - 8, out src);
							spriteBatch.Draw(texture, new Vector2(x + 64, y), src, Color.White);
						}
						// This layer is drawn on every step of screen 2 and alternates frames 0
						// and 1 on each sub-screen step.
						texture = game.tileManager.GetEndAnim2aTexture(this.subScreen % 2, out src);
						spriteBatch.Draw(texture, new Vector2(x + 64, y + 86), src, Color.White);
						game.textRenderer.DrawText(
							color,
							graphics.GraphicsDevice.Viewport.Width / 2,
							yStart * 2,
							"SUDDENLY A HUGE EXPLOSION ENGULFS THE PLANT.",
							TextRenderer.Align.Centre);
						break;
					}

				case 3:
					{
						Rectangle src;
						Texture2D texture;
						// Steps 7 to 17 map to frames 1 to 11 via subScreen - 6.
						if (this.subScreen > 6 && this.subScreen < 18)
						{
							texture = game.tileManager.GetEndAnim3Texture(this.subScreen - 6, out src);
							spriteBatch.Draw(texture, new Vector2(x + 64, y + 32), src, Color.White);
						}
						game.textRenderer.DrawText(
							color,
							graphics.GraphicsDevice.Viewport.Width / 2,
							yStart * 2,
							"A BRIGHT STREAK OF LIGHT FLIES OUTWARDS.....",
							TextRenderer.Align.Centre);
						break;
					}

				case 4:
					{
						Rectangle src;
						Texture2D texture;
						// Steps 7 to 15 map to frames 1 to 9 via subScreen - 6.
						if (this.subScreen > 6 && this.subScreen < 16)
						{
							texture = game.tileManager.GetEndAnim4Texture(this.subScreen - 6, out src);
							spriteBatch.Draw(texture, new Vector2(x + 64, y + 32), src, Color.White);
						}
						game.textRenderer.DrawText(
							color,
							graphics.GraphicsDevice.Viewport.Width / 2,
							yStart * 2,
							"...AND TOWARDS THE STARS IN THE DEPTHS OF SPACE.",
							TextRenderer.Align.Centre);
						break;
					}

				case 5:
					game.textRenderer.DrawText(
						color,
						graphics.GraphicsDevice.Viewport.Width / 2,
						yStart * 2,
						"ALLUM IS ONCE AGAIN SAFE, WELL DONE!",
						TextRenderer.Align.Centre);
					break;
				}
				if (this.hasLooped)
				{
					game.textRenderer.DrawText(
						Color.Yellow,
						this.game.graphics.GraphicsDevice.Viewport.Width / 2,
						this.game.graphics.GraphicsDevice.Viewport.Height - 160,
						"PRESS     TO CONTINUE",
						TextRenderer.Align.Centre);
					// The button texture is drawn over the blank gap in the prompt text.
					spriteBatch.Draw(
						this.buttonA,
						new Vector2(
							this.game.graphics.GraphicsDevice.Viewport.Width / 2 - 24 - 11,
							this.game.graphics.GraphicsDevice.Viewport.Height - 160 + 7 - 11),
						Color.White);
				}
			}
			else
			{
				// Each DrawText below assigns yStart, so positions accumulate: the title is at 80,
				// the first body line at 120, then lines are 16 apart, with 24 or 32 between
				// paragraphs.
				textHeight = 40;
				yStart = 80;
				game.frameRenderer.DrawFrame(
					new Rectangle(
						32,
						32,
						576,
						448));
				game.textRenderer.DrawText(
					Color.Yellow,
					88,
					yStart,
					"            WELL DONE AND CONGRATULATIONS!",
					TextRenderer.Align.Left);
				Color green = Color.Green;
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + textHeight,
					"SO, THAT WAS THE REASON FOR THE FREAK ENERGY SURGE. THE",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + 16,
					"ACCIDENT WAS CAUSED BY AN ALIEN BEING, WHO WAS FEEDING",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + 16,
					"FROM THE RADIOACTIVE POWER SOURCE AND EMBEDDED ITSELF",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + 16,
					"IN THE CENTRAL CORE.",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + 16,
					"WITH THE LACK OF RADIOACTIVITY AND THE RAPID LOSS OF",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + 16,
					"HEAT, IT SEEMS IT WASN'T VERY HAPPY!",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + 24,
					"YOU BANISHED THE ALIEN TO THE DEPTHS OF SPACE!",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + 24,
					"WITH YOUR SHARP SHOOTING, AND SUPERB SKILLS YOU'VE SAVED",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + 16,
					"ALLUM FROM NEAR DESTRUCTION! OUR BEST ENGINEERS AND",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + 16,
					"SCIENTISTS WILL NOW BE SENT IN TO REBUILD THE PLANT,",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + 16,
					"WHICH WILL RETURN TO USE ONCE THE RADIOACTIVITY LEVELS",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					green,
					88,
					yStart = yStart + 16,
					"HAVE DROPPED.",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					Color.Yellow,
					88,
					yStart = yStart + 32,
					"TVOD-1 IS AGAIN PEACEFUL - AND ALLUM IS ONCE AGAIN SAFE.",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					Color.Yellow,
					88,
					yStart = yStart + 32,
					"          THANK YOU - YOU ARE A TRUE HERO.",
					TextRenderer.Align.Left);
				game.textRenderer.DrawText(
					Color.Yellow,
					this.game.graphics.GraphicsDevice.Viewport.Width / 2,
					this.game.graphics.GraphicsDevice.Viewport.Height - 96,
					"PRESS     TO CONTINUE",
					TextRenderer.Align.Centre);
				spriteBatch.Draw(
					this.buttonA,
					new Vector2(
						this.game.graphics.GraphicsDevice.Viewport.Width / 2 - 24 - 11,
						this.game.graphics.GraphicsDevice.Viewport.Height - 96 + 7 - 11),
					Color.White);
			}
			// The whiten overlay is drawn over every screen, and blacken goes on top of it during
			// shutdown, both inside the same sprite batch before End.
			game.whiten.Draw(gameTime);
			if (this.shuttingDown)
			{
				game.blacken.Draw(gameTime);
			}
			spriteBatch.End();
		}
	}
}
