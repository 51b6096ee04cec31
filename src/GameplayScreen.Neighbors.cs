/*
 * Gives each tile of a square board its orthogonal neighbours, the lists that GridTile's influence
 * counts read.
 */
using GridGame;

namespace GameStateManagement
{
    partial class GameplayScreen
    {
        // Links every tile of board to its orthogonal neighbours on that same board.
        internal static void LinkNeighbors(ref GridTile[,] board)
        {
            // Only the first dimension is read, so the board must be square. On a 4x4 board,
            // corners get 2 neighbours, edge tiles 3 and inner tiles 4, added up, down, left,
            // right.
            int size = board.GetLength(0);
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    // The list is cleared first, so linking a board again, such as a copied one,
                    // does not add each neighbour twice.
                    board[i, j].Neighbors.Clear();
                    if (i > 0)
                    {
                        board[i, j].Neighbors.Add(board[i - 1, j]);
                    }
                    if (i < size - 1)
                    {
                        board[i, j].Neighbors.Add(board[i + 1, j]);
                    }
                    if (j > 0)
                    {
                        board[i, j].Neighbors.Add(board[i, j - 1]);
                    }
                    if (j < size - 1)
                    {
                        board[i, j].Neighbors.Add(board[i, j + 1]);
                    }
                }
            }
        }
    }
}
