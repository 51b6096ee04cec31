/*
 * Checks GridTile's placement rules on small 3x3 boards built from text rows, then checks that
 * GameplayScreen.AddMove returns a new board. Board sets the static ColorsPlaying and links
 * neighbours through GameplayScreen.LinkNeighbors, so each check reads influence the way a game
 * board does. Only orthogonal neighbours add influence, and a colour may take a cell only when its
 * influence is at least every other colour's.
 */
using System.Collections.Generic;
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Xunit;

namespace GridGame.Tests
{
    public class GridTileTests
    {
        static readonly Color Blue = Color.SkyBlue;
        static readonly Color Red = Color.Red;
        static readonly Color White = Color.White;

        // A 3x3 board from rows of 'B', 'R', 'W' and '.', linked as the game links its boards.
        static GridTile[,] Board(params string[] rows)
        {
            // This is shared static state, so it is reset on every call and other tests can't
            // leave a different colour list behind.
            GridTile.ColorsPlaying = new List<Color> { Blue, Red, White };
            GridTile[,] board = new GridTile[3, 3];
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    board[i, j] = new GridTile();
                    if (rows[i][j] != '.')
                    {
                        board[i, j].SetColor(rows[i][j] == 'B' ? Blue : rows[i][j] == 'R' ? Red : White);
                    }
                }
            }
            // Linking runs only after every tile exists, so each tile's neighbours are the tiles
            // built above.
            GameplayScreen.LinkNeighbors(ref board);
            return board;
        }

        [Fact]
        public void EmptyCellsFollowOrthogonalInfluence()
        {
            // With zero influence everywhere, every colour ties, so each cell lists all three
            // colours in ColorsPlaying order.
            Assert.All(Board("...", "...", "...").Cast<GridTile>(), tile => Assert.Equal(new[] { Blue, Red, White }, tile.CanPlaceHere()));

            // Four diagonal blues count for nothing; three orthogonal reds do.
            GridTile[,] board = Board("BRB", "R.R", "B.B");
            Assert.Equal(0, board[1, 1].GetInfluenceValue(Blue));
            Assert.Equal(3, board[1, 1].GetInfluenceValue(Red));
            // Red has 3 and Blue has 0, so only Red reaches the highest influence.
            Assert.Equal(new[] { Red }, board[1, 1].CanPlaceHere());

            // An equal influence leaves the cell open to both.
            board = Board("R.B", "...", "...");
            // Cell (0,1) has one red on its left and one blue on its right, so both have 1 and
            // White has 0. The result keeps ColorsPlaying order, Blue before Red.
            Assert.Equal(new[] { Blue, Red }, board[0, 1].CanPlaceHere());
        }

        [Fact]
        public void CaptureNeedsMoreInfluenceThanTheHolder()
        {
            // The blue cell has reds on both sides and a blue below. Red's 2 beats Blue's 1, so
            // Red can capture it.
            Assert.Equal(new[] { Red }, Board("RBR", ".B.", "...")[0, 1].CanPlaceHere());
            // Here Red and Blue have 1 each, and a tie doesn't take a held tile.
            Assert.Empty(Board("RB.", ".B.", "...")[0, 1].CanPlaceHere());
            // Most influence, but its own tile.
            Assert.False(Board("BBB", ".B.", "...")[0, 1].canBePlacedHere(Blue));
        }

        [Fact]
        public void AddMoveLeavesTheOriginalBoard()
        {
            // AddMove gets a 3x3 board, so the static grid size is set to match it.
            OptionsMenuScreen.gridSize = 3;
            GridTile[,] board = Board("R..", "...", "...");

            GridTile[,] next = new GameplayScreen().AddMove(board, 0, 1, Blue);

            Assert.Equal(Blue, next[0, 1].CurrentColor);
            // The new blue at (0,1) gives its right neighbour (0,2) an influence of 1 on the
            // returned board only.
            Assert.Equal(1, next[0, 2].GetInfluenceValue(Blue));
            Assert.Null(board[0, 1].CurrentColor);
            // The original tiles and their links stay unchanged, so the returned board has its own
            // tiles.
            Assert.Equal(0, board[0, 2].GetInfluenceValue(Blue));
        }
    }
}
