/*
 * Sets the working directory to the program's own folder so that relative content paths resolve,
 * then runs the game and disposes it once Run returns.
 */
using System;
using System.IO;

namespace GameStateManagement
{
    static class Program
    {
        static void Main()
        {
            // GameplayScreen reads Content/PebbleGameAtlas.txt from the working directory.
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            using (Game1 game = new Game1())
            {
                game.Run();
            }
        }
    }
}
