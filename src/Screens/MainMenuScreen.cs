/*
 * The top menu: Play Game starts a game controlled by the player who chose it and closes this
 * menu, and Options opens the settings above it. Exit goes through the same override as Escape or
 * B, which ends the program.
 */
using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    class MainMenuScreen : MenuScreen
    {
        public MainMenuScreen()
            : base("Main Menu")
        {
            MenuEntry playGameMenuEntry = new MenuEntry("Play Game");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;

            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(exitMenuEntry);
        }

        // The game is controlled by the player who chose it.
        void PlayGameMenuEntrySelected(PlayerIndex playerIndex)
        {
            // The game is added first and then this menu exits, fading out over half a second
            // before it is removed.
            ScreenManager.AddScreen(new GameplayScreen(), playerIndex);
            ExitScreen();
        }

        void OptionsMenuEntrySelected(PlayerIndex playerIndex)
        {
            // The main menu stays underneath, so backing out of Options returns to it.
            ScreenManager.AddScreen(new OptionsMenuScreen(), playerIndex);
        }

        // Leaving the main menu ends the program.
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            ScreenManager.Game.Exit();
        }
    }
}
