/*
 * Drives the real Game1 through TestGame, picking menu entries by the start of their text as a
 * player would. The first test steps through the options menu, goes back and starts a game, then
 * checks the board size, the player count, types and colours. The second test pauses a game of two
 * EasyAI players and checks that nothing moves. It then resumes, checks that play goes on, and
 * quits to the main menu. Each test sets the static options first, because a new game reads them.
 */
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;
using PlayerType = GameStateManagement.GameplayScreen.PlayerType;

namespace GridGame.Tests
{
    public class MenuTests
    {
        [Fact]
        public void OptionsChosenInTheMenuSetUpTheNextGame()
        {
            TestGame.Options(8, PlayerType.Human, PlayerType.EasyAI);
            using (TestGame test = new TestGame())
            {
                // Entries are found by text prefix, so labels that show a value, such as "Grid
                // Size", still match.
                TestGame.Select(test.Manager.GetScreens().OfType<MainMenuScreen>().Single(), "Options");
                OptionsMenuScreen options = test.Manager.GetScreens().OfType<OptionsMenuScreen>().Single();
                // 8 to 10, back to 4, then 6.
                for (int i = 0; i < 5; i++)
                {
                    TestGame.Select(options, "Grid Size");
                }
                TestGame.Select(options, "Players");
                TestGame.Select(options, "Player 2:");
                // Two steps from EasyAI bring player 2 to HardAI.
                TestGame.Select(options, "Player 2:");
                // Red steps over White, player 4's colour.
                TestGame.Select(options, "Player 2 Colour");
                TestGame.Select(options, "Back");

                // Play needs exactly one MainMenuScreen, and selecting Back leaves just that.
                GameplayScreen game = test.Play();

                // The grid size ends at 6, so the board has 6 × 6 = 36 tiles.
                Assert.Equal(36, TestGame.Board(game).Length);
                Assert.Equal(3, game.players.Length);
                Assert.Equal(PlayerType.HardAI, game.players[1].playerType);
                Assert.Equal(Color.Yellow, game.players[1].color);
                // With three players, no two share a colour.
                Assert.Equal(3, game.players.Select(player => player.color).Distinct().Count());
            }
        }

        [Fact]
        public void PauseStopsPlayUntilResumedAndQuitReturnsToTheMainMenu()
        {
            TestGame.Options(4, PlayerType.EasyAI, PlayerType.EasyAI);
            using (TestGame test = new TestGame())
            {
                GameplayScreen game = test.Play();
                GridTile[,] board = TestGame.Board(game);
                // As GameplayScreen.HandleInput does on Escape.
                PauseMenuScreen pause = new PauseMenuScreen();
                test.Manager.AddScreen(pause, PlayerIndex.One);
                for (int i = 0; i < 4; i++)
                {
                    // Each update passes 3 seconds, past the CPU's delay, so two EasyAI players
                    // would move if the pause didn't stop them.
                    test.Update();
                }

                Assert.All(board.Cast<GridTile>(), tile => Assert.Null(tile.CurrentColor));
                Assert.All(test.Game.Components.OfType<GridSelector>(), selector => Assert.True(selector.paused));

                TestGame.Select(pause, "Resume Game");
                // Once resumed, the same updates let an AI colour at least one tile.
                for (int i = 0; i < 3; i++)
                {
                    test.Update();
                }

                Assert.Contains(board.Cast<GridTile>(), tile => tile.CurrentColor != null);
                Assert.All(test.Game.Components.OfType<GridSelector>(), selector => Assert.False(selector.paused));

                pause = new PauseMenuScreen();
                test.Manager.AddScreen(pause, PlayerIndex.One);
                TestGame.Select(pause, "Quit Game");

                // Quit Game removes every game screen and leaves only the main menu.
                Assert.IsType<MainMenuScreen>(Assert.Single(test.Manager.GetScreens()));
                // The grid selectors are removed from the game components too.
                Assert.Empty(test.Game.Components.OfType<GridSelector>());
            }
        }
    }
}
