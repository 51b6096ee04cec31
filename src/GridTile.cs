using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace GridGame
{
    /// <summary>
    /// One cell of the board. A colour's influence on a cell is how many of its orthogonal
    /// neighbours hold that colour, and influence decides who may place a pebble here.
    /// </summary>
    public class GridTile
    {
        // The colours of this game; GameplayScreen sets it for each new board.
        public static List<Color> ColorsPlaying = new List<Color>();

        public Color? CurrentColor;

        // Up, down, left and right where they exist; GameplayScreen.LinkNeighbors fills it.
        public List<GridTile> Neighbors = new List<GridTile>();

        public GridTile()
        {
        }

        // Copies the colour only. Neighbours are linked again on the copied board.
        public GridTile(GridTile other)
        {
            CurrentColor = other.CurrentColor;
        }

        public void SetColor(Color c)
        {
            CurrentColor = c;
        }

        public int GetInfluenceValue(Color c)
        {
            int influence = 0;
            foreach (GridTile neighbor in Neighbors)
            {
                if (neighbor.CurrentColor == c)
                {
                    influence++;
                }
            }
            return influence;
        }

        /// <summary>
        /// False on c's own tile, or where another playing colour has more influence than c. A
        /// tile another colour holds is taken only with more influence than its holder has here.
        /// </summary>
        public bool canBePlacedHere(Color c)
        {
            if (CurrentColor == c)
            {
                return false;
            }

            int influence = GetInfluenceValue(c);
            foreach (Color other in ColorsPlaying)
            {
                if (other != c && GetInfluenceValue(other) > influence)
                {
                    return false;
                }
            }

            return CurrentColor == null || influence > GetInfluenceValue(CurrentColor.Value);
        }

        // The playing colours that may be placed here.
        public List<Color> CanPlaceHere()
        {
            return ColorsPlaying.FindAll(canBePlacedHere);
        }
    }
}
