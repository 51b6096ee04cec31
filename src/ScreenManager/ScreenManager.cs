/*
 * Runs the game's screens as a stack held in a list, with the bottom screen first. Each update
 * refreshes the input, then walks a copy of the list from top to bottom, telling each screen
 * whether something above has focus or covers it. The first screen transitioning on or active gets
 * the input, and a screen that is not a popup covers everything beneath it. Draw goes bottom to
 * top so upper screens paint over lower ones. Once the manager is initialized, screens are loaded
 * when added and unloaded when removed.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameStateManagement
{
    /// <summary>
    /// Holds the stack of screens: updates them from the top down, lets the topmost active one
    /// handle input, and draws them from the bottom up.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        List<GameScreen> screens = new List<GameScreen>();
        List<GameScreen> screensToUpdate = new List<GameScreen>();
        InputState input = new InputState();
        Texture2D blankTexture;
        bool isInitialized;

        public SpriteBatch SpriteBatch { get; private set; }

        // The font the menus are drawn with.
        public SpriteFont Font { get; private set; }

        public ScreenManager(Game game)
            : base(game)
        {
        }

        public override void Initialize()
        {
            base.Initialize();
            // This is set after base.Initialize, which for a drawable component runs LoadContent.
            // Screens added before this point, like the main menu from the game's constructor, are
            // loaded by that method's loop instead.
            isInitialized = true;
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);
            Font = Game.Content.Load<SpriteFont>("gamefont");
            blankTexture = new Texture2D(GraphicsDevice, 1, 1);
            blankTexture.SetData(new[] { Color.White });

            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
            }
        }

        protected override void UnloadContent()
        {
            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Input is refreshed once here, before any HandleInput, so every screen this frame
            // sees the same snapshot.
            input.Update();

            // A copy, so screens may add or remove screens while they update.
            screensToUpdate.Clear();
            screensToUpdate.AddRange(screens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            while (screensToUpdate.Count > 0)
            {
                // Screens are taken from the end, so the topmost updates first and the two flags
                // carry down the stack.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Only screens coming in or fully on take focus or cover. A screen fading out or
                // hidden passes the flags down unchanged.
                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    // Only the topmost active screen reads the input.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(input);
                        otherScreenHasFocus = true;
                    }

                    // With a popup over the game, the popup takes the input, but the game is not
                    // marked covered and keeps transitioning on.
                    if (!screen.IsPopup)
                    {
                        coveredByOtherScreen = true;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The loop runs over a copy, so a screen may add or remove screens while drawing.
            // Hidden screens are skipped.
            foreach (GameScreen screen in screens.ToArray())
            {
                if (screen.ScreenState != ScreenState.Hidden)
                {
                    screen.Draw(gameTime);
                }
            }
        }

        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.ScreenManager = this;

            // Before the device exists, LoadContent above loads the screen instead.
            if (isInitialized)
            {
                screen.LoadContent();
            }

            screens.Add(screen);
        }

        public void RemoveScreen(GameScreen screen)
        {
            if (isInitialized)
            {
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Dropping the screen from the working copy keeps a screen removed mid-update from
            // being updated later in the same frame.
            screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            return screens.ToArray();
        }

        // Draws black over the whole viewport, alpha 0 clear to 1 fully black.
        public void FadeBackBufferToBlack(float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            SpriteBatch.Begin();
            // Color.Black times alpha scales every channel, so alpha 0.5 lays half-transparent
            // black over the frame.
            SpriteBatch.Draw(blankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.Black * alpha);
            SpriteBatch.End();
        }
    }
}
