using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using GameStateManagement;
using Microsoft.Xna.Framework;
using PlayerType = GameStateManagement.GameplayScreen.PlayerType;

// GameplayScreen, GridTile and the options keep static state.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GridGame.Tests
{
    // The program's own game after its first frame, driven as the game loop drives it.
    sealed class TestGame : IDisposable
    {
        public readonly Game1 Game = new Game1();
        TimeSpan totalTime;

        public TestGame()
        {
            Game.RunOneFrame();
        }

        public ScreenManager Manager
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        // The options a new game reads, as the options menu leaves them.
        public static void Options(int gridSize, PlayerType first, PlayerType second)
        {
            OptionsMenuScreen.gridSize = gridSize;
            OptionsMenuScreen.numPlayers = 2;
            OptionsMenuScreen.PlayerTypes = new[] { first, second, PlayerType.EasyAI, PlayerType.EasyAI };
            OptionsMenuScreen.playerColors = new[] { OptionsMenuScreen.PlayerColors.Blue, OptionsMenuScreen.PlayerColors.Red, OptionsMenuScreen.PlayerColors.Purple, OptionsMenuScreen.PlayerColors.White };
            OptionsMenuScreen.PlayerIndexes = null;
        }

        public static void Select(MenuScreen menu, string text)
        {
            menu.MenuEntries.First(entry => entry.Text.StartsWith(text)).OnSelectEntry(PlayerIndex.One);
        }

        public GameplayScreen Play()
        {
            Select(Manager.GetScreens().OfType<MainMenuScreen>().Single(), "Play Game");
            return Manager.GetScreens().OfType<GameplayScreen>().Single();
        }

        // One update of every screen, seconds after the last: past the CPU's delay by default.
        public void Update(double seconds = 3)
        {
            totalTime += TimeSpan.FromSeconds(seconds);
            Manager.Update(new GameTime(totalTime, TimeSpan.FromSeconds(seconds)));
        }

        public static GridTile[,] Board(GameplayScreen game)
        {
            return (GridTile[,])PrivateField(game, "GameBoard");
        }

        public static int CurrentPlayer(GameplayScreen game)
        {
            return (int)PrivateField(game, "currentPlayer");
        }

        // Drives the display's real pointer, which the game reads for the mouse. SDL reads the
        // pointer again only once its events are pumped, as the game loop does each frame.
        public static void Xdotool(string arguments)
        {
            using (Process xdotool = Process.Start("xdotool", arguments))
            {
                xdotool.WaitForExit();
            }
            SDL_PumpEvents();
        }

        [DllImport("libSDL2-2.0.so.0")]
        static extern void SDL_PumpEvents();

        static object PrivateField(GameplayScreen game, string name)
        {
            return typeof(GameplayScreen).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game);
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }
}
