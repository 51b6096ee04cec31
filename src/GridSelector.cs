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
            KeyboardState keyboardState = Keyboard.GetState();
            GamePadState gamePadState = GamePad.GetState(playerIndex);

            if (isActive && !paused)
            {
                if (IsNewPress(keyboardState, gamePadState, Keys.Left, Buttons.DPadLeft, Buttons.LeftThumbstickLeft))
                {
                    GridPosition.X--;
                }
                if (IsNewPress(keyboardState, gamePadState, Keys.Right, Buttons.DPadRight, Buttons.LeftThumbstickRight))
                {
                    GridPosition.X++;
                }
                if (IsNewPress(keyboardState, gamePadState, Keys.Up, Buttons.DPadUp, Buttons.LeftThumbstickUp))
                {
                    GridPosition.Y--;
                }
                if (IsNewPress(keyboardState, gamePadState, Keys.Down, Buttons.DPadDown, Buttons.LeftThumbstickDown))
                {
                    GridPosition.Y++;
                }
                GridPosition = Vector2.Clamp(GridPosition, Vector2.Zero, new Vector2(gridSize - 1));

                if (IsNewPress(keyboardState, gamePadState, Keys.Enter, Buttons.A, Buttons.A) ||
                    (keyboardState.IsKeyDown(Keys.Space) && previousKeyboardState.IsKeyUp(Keys.Space)))
                {
                    clicked = true;
                }
            }

            previousKeyboardState = keyboardState;
            previousGamePadState = gamePadState;
        }

        bool IsNewPress(KeyboardState keyboardState, GamePadState gamePadState, Keys key, Buttons button, Buttons stick)
        {
            return (keyboardState.IsKeyDown(key) && previousKeyboardState.IsKeyUp(key)) ||
                   (gamePadState.IsButtonDown(button) && previousGamePadState.IsButtonUp(button)) ||
                   (gamePadState.IsButtonDown(stick) && previousGamePadState.IsButtonUp(stick));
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
