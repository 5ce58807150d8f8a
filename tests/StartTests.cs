/*
 * Checks the first start: the menu waits in PreLoad before any key, then StartToMenu signs in
 * through the keyboard and loads fresh player data with only the first zone open.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Inferno.Tests
{
    public class StartTests
    {
        [Fact]
        public void EnterSignsInLoadsThePlayerAndShowsTheMenu()
        {
            using (GameRunner run = new GameRunner())
            {
                // Three frames with no key leave the menu in PreLoad.
                run.Frames(3);
                Assert.Equal(MenuScreen.MenuState.PreLoad, GameRunner.Get<MenuScreen.MenuState>(run.Game.menuScreen, "menuState"));

                run.StartToMenu();

                Assert.True(run.Game.UseKeyboard);
                Assert.NotNull(Gamer.SignedInGamers[PlayerIndex.One]);
                Assert.True(run.Game.storageManager.LoadedPlayer);
                Assert.True(run.Game.storageManager.PlayerData.zonesAvailable[0]);
                Assert.False(run.Game.storageManager.PlayerData.zonesAvailable[1]);
            }
        }
    }
}
