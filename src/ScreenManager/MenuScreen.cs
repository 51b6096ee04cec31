/*
 * Turns up, down, select and cancel presses from InputState into moving the highlighted index or
 * raising the chosen entry's Selected event. Draw renders the title and entries sliding in from
 * the left and fading with the half-second transition. Subclasses fill MenuEntries and may
 * override OnCancel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// A list of entries moved through with up and down, chosen with Enter, Space or A, and left
    /// with Escape or B.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        string menuTitle;
        int selectedEntry;

        public List<MenuEntry> MenuEntries { get; } = new List<MenuEntry>();

        public MenuScreen(string menuTitle)
        {
            this.menuTitle = menuTitle;
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            if (input.IsMenuUp(ControllingPlayer, out playerIndex))
            {
                // Count is added before subtracting, which keeps the value non-negative so up
                // wraps round: with 3 entries, 0 becomes (0+3-1)%3 = 2.
                selectedEntry = (selectedEntry + MenuEntries.Count - 1) % MenuEntries.Count;
            }

            if (input.IsMenuDown(ControllingPlayer, out playerIndex))
            {
                selectedEntry = (selectedEntry + 1) % MenuEntries.Count;
            }

            // Select is checked before cancel, so a frame with both presses runs only the
            // selection.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                MenuEntries[selectedEntry].OnSelectEntry(playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// By default, cancelling closes this menu with its half-second fade.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            ExitScreen();
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // The menu slides in from the left as it transitions on.
            float offset = (float)Math.Pow(TransitionPosition, 2) * 256;

            spriteBatch.Begin();

            // The offset is TransitionPosition squared times 256. That is 256 pixels when fully
            // off, 64 half way and 0 when on, so the slide slows as it ends.
            Vector2 titleSize = font.MeasureString(menuTitle);
            spriteBatch.DrawString(font, menuTitle, new Vector2((viewport.Width - titleSize.X) / 2, 120 - offset), Color.White * TransitionAlpha);

            for (int i = 0; i < MenuEntries.Count; i++)
            {
                // The chosen entry is yellow and marked with '>'.
                string text = (i == selectedEntry ? "> " : "") + MenuEntries[i].Text;
                Color color = i == selectedEntry ? Color.Yellow : Color.White;
                // Entries start 240 pixels down and a third of the way across, one font line
                // apart, and fade with TransitionAlpha like the title.
                spriteBatch.DrawString(font, text, new Vector2(viewport.Width / 3 - offset, 240 + i * font.LineSpacing), color * TransitionAlpha);
            }

            spriteBatch.End();
        }
    }
}
