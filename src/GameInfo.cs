using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace Inferno
{
	/// <summary>
	/// Represents each game.
	/// 
	/// It provides two modes. One displays the general information: What the game is, how to play and using the controls.
	/// The other shows the main menu.
	/// </summary>
    public class GameInfo
    {
		/// <summary>
		/// Height of one line of information text
		/// </summary>
        const int LineHeight = 16;

		/// <summary>
		/// Used for time-stepping the blob animation
		/// </summary>
        const long BlobTickLength = TimeSpan.TicksPerSecond / 4;

		/// <summary>
		/// Holds each line of text for the information
		/// </summary>
        string[] gameInfo;
		
		#region States of the information
		/// <summary>
		/// This is which level of information we are viewing:
		/// </summary>
		enum State
		{
			/// <summary>
			/// Title screen with consistent text
			/// </summary>
			GeneralInfo = 1,
			/// <summary>
			/// Title screen with main menu options
			/// </summary>
			MainMenu,
			/// <summary>
			/// Information pertaining to the game keys
			/// </summary>
			GameKeys,
			#region InGameHUD
			/// <summary>
			/// The first panel in which the time, and number of energy units
			/// are displayed.
			/// </summary>
			TimeAndEnergy,
			/// <summary>
			/// The power-ups that have been picked up.
			/// </summary>
			Powerups1,
			/// <summary>
			/// See comment for Powerups1
			/// </summary>
			Powerups2,
			/// <summary>
			/// See comment for Powerups1
			/// </summary>
			Powerups3,
			/// <summary>
			/// See comment for Powerups1
			/// </summary>
			Powerups4,
			/// <summary>
			/// Area of the map, and your score
			/// </summary>
			AreaAndScore,
			/// <summary>
			/// The health bit, with the armour
			/// </summary>
			Armour,
			/// <summary>
			/// Information on the keys that have been collected.
			/// </summary>
			Keys,
			/// <summary>
			/// Information about the on-screen messages, and scrolling text
			/// </summary>
			Text,
			#endregion
			/// <summary>
			/// Hints and Tips
			/// </summary>
			HintsAndTips = 13
		}
		#endregion

		readonly GameMain game;
		/// <summary>
		/// Fade-in stage. Startup sets it to 7 and Update lowers it by one every second update
		/// until it reaches 1. Only at 1 is the text shown and input accepted, so the fade-in takes
		/// 12 updates.
		/// </summary>
		int t;
		/// <summary>
		/// Counts updates between fade-in steps.
		/// </summary>
		int slower;
		
		#region Drawing Variables
		/// <summary>
		/// Index of the first line of the section being shown.
		/// </summary>
		int descY;
		/// <summary>
		/// Index just past the "+" that ends the shown section. Draw sets it and Update reads it.
		/// </summary>
		int endDescY;

		Texture2D panel;
		Texture2D buttonA;
		Texture2D visualBlob;
		Texture2D lineBit;
		Texture2D arrow;
		#endregion
		/// <summary>
		/// Update moves on with state++, so each state must match one "+"-terminated section of the
		/// info file, in enum order.
		/// </summary>
		State state = State.GeneralInfo;
		
		bool shuttingDown;

		/// <summary>
		/// Time the current section started; the blob blink is measured from it.
		/// </summary>
		long blobTickTime;

		/// <summary>
		/// Initialises the class, giving it a reference to the calling class (ie the main game)
		/// so that, for example, the rendering classes, can be accessed.
		/// </summary>
		/// <param name="game">The parent class</param>
        public GameInfo(GameMain game)
        {
            this.game = game;
        }
		
		/// <summary>
		/// Initialises strings.
		/// </summary>
        public void Startup()
        {
			// Load the information from the provided file.
            Stream textFile = TitleContainer.OpenStream(@"Content/GameInfo.txt");
            TextReader reader = new StreamReader(textFile);
            // Lines are compared exactly against "+" and "@", so a marker line must hold only the
            // marker character.
            gameInfo = reader.ReadToEnd().Split('\n');
            textFile.Close();
			
			t = 7;
			slower = 0;
			// A restart always returns to the first section with a fresh fade-in.
			state = State.GeneralInfo;
			descY = 0;
			shuttingDown = false;
		}
		
		/// <summary>
		/// Starts the blacken fade. From then on Update ignores input and only advances the fade
		/// until it reports completion.
		/// </summary>
		public void Shutdown()
		{
			game.blacken.Start();
			shuttingDown = true;
		}
		
		public void LoadContent()
		{
            #region Panel Graphics
			this.panel = game.Content.Load<Texture2D>("Graphics/PanelMock");
			this.visualBlob = game.Content.Load<Texture2D>("Graphics/VisualBlob");
			this.lineBit = game.Content.Load<Texture2D>("Graphics/LineBit");
			this.arrow = game.Content.Load<Texture2D>("Graphics/GameInfoArrow");
            #endregion

            #region Button Representations
			this.buttonA = game.Content.Load<Texture2D>("Graphics/Buttons/GameA");
            #endregion
		}

		
		/// <seealso cref="LoadContent" />
		/// <seealso cref="Draw" />
		public void Update(GameTime gameTime)
		{
			if (shuttingDown)
			{
				game.blacken.Update(gameTime);
				if (game.blacken.IsComplete) game.gameState.ShutdownComplete();
				
				// off to the game state class
			}
			else if (game.inputManager.IsButtonPressed(Buttons.A) || game.inputManager.IsKeyPressed(Keys.Enter))
			{
				// Only respond once the fade-in has finished
				if (t == 1)
				{
					// Detect if the end of the description has been reached.
					if (gameInfo[endDescY] == "@")
					{
						// An "@" line straight after a section's "+" marks the last section, so
						// the press leaves for the menu.
						game.gameState.SetState(GameState.GameStateType.Menu);
					}
					else
					{
						descY = endDescY;
						state++;
						// Restarting the blink clock makes each section open on lime green.
						blobTickTime = gameTime.TotalGameTime.Ticks;
					}
				}
			}

			if (t > 1)
			{
				slower++;
				if (slower == 2 /* TransparentTransitionSpeed */)
				{
					t--;
					slower = 0;
				}
			}
		}

        /// <summary>
        /// Tiles lineBit along a horizontal or vertical line. The end bound is exclusive and steps
        /// are whole bits, so lengths round up to whole bits. Diagonals throw.
        /// </summary>
        void DrawLine(Vector2 start, Vector2 end, Color color)
        {
            if (start.X == end.X)
            {
                float top, bottom;

                if (start.Y < end.Y)
                {
                    top = start.Y;
                    bottom = end.Y;
                }
                else
                {
                    // Going upward, tiling starts one bit above the end point and stops before the
                    // start point.
                    top = end.Y - lineBit.Height;
                    bottom = start.Y;
                }

                for (float i = top; i < bottom; i += lineBit.Height)
                {
                    game.spriteBatch.Draw(lineBit, new Vector2(start.X, i), color);
                }
            }
            else if (start.Y == end.Y)
            {
                float left, right;

                if (start.X < end.X)
                {
                    left = start.X;
                    right = end.X;
                }
                else
                {
                    left = end.X;
                    right = start.X;
                }

                for (float i = left; i < right; i += lineBit.Width)
                {
                    game.spriteBatch.Draw(lineBit, new Vector2(i, start.Y), color);
                }
            }
            else
            {
                throw new Exception("Can't do diagonals!");
            }
        }
		
		#region Graphics Drawing
		/// <summary>
        /// Called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
		public void Draw(GameTime gameTime)
		{
			// graphics helpers
			GraphicsDeviceManager gfx = game.graphics;	
			SpriteBatch render = game.spriteBatch;
			
			gfx.GraphicsDevice.Clear(Color.Black);
						
			// Begin drawing.
			render.Begin();
			
			// Fade-In effect
			if (t >= 2 /* TransparentTransitionStages */)
			{
				// Worked example: at t = 7 the frame is 6 by 2 blocks at (224, 160), and at t = 2
				// it is 16 by 12 at (64, 0). Each step adds two blocks per axis around x = 320.
				int height = 16 - t * 2;
				game.frameRenderer.DrawFrame(new Rectangle(t * 32, (t-2) * 32, (20 - t * 2) * 32, height * 32));
			}
			else
			{
				// normal picture depiction
				game.frameRenderer.DrawFrame(new Rectangle(1 * 32, 0 * 32, 18 * 32, 13 * 32));
			}
				
			if (t == 1)
			{
				int xPos = 84;
				int yPos = 48;
				int i;
				// Print the correct batch of information depending on which section
				// has been selected.
				for (i = descY; gameInfo[i] != "+"; i++)
				{
					// Colour Control:
					// Adding a '/' before a sentence shows it in yellow, not green.
					if (gameInfo[i].Length > 0 && gameInfo[i][0] == '/')
					{
						game.textRenderer.DrawText(Color.Yellow, xPos, yPos, gameInfo[i].Substring(1), TextRenderer.Align.Left);
					}
					else
					{
						game.textRenderer.DrawText(Color.Green, xPos, yPos, gameInfo[i], TextRenderer.Align.Left);
					}

					// Move the next item down one line.
					yPos += LineHeight;
				}
				// Points at the line after "+", which is either the next section's first line or
				// the "@" end marker.
				endDescY = i + 1;

				// The run of spaces leaves room for the button image drawn next.
				game.textRenderer.DrawText(Color.Yellow, game.graphics.GraphicsDevice.Viewport.Width / 2, game.graphics.GraphicsDevice.Viewport.Height - 160, "PRESS     TO CONTINUE", TextRenderer.Align.Centre);
				render.Draw(buttonA, new Vector2(game.graphics.GraphicsDevice.Viewport.Width / 2 - 24 - 11, game.graphics.GraphicsDevice.Viewport.Height - 160 + 7 - 11), Color.White);

				Vector2 arrowPoint;
				// Only the HUD states use arrowPoint. The default is never drawn, since the next
				// switch draws the panel only for those states.
				switch (state)
				{
					case State.TimeAndEnergy:
						arrowPoint = new Vector2(85f, 454f);
						break;
					case State.Powerups1:
						arrowPoint = new Vector2(33, 482);
						break;
					case State.Powerups2:
						arrowPoint = new Vector2(65, 482);
						break;
					case State.Powerups3:
						arrowPoint = new Vector2(97, 482);
						break;
					case State.Powerups4:
						arrowPoint = new Vector2(129, 482);
						break;
					case State.AreaAndScore:
						arrowPoint = new Vector2(313f, 468);
						break;
					case State.Armour:
						arrowPoint = new Vector2(365f, 490);
						break;
					case State.Keys:
						arrowPoint = new Vector2(513f, 482);
						break;
					case State.Text:
						arrowPoint = new Vector2(433f, 448);
						break;
					default:
						arrowPoint = new Vector2();
						break;
				}
				
				switch (state)
				{
					case State.TimeAndEnergy:
					case State.Powerups1:
					case State.Powerups2:
					case State.Powerups3:
					case State.Powerups4:
					case State.AreaAndScore:
					case State.Armour:
					case State.Keys:
					case State.Text:
						{
							Viewport viewport = game.graphics.GraphicsDevice.Viewport;
							// Centred horizontally and flush with the bottom of the viewport.
							int panelLeft = (viewport.Width - panel.Width) / 2;
							int panelTop = game.graphics.GraphicsDevice.Viewport.Height - panel.Height;
							render.Draw(panel, new Vector2(panelLeft, panelTop), Color.White);

							game.textRenderer.DrawText(Color.Yellow, 480, 352, "VISUAL", TextRenderer.Align.Left);

							Color blobColour;
							// Counts quarter-second ticks, 2,500,000 each. Elapsed time makes the
							// difference negative, and C# division truncates toward zero while %
							// keeps the sign. So 0.1 s gives 0 (lime green), and 0.3 s gives
							// -3,000,000 / 2,500,000 = -1, then -1 % 2 = -1 (yellow).
							if ((blobTickTime - gameTime.TotalGameTime.Ticks) / BlobTickLength % 2 == 0)
								blobColour = Color.LimeGreen;
							else
								blobColour = Color.Yellow;
							render.Draw(visualBlob, new Vector2(536, 352), blobColour);

							// Centres the line on the blob.
							int startX = 536 + (visualBlob.Width - lineBit.Width) / 2;
							int startY = 352 + (visualBlob.Height - lineBit.Height) / 2;
							// The path goes down 72 pixels from the blob, across to the arrow's x,
							// then on to arrowPoint. The across segment's blob end is set one bit
							// to the right so that, running leftwards, it still covers the corner
							// bit.
							DrawLine(new Vector2(startX, startY), new Vector2(startX, startY + 72), blobColour);
							DrawLine(new Vector2(startX + lineBit.Width, startY + 72), new Vector2(arrowPoint.X, startY + 72), blobColour);
							DrawLine(new Vector2(arrowPoint.X, startY + 72), arrowPoint, blobColour);

							// Centres the arrow on the line with its base 4 pixels below
							// arrowPoint.
							render.Draw(arrow, new Vector2(arrowPoint.X - (arrow.Width - lineBit.Width) / 2, arrowPoint.Y - arrow.Height + 4f), blobColour);
						}
						break;
				}
			}
			
			// If we have finished, draw the fade-out animation.	
			if (shuttingDown)
			{
				// Drawn after everything else in the batch, so the fade covers the whole screen.
				game.blacken.Draw(gameTime);
			}
			// Make it appear on the screen.
			render.End();
		}
		#endregion
	}
}
