using GridGame;

namespace GameStateManagement
{
    partial class GameplayScreen
    {
        // Links every tile of board to its orthogonal neighbours on that same board.
        private void LinkNeighbors(ref GridTile[,] board)
        {
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    board[i, j].Neighbors.Clear();
                    if (i > 0)
                    {
                        board[i, j].Neighbors.Add(board[i - 1, j]);
                    }
                    if (i < GridSize - 1)
                    {
                        board[i, j].Neighbors.Add(board[i + 1, j]);
                    }
                    if (j > 0)
                    {
                        board[i, j].Neighbors.Add(board[i, j - 1]);
                    }
                    if (j < GridSize - 1)
                    {
                        board[i, j].Neighbors.Add(board[i, j + 1]);
                    }
                }
            }
        }
    }
}
