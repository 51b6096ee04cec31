using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GridGame
{
    /// <summary>
    /// A player's cell cursor, moved with the arrow keys, the D-pad or the left stick, one cell a
    /// press. Enter, Space or A sets clicked, and GameplayScreen places the piece and clears it.
    /// GameplayScreen draws it inside the board's sprite batch, 64 pixels a cell.
    /// </summary>
    public class GridSelector : GameComponent
    {
        public bool paused;
        public bool clicked;
        public bool isActive;
        // X is the column, Y the row.
        public Vector2 GridPosition;

        PlayerIndex playerIndex;
        int gridSize;
        Color color;
        Texture2D blankTexture;
        KeyboardState keyboardState;
        GamePadState gamePadState;
        KeyboardState previousKeyboardState;
        GamePadState previousGamePadState;

        public GridSelector(Game game, PlayerIndex playerIndex, int gridSize, Color color)
            : base(game)
        {
            this.playerIndex = playerIndex;
            this.gridSize = gridSize;
            this.color = color;

            blankTexture = new Texture2D(game.GraphicsDevice, 1, 1);
            blankTexture.SetData(new[] { Color.White });

            // A key or button already held now (Enter from the menu) is not a press.
            previousKeyboardState = Keyboard.GetState();
            previousGamePadState = GamePad.GetState(playerIndex);
        }

        public override void Update(GameTime gameTime)
        {
            keyboardState = Keyboard.GetState();
            gamePadState = GamePad.GetState(playerIndex);

            if (isActive && !paused)
            {
                if (IsNewPress(Keys.Left, Buttons.DPadLeft, Buttons.LeftThumbstickLeft))
                {
                    GridPosition.X--;
                }
                if (IsNewPress(Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight))
                {
                    GridPosition.X++;
                }
                if (IsNewPress(Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp))
                {
                    GridPosition.Y--;
                }
                if (IsNewPress(Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown))
                {
                    GridPosition.Y++;
                }
                GridPosition = Vector2.Clamp(GridPosition, Vector2.Zero, new Vector2(gridSize - 1));

                if (IsNewPress(Keys.Enter, Buttons.A) || IsNewPress(Keys.Space))
                {
                    clicked = true;
                }
            }

            previousKeyboardState = keyboardState;
            previousGamePadState = gamePadState;
        }

        // The key, or any of the buttons, is down now and was up in the last update.
        bool IsNewPress(Keys key, params Buttons[] buttons)
        {
            if (keyboardState.IsKeyDown(key) && previousKeyboardState.IsKeyUp(key))
            {
                return true;
            }
            foreach (Buttons button in buttons)
            {
                if (gamePadState.IsButtonDown(button) && previousGamePadState.IsButtonUp(button))
                {
                    return true;
                }
            }
            return false;
        }

        // An outline of the cell in the player's colour, while this selector is active.
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isActive)
            {
                int x = (int)GridPosition.X * 64;
                int y = (int)GridPosition.Y * 64;
                spriteBatch.Draw(blankTexture, new Rectangle(x, y, 64, 4), color);
                spriteBatch.Draw(blankTexture, new Rectangle(x, y + 60, 64, 4), color);
                spriteBatch.Draw(blankTexture, new Rectangle(x, y, 4, 64), color);
                spriteBatch.Draw(blankTexture, new Rectangle(x + 60, y, 4, 64), color);
            }
        }
    }
}
