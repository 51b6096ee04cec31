using System;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    // One line of a MenuScreen. Selected is raised with the player who chose it.
    public class MenuEntry
    {
        public string Text;

        public event Action<PlayerIndex> Selected;

        public MenuEntry(string text)
        {
            Text = text;
        }

        public void OnSelectEntry(PlayerIndex playerIndex)
        {
            Selected?.Invoke(playerIndex);
        }
    }
}
