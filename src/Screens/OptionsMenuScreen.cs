using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// The game's settings. GameplayScreen reads these statics when it is made, so a new game
    /// takes the values chosen here. Each entry shows its value, and choosing it steps the value on.
    /// </summary>
    class OptionsMenuScreen : MenuScreen
    {
        public enum PlayerColors
        {
            Blue,
            Green,
            Grey,
            Orange,
            Pink,
            Purple,
            Red,
            White,
            Yellow
        }

        public static int gridSize = 8;
        public static int numPlayers = 2;

        // Four players each; the first numPlayers of them play.
        public static PlayerColors[] playerColors = { PlayerColors.Blue, PlayerColors.Red, PlayerColors.Purple, PlayerColors.White };
        public static GameplayScreen.PlayerType[] PlayerTypes = { GameplayScreen.PlayerType.Human, GameplayScreen.PlayerType.EasyAI, GameplayScreen.PlayerType.EasyAI, GameplayScreen.PlayerType.EasyAI };

        // Left null, so GameplayScreen.InitializePlayers gives the pads.
        public static PlayerIndex[] PlayerIndexes;

        public static bool MoveHintsEnabled = true;

        MenuEntry gridSizeMenuEntry = new MenuEntry("");
        MenuEntry numPlayersMenuEntry = new MenuEntry("");
        MenuEntry[] playerTypeMenuEntries = new MenuEntry[4];
        MenuEntry[] playerColorMenuEntries = new MenuEntry[4];
        MenuEntry moveHintsMenuEntry = new MenuEntry("");
        MenuEntry backMenuEntry = new MenuEntry("Back");

        public OptionsMenuScreen()
            : base("Options")
        {
            gridSizeMenuEntry.Selected += playerIndex => gridSize = gridSize == 10 ? 4 : gridSize + 1;
            numPlayersMenuEntry.Selected += playerIndex => numPlayers = numPlayers == 4 ? 2 : numPlayers + 1;
            for (int i = 0; i < 4; i++)
            {
                int player = i;
                playerTypeMenuEntries[i] = new MenuEntry("");
                playerColorMenuEntries[i] = new MenuEntry("");
                // Network has no code behind it, so the types step through the other four.
                playerTypeMenuEntries[i].Selected += playerIndex => PlayerTypes[player] = (GameplayScreen.PlayerType)(((int)PlayerTypes[player] + 1) % 4);
                playerColorMenuEntries[i].Selected += playerIndex => NextColor(player);
            }
            moveHintsMenuEntry.Selected += playerIndex => MoveHintsEnabled = !MoveHintsEnabled;
            backMenuEntry.Selected += OnCancel;

            foreach (MenuEntry entry in playerTypeMenuEntries.Concat(playerColorMenuEntries).Concat(new[] { gridSizeMenuEntry, numPlayersMenuEntry, moveHintsMenuEntry }))
            {
                entry.Selected += playerIndex => SetMenuEntries();
            }
            SetMenuEntries();
        }

        // Tiles and scores are told apart by colour, so a colour another player has is stepped over.
        void NextColor(int player)
        {
            do
            {
                playerColors[player] = (PlayerColors)(((int)playerColors[player] + 1) % 9);
            }
            while (Array.IndexOf(playerColors, playerColors[player]) != player || Array.LastIndexOf(playerColors, playerColors[player]) != player);
        }

        // Rebuilt after every choice: the texts show the values, and only playing players are listed.
        void SetMenuEntries()
        {
            string[] typeNames = { "Human", "Easy CPU", "Medium CPU", "Hard CPU" };

            gridSizeMenuEntry.Text = "Grid Size: " + gridSize + "x" + gridSize;
            numPlayersMenuEntry.Text = "Players: " + numPlayers;
            moveHintsMenuEntry.Text = "Move Hints: " + (MoveHintsEnabled ? "On" : "Off");

            MenuEntries.Clear();
            MenuEntries.Add(gridSizeMenuEntry);
            MenuEntries.Add(numPlayersMenuEntry);
            for (int i = 0; i < numPlayers; i++)
            {
                playerTypeMenuEntries[i].Text = "Player " + (i + 1) + ": " + typeNames[(int)PlayerTypes[i]];
                playerColorMenuEntries[i].Text = "Player " + (i + 1) + " Colour: " + playerColors[i];
                MenuEntries.Add(playerTypeMenuEntries[i]);
                MenuEntries.Add(playerColorMenuEntries[i]);
            }
            MenuEntries.Add(moveHintsMenuEntry);
            MenuEntries.Add(backMenuEntry);
        }
    }
}
