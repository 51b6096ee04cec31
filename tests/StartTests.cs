/*
 * Checks that the game's first frame leaves only the main menu. It then checks that Play Game
 * builds an empty 8×8 board for two players. A full frame drawn after that loads and uses the
 * game's content.
 */
using System.Linq;
using GameStateManagement;
using Xunit;
using PlayerType = GameStateManagement.GameplayScreen.PlayerType;

namespace GridGame.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstFrameShowsTheMainMenuAndPlayGameLoadsTheBoard()
        {
            TestGame.Options(8, PlayerType.Human, PlayerType.EasyAI);
            using (TestGame test = new TestGame())
            {
                Assert.IsType<MainMenuScreen>(Assert.Single(test.Manager.GetScreens()));

                GameplayScreen game = test.Play();

                Assert.Equal(2, game.players.Length);
                GridTile[,] board = TestGame.Board(game);
                // A grid size of 8 gives 8 × 8 = 64 tiles.
                Assert.Equal(64, board.Length);
                // No tile holds a colour before the first move.
                Assert.All(board.Cast<GridTile>(), tile => Assert.Null(tile.CurrentColor));
                // A whole frame draws the board with the loaded atlas, fonts and background.
                test.Game.RunOneFrame();
            }
        }
    }
}
