/*
 * Drives whole games through a test harness. Each test sets options, starts a game, steps frames
 * with Update and checks the board, whose tiles are indexed row first, then column. The CPU tests
 * check that a 4x4 game ends full with the right winner. The others check placement by selector
 * and by mouse, and a medium CPU's choice of a capture.
 */
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;
using PlayerType = GameStateManagement.GameplayScreen.PlayerType;

namespace GridGame.Tests
{
    public class GameplayTests
    {
        [Fact]
        public void EasyCpusPlayToTheEnd()
        {
            PlayToTheEnd(PlayerType.EasyAI);
        }

        [Fact]
        public void MediumCpusPlayToTheEnd()
        {
            PlayToTheEnd(PlayerType.MediumAI);
        }

        [Fact]
        public void HardCpusPlayToTheEnd()
        {
            PlayToTheEnd(PlayerType.HardAI);
        }

        // Two CPU players fill the board, and the colour with most tiles wins.
        static void PlayToTheEnd(PlayerType type)
        {
            // A grid size of 4 with both players of the given type, so a full board holds 16
            // tiles.
            TestGame.Options(4, type, type);
            using (TestGame test = new TestGame())
            {
                GameplayScreen game = test.Play();
                // At most 500 frames, so a game that never ends fails the assertion below instead
                // of hanging the run.
                for (int i = 0; i < 500 && GameplayScreen.currentGameState == GameplayScreen.GameState.Playing; i++)
                {
                    test.Update();
                }

                Assert.Equal(GameplayScreen.GameState.GameOver, GameplayScreen.currentGameState);
                GridTile[,] board = TestGame.Board(game);
                // The first player's Blue shows on the board as Color.SkyBlue.
                int blue = board.Cast<GridTile>().Count(tile => tile.CurrentColor == Color.SkyBlue);
                int red = board.Cast<GridTile>().Count(tile => tile.CurrentColor == Color.Red);
                Assert.Equal(16, blue + red);
                // The expected message follows the counts: 9 blue to 7 red expects "Blue wins!",
                // and 8 each expects "Draw!".
                Assert.Equal(blue > red ? "Blue wins!" : red > blue ? "Red wins!" : "Draw!", game.winMessage);
            }
        }

        [Fact]
        public void SelectorPlacesOnALegalCellOnly()
        {
            TestGame.Options(4, PlayerType.Human, PlayerType.EasyAI);
            using (TestGame test = new TestGame())
            {
                GameplayScreen game = test.Play();
                GridTile[,] board = TestGame.Board(game);
                GridSelector selector = test.Game.Components.OfType<GridSelector>().First();

                // Column 2, row 1.
                selector.GridPosition = new Vector2(2, 1);
                selector.clicked = true;
                test.Update();

                // GridPosition's X is the column and Y the row, so (2, 1) lands on board[1, 2].
                Assert.Equal(Color.SkyBlue, board[1, 2].CurrentColor);
                // Placing a piece passes the turn to player index 1 and clears the selector's
                // clicked flag.
                Assert.Equal(1, TestGame.CurrentPlayer(game));
                Assert.False(selector.clicked);

                // The CPU moves, then the human picks its own tile.
                test.Update();
                test.Update();
                Assert.Equal(0, TestGame.CurrentPlayer(game));
                Color?[] before = board.Cast<GridTile>().Select(tile => tile.CurrentColor).ToArray();
                selector.clicked = true;
                test.Update();

                // The selector still sits on the human's own tile, where canBePlacedHere returns
                // false. The board is unchanged and the turn stays, yet the click is used up.
                Assert.Equal(before, board.Cast<GridTile>().Select(tile => tile.CurrentColor));
                Assert.Equal(0, TestGame.CurrentPlayer(game));
                Assert.False(selector.clicked);
            }
        }

        [Fact]
        public void MouseClickPlacesOnTheCellUnderThePointer()
        {
            TestGame.Options(4, PlayerType.Human, PlayerType.EasyAI);
            using (TestGame test = new TestGame())
            {
                GameplayScreen game = test.Play();
                GridTile[,] board = TestGame.Board(game);

                // The board is drawn scaled into boardTargetRect: press on the middle of row 1,
                // column 2 as it is on screen.
                Rectangle window = test.Game.Window.ClientBounds;
                // For example, a 512-pixel-wide target gives 128-pixel cells, so the pointer goes
                // 320 pixels right and 192 down from the board's corner: the middle of column 2,
                // row 1.
                int cell = game.boardTargetRect.Width / 4;
                TestGame.Xdotool("mousemove " + (window.X + game.boardTargetRect.X + cell * 5 / 2) + " " + (window.Y + game.boardTargetRect.Y + cell * 3 / 2) + " mousedown 1");
                // The button is released in finally, so a failing update does not leave it held
                // down for later tests.
                try
                {
                    test.Update();
                }
                finally
                {
                    TestGame.Xdotool("mouseup 1");
                }

                Assert.Equal(Color.SkyBlue, board[1, 2].CurrentColor);
                // Exactly one tile is coloured, so the click placed a single piece.
                Assert.Equal(1, board.Cast<GridTile>().Count(tile => tile.CurrentColor != null));
            }
        }

        [Fact]
        public void MediumCpuCountsTiles()
        {
            TestGame.Options(4, PlayerType.MediumAI, PlayerType.Human);
            using (TestGame test = new TestGame())
            {
                GameplayScreen game = test.Play();
                GridTile[,] board = TestGame.Board(game);
                // ...R
                // .B.B
                // Influence alone picks row 2, column 2; the tile count picks the capture.
                board[0, 3].SetColor(Color.Red);
                board[1, 1].SetColor(Color.SkyBlue);
                // Blue's influence on board[0, 3] is 1, from board[1, 3], while Red has 0 on its
                // own tile, so canBePlacedHere lets Blue take it.
                board[1, 3].SetColor(Color.SkyBlue);

                test.Update();
                test.Update();

                // The medium CPU, playing Blue, must take Red's tile and leave board[2, 2] empty.
                Assert.Equal(Color.SkyBlue, board[0, 3].CurrentColor);
                Assert.Null(board[2, 2].CurrentColor);
            }
        }
    }
}
