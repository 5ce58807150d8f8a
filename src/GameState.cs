using Microsoft.Xna.Framework;

namespace Inferno
{
    /// <summary>
    /// Moves the game between its screens. The screen being left keeps
    /// updating after its Shutdown until it calls ShutdownComplete, then
    /// the next screen starts up
    /// </summary>
    public class GameState
    {
        public enum State
        {
            Main,
            Menu,
            Play,
            Start,
            EndLevel,
            Ending,
            Control,
            Shutdown
        }

        public enum GameStateType
        {
            Loading,
            Menu,
            Game
        }

        private enum Screen
        {
            Loading,
            Menu,
            LevelStart,
            Game,
            LevelEnd,
            Ending,
            Information,
            Quit
        }

        // The screen each State brings: Main is the pause menu's exit,
        // which shows the aborted mission on the level end screen
        private Screen[] stateScreens =
        {
            Screen.LevelEnd,
            Screen.Menu,
            Screen.LevelStart,
            Screen.LevelStart,
            Screen.LevelEnd,
            Screen.Ending,
            Screen.Information,
            Screen.Quit
        };

        private Screen[] typeScreens =
        {
            Screen.Loading,
            Screen.Menu,
            Screen.Game
        };

        private GameMain game;
        private Screen screen;
        private Screen nextScreen;
        private bool shuttingDown;

        public GameState(GameMain game)
        {
            this.game = game;
            screen = Screen.Loading;
            shuttingDown = false;
        }

        public void SetState(State state)
        {
            ChangeScreen(stateScreens[(int)state]);
        }

        public void SetState(GameStateType type)
        {
            ChangeScreen(typeScreens[(int)type]);
        }

        private void ChangeScreen(Screen next)
        {
            nextScreen = next;
            shuttingDown = true;

            switch (screen)
            {
                case Screen.Menu:
                    game.menuScreen.Shutdown();
                    break;
                case Screen.LevelStart:
                    game.levelStart.Shutdown();
                    break;
                case Screen.Game:
                    game.gameEngine.Shutdown();
                    break;
                case Screen.LevelEnd:
                    game.levelEnd.Shutdown();
                    break;
                case Screen.Ending:
                    game.gameComplete.Shutdown();
                    break;
                case Screen.Information:
                    game.gameInfo.Shutdown();
                    break;
                default:
                    ShutdownComplete();
                    break;
            }
        }

        public void ShutdownComplete()
        {
            if (!shuttingDown)
                return;

            shuttingDown = false;
            screen = nextScreen;

            switch (screen)
            {
                case Screen.Menu:
                    game.menuScreen.Startup();
                    break;
                case Screen.LevelStart:
                    game.levelStart.Startup();
                    break;
                case Screen.Game:
                    game.gameEngine.Startup();
                    break;
                case Screen.LevelEnd:
                    game.levelEnd.Startup();
                    break;
                case Screen.Ending:
                    game.gameComplete.Startup();
                    break;
                case Screen.Information:
                    game.gameInfo.Startup();
                    break;
                case Screen.Quit:
                    game.Exit();
                    break;
            }
        }

        public void Update(GameTime gameTime)
        {
            switch (screen)
            {
                case Screen.Loading:
                    // The content is loaded: go on to the menu
                    ChangeScreen(Screen.Menu);
                    break;
                case Screen.Menu:
                    game.menuScreen.Update(gameTime);
                    break;
                case Screen.LevelStart:
                    game.levelStart.Update(gameTime);
                    break;
                case Screen.Game:
                    game.gameEngine.Update(gameTime);
                    break;
                case Screen.LevelEnd:
                    game.levelEnd.Update(gameTime);
                    break;
                case Screen.Ending:
                    game.gameComplete.Update(gameTime);
                    break;
                case Screen.Information:
                    game.gameInfo.Update(gameTime);
                    break;
            }
        }

        public void Draw(GameTime gameTime)
        {
            switch (screen)
            {
                case Screen.Menu:
                    game.menuScreen.Draw(gameTime);
                    break;
                case Screen.LevelStart:
                    game.levelStart.Draw(gameTime);
                    break;
                case Screen.Game:
                    game.gameEngine.Draw(gameTime);
                    break;
                case Screen.LevelEnd:
                    game.levelEnd.Draw(gameTime);
                    break;
                case Screen.Ending:
                    game.gameComplete.Draw(gameTime);
                    break;
                case Screen.Information:
                    game.gameInfo.Draw(gameTime);
                    break;
                default:
                    game.GraphicsDevice.Clear(Color.Black);
                    break;
            }
        }
    }
}
