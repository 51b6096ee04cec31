using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// Put over the game by GameplayScreen. It is not a popup, so the game beneath is covered and
    /// fades half way while the menu is up.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        public PauseMenuScreen()
            : base("Paused")
        {
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            resumeGameMenuEntry.Selected += OnCancel;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
        }

        // Every screen, the game among them, is taken off and the main menu put back.
        void QuitGameMenuEntrySelected(PlayerIndex playerIndex)
        {
            foreach (GameScreen screen in ScreenManager.GetScreens())
            {
                ScreenManager.RemoveScreen(screen);
            }

            ScreenManager.AddScreen(new MainMenuScreen(), null);
        }
    }
}
