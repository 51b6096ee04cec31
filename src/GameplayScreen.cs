/*
 * Runs one match of a grid tile-placement game as a screen: LoadContent builds the players, their
 * grid selectors and the board; Update advances turns each frame; Draw renders the board into an
 * off-screen target and then scales it onto the screen beside a score panel. On a human turn a
 * piece is placed by mouse click or by the active GridSelector. Other players choose a move either
 * by scoring each single move with CalculateCPUMove or by a MiniMax lookahead through Search.
 * Legality comes from each GridTile's canBePlacedHere, and PlayerHasLegalMoves also refreshes the
 * static LegalMoves grid that Draw reads for move hints. The game ends when no player can place
 * anywhere; tile counts from ScoreBoard then decide the win message, and a B press on any gamepad
 * restarts the board.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameStateManagement;
using System.IO;
using GridGame;

namespace GameStateManagement
{
    partial class GameplayScreen : GameScreen
    {
        public enum Difficulties
        {
            easy,
            medium,
            hard
        }

        /// <summary>
        /// Static, so every GameplayScreen shares it; LoadContent and the restart path in Update
        /// set it back to Playing.
        /// </summary>
        public static GameState currentGameState = GameState.Playing;
        /// <summary>
        /// Screen area that the board render target is stretched into; mouse clicks are mapped back
        /// to tiles through this same rectangle, so drawing and hit-testing stay in step only while
        /// both use it.
        /// </summary>
        public Rectangle boardTargetRect = new Rectangle(128, 72, 576, 576);
        
        /// <summary>
        /// 2.3 seconds (2 s plus 300 ms) that non-HardAI CPU players wait, counted in
        /// ElapsedCPUTime, before moving; HardAI players skip the wait.
        /// </summary>
        TimeSpan CPUTurnDelay = new TimeSpan(0, 0, 0, 2, 300);
        TimeSpan ElapsedCPUTime = TimeSpan.Zero;
        /// <summary>
        /// Minimum gap between placement sounds: PlaceTile plays the sound only once SoundDelay
        /// exceeds one second and then zeroes it, so a burst of placements such as
        /// FillInRemainingValidMoves makes a single sound.
        /// </summary>
        public static TimeSpan SoundThreshold = new TimeSpan(0, 0, 1);
        TimeSpan SoundDelay = TimeSpan.Zero;
        /// <summary>
        /// Static, so this initializer runs once per type load; the constructor re-reads the option
        /// so each new screen uses the size currently chosen.
        /// </summary>
        private static int GridSize = OptionsMenuScreen.gridSize;
        private int[,] TileScore;
        /// <summary>
        /// Read when the screen is constructed; InitializePlayers always fills slots 0 and 1 and
        /// the option arrays hold four entries, so the value must lie between 2 and 4.
        /// </summary>
        int numPlayers = OptionsMenuScreen.numPlayers;
        /// <summary>
        /// When true, the human branch of Update is entered without rescanning the board; each
        /// advance of currentPlayer to the next seat sets it false, so the next frame calls
        /// PlayerHasLegalMoves, which also refreshes LegalMoves for the hints.
        /// </summary>
        public bool legalMovesChecked = true;

        /// <summary>
        /// Scores a candidate board for players[currentPlayer], higher being better; Update
        /// reassigns evaluation every active frame from the current player's type before
        /// CalculateCPUMove uses it.
        /// </summary>
        private delegate float MoveEvaluationFunction(GridGame.GridTile[,] gameBoard);
        private MoveEvaluationFunction evaluation;        
        
        ContentManager content;
        
        SpriteFont gameFont;
        Song song;
        /// <summary>
        /// Atlas entry names mapped to source rectangles in levelSprites, filled by
        /// LoadLevelSprites; Draw looks up the grid, PebbleBase2 and Glass_Doodad2 entries by name,
        /// and the dictionary indexer throws KeyNotFoundException if one is absent.
        /// </summary>
        Dictionary<string, Rectangle> spriteSourceRects;
        Texture2D levelSprites;
        RenderTarget2D boardRenderTarget;
        Texture2D gameBackground;
        Texture2D blankTexture;
        private SoundEffect bleepbloop;
        private SpriteFont font;

        public enum GameState
        {
            Playing,
            GameOver
        }

        public enum PlayerType
        {
            Human,
            EasyAI,
            MediumAI,
            HardAI,
            Network
        }

        /// <summary>
        /// A value type: fields are changed in place through players[i], and a copy held in a local
        /// or passed as a parameter does not write back into the array.
        /// </summary>
        public struct Player
        {
            public PlayerType playerType;
            public PlayerIndex playerIndex;
            public Color color;
            public string playerName;
            public int score;
        }

        public Player[] players;
        /// <summary>
        /// Index into both players and gridSelectors of the seat whose turn it is; advanced modulo
        /// numPlayers after each move.
        /// </summary>
        int currentPlayer;

                
        TimeSpan elapsedThinkingTime = TimeSpan.Zero;
        TimeSpan ThinkingThreshold = new TimeSpan(0, 0, 6);
        /// <summary>
        /// Shows the Thinking box in Draw; set while a CPU player waits out its delay and right
        /// after a human mouse move, and cleared whenever the human branch of Update runs.
        /// </summary>
        bool thinking = false;
        /// <summary>
        /// Seconds accumulated in Update; Draw feeds it to a sine to pulse the hint pieces.
        /// </summary>
        double pulseTime;
        /// <summary>
        /// 0 when the screen is uncovered, rising to 1 while another screen covers it; Draw uses
        /// half of it to darken the back buffer.
        /// </summary>
        float pauseAlpha;
        private MouseState currentMouseState;
        /// <summary>
        /// Previous and current mouse states give edge detection: a click counts only on the frame
        /// the left button goes from released to pressed, so holding it down places one piece.
        /// </summary>
        private MouseState previousMouseState = Mouse.GetState();

        struct MoveScorePair
        {
            public Vector2 Move;
            public int Score;
        }

        /// <summary>
        /// The live board, indexed [row, column]; CPU evaluation and search work on boards built
        /// from it with AddMove or the copy loop in CalculateCPUMove.
        /// </summary>
        GridGame.GridTile[,] GameBoard;

        /// <summary>
        /// Static grid marking where the player most recently scanned by PlayerHasLegalMoves may
        /// place; Draw uses it to highlight hints for a human player.
        /// </summary>
        public static bool[,] LegalMoves;

        public Difficulties difficulty = Difficulties.medium;

        /// <summary>
        /// One selector per seat, in the same order as players.
        /// </summary>
        List<GridSelector> gridSelectors;

        /// <summary>
        /// Text Draw shows after game over: a color name followed by " wins!", or "Draw!".
        /// </summary>
        public string winMessage = "";
        /// <summary>
        /// Tile count per color, replaced by every ScoreBoard call, including the calls made during
        /// CPU search; only colors with at least one tile have an entry.
        /// </summary>
        public Dictionary<Color, int> scores;

        #region Game Loop Methods


        public GameplayScreen()
        {
            // Refreshes the static grid size from the options before LoadContent sizes the board
            // and the selectors from it.
            GridSize = OptionsMenuScreen.gridSize;
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        //Loads in the game assets
        public override void LoadContent()
        {
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
            gameFont = content.Load<SpriteFont>("gamefont");

            // The atlas is read before the board so the source rectangles Draw needs already
            // exist.
            LoadLevelSprites();

            font = content.Load<SpriteFont>("SpriteFont1");

            song = content.Load<Song>("song");
            // The song repeats while the game screen is up; UnloadContent stops it.
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(song);

            bleepbloop = content.Load<SoundEffect>("placeSound");

            // Players must exist before the board, because initializeGameBoard copies their colors
            // into GridTile.ColorsPlaying.
            InitializePlayers();

            initializeGameBoard();

            // A 1x1 white texture that Draw stretches and tints black to paint the box behind
            // pop-up messages.
            Color[] blankData = new Color[1];
            blankData[0] = Color.White;

            blankTexture = new Texture2D(ScreenManager.Game.GraphicsDevice, 1, 1);
            blankTexture.SetData(blankData, 0, 1);

            currentGameState = GameState.Playing;
            // Tells the XNA game loop to ignore the time spent loading, so it does not run
            // catch-up updates afterwards.
            ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Fills players from the option arrays, first supplying defaults for any array that is
        /// null, then creates one GridSelector per player and registers it as a game component;
        /// UnloadContent removes them again.
        /// </summary>
        private void InitializePlayers()
        {
            players = new Player[numPlayers];
            // With no chosen indexes, every slot gets the same controller: the controlling player
            // if there is one, else the first connected gamepad from One to Four, else
            // PlayerIndex.One. For example, with only pads Two and Four connected, all four slots
            // get Two.
            if (OptionsMenuScreen.PlayerIndexes == null)
            {
                OptionsMenuScreen.PlayerIndexes = new PlayerIndex[4];
                if (ControllingPlayer.HasValue)
                {
                    for (int i = 0; i < 4; i++)
                    {
                        OptionsMenuScreen.PlayerIndexes[i] = ControllingPlayer.Value;
                    }
                }
                else
                {
                    List<PlayerIndex> playerIndices = new List<PlayerIndex>();
                    GamePadState gs = GamePad.GetState(PlayerIndex.One);
                    if (gs.IsConnected)
                    {
                        playerIndices.Add(PlayerIndex.One);
                    }

                    gs = GamePad.GetState(PlayerIndex.Two);
                    if (gs.IsConnected)
                    {
                        playerIndices.Add(PlayerIndex.Two);
                    }

                    gs = GamePad.GetState(PlayerIndex.Three);
                    if (gs.IsConnected)
                    {
                        playerIndices.Add(PlayerIndex.Three);
                    }

                    gs = GamePad.GetState(PlayerIndex.Four);
                    if (gs.IsConnected)
                    {
                        playerIndices.Add(PlayerIndex.Four);
                    }

                    if (playerIndices.Count > 0)
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            OptionsMenuScreen.PlayerIndexes[i] = playerIndices[0];
                        }
                    }
                    else
                    {
                        for (int i = 0; i < 4; i++)
                        {
                            OptionsMenuScreen.PlayerIndexes[i] = PlayerIndex.One;
                        }
                    }
                }
            }

            // Default seating is one human followed by Easy CPU players.
            if (OptionsMenuScreen.PlayerTypes == null)
            {
                OptionsMenuScreen.PlayerTypes = new GameplayScreen.PlayerType[4];
                OptionsMenuScreen.PlayerTypes[0] = GameplayScreen.PlayerType.Human;
                OptionsMenuScreen.PlayerTypes[1] = GameplayScreen.PlayerType.EasyAI;
                OptionsMenuScreen.PlayerTypes[2] = GameplayScreen.PlayerType.EasyAI;
                OptionsMenuScreen.PlayerTypes[3] = GameplayScreen.PlayerType.EasyAI;
            }

            // Default colors; Blue becomes Color.SkyBlue through GetColor.
            if (OptionsMenuScreen.playerColors == null)
            {
                OptionsMenuScreen.playerColors = new OptionsMenuScreen.PlayerColors[4];
                OptionsMenuScreen.playerColors[0] = OptionsMenuScreen.PlayerColors.Blue;
                OptionsMenuScreen.playerColors[1] = OptionsMenuScreen.PlayerColors.Red;
                OptionsMenuScreen.playerColors[2] = OptionsMenuScreen.PlayerColors.Purple;
                OptionsMenuScreen.playerColors[3] = OptionsMenuScreen.PlayerColors.White;
            }

            // Slots 0 and 1 are filled unconditionally, and slots 2 and 3 only when numPlayers
            // reaches them.
            players[0].playerIndex = OptionsMenuScreen.PlayerIndexes[0];
            players[0].playerType = OptionsMenuScreen.PlayerTypes[0];
            players[0].color = GetColor(OptionsMenuScreen.playerColors[0]);
            players[0].score = 0;
            players[0].playerName = "Player 1";

            players[1].playerIndex = OptionsMenuScreen.PlayerIndexes[1];
            players[1].playerType = OptionsMenuScreen.PlayerTypes[1];
            players[1].color = GetColor(OptionsMenuScreen.playerColors[1]);
            players[1].score = 0;
            players[1].playerName = "Player 2";

            if (numPlayers > 2)
            {
                players[2].playerIndex = OptionsMenuScreen.PlayerIndexes[2];
                players[2].playerType = OptionsMenuScreen.PlayerTypes[2];
                players[2].color = GetColor(OptionsMenuScreen.playerColors[2]);
                players[2].score = 0;
                players[2].playerName = "Player 3";

                if (numPlayers > 3)
                {
                    players[3].playerIndex = OptionsMenuScreen.PlayerIndexes[3];
                    players[3].playerType = OptionsMenuScreen.PlayerTypes[3];
                    players[3].color = GetColor(OptionsMenuScreen.playerColors[3]);
                    players[3].score = 0;
                    players[3].playerName = "Player 4";
                }
            }

            gridSelectors = new List<GridSelector>();

            for (int i = 0; i < numPlayers; i++)
            {
                // Each selector gets its player's controller, color and the grid size, so it moves
                // over the same GridSize by GridSize cells as the board.
                gridSelectors.Add(new GridSelector(ScreenManager.Game, players[i].playerIndex, GridSize, players[i].color));
                ScreenManager.Game.Components.Add(gridSelectors[i]);
            }
        }

        /// <summary>
        /// Maps the menu color choice to a drawing color, and any value not listed falls back to
        /// white; LookupColor maps these drawing colors back to names for the win message.
        /// </summary>
        private Color GetColor(OptionsMenuScreen.PlayerColors color)
        {
            switch (color)
            {
                case OptionsMenuScreen.PlayerColors.Blue:
                    return Color.SkyBlue;
                case OptionsMenuScreen.PlayerColors.Green:
                    return Color.Green;
                case OptionsMenuScreen.PlayerColors.Grey:
                    return Color.Gray;
                case OptionsMenuScreen.PlayerColors.Orange:
                    return Color.Orange;
                case OptionsMenuScreen.PlayerColors.Pink:
                    return Color.Pink;
                case OptionsMenuScreen.PlayerColors.Purple:
                    return Color.Purple;
                case OptionsMenuScreen.PlayerColors.Red:
                    return Color.Red;
                case OptionsMenuScreen.PlayerColors.White:
                    return Color.White;
                case OptionsMenuScreen.PlayerColors.Yellow:
                    return Color.Yellow;
                default:
                    return Color.White;
            }
        }

        enum TileState
        {
            Blank,
            White,
            Black
        }

        /// <summary>
        /// Builds a fresh board of blank tiles and clears LegalMoves, on load and on restart;
        /// GridTile.ColorsPlaying is rebuilt in seat order first so the tiles see the colors of
        /// this match.
        /// </summary>
        public void initializeGameBoard()
        {
            // 64 pixels per tile. The target is later scaled into boardTargetRect. A restart
            // makes a new one, so the last game's target is released first.
            boardRenderTarget?.Dispose();
            boardRenderTarget = new RenderTarget2D(ScreenManager.GraphicsDevice, GridSize * 64, GridSize * 64);
            GridGame.GridTile.ColorsPlaying = new List<Color>();
            for (int i = 0; i < numPlayers; i++)
            {
                GridGame.GridTile.ColorsPlaying.Add(players[i].color);
            }
            LegalMoves = new bool[GridSize, GridSize];
            GameBoard = new GridGame.GridTile[GridSize, GridSize];
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    GameBoard[i, j] = new GridGame.GridTile();
                    LegalMoves[i, j] = false;
                }
            }
            // Called once every tile exists; every board built in this class, including the ones
            // built for CPU evaluation and search, goes through LinkNeighbors before a color is
            // set on it.
            LinkNeighbors(ref GameBoard);
        }

        // Unloads the content for the level.
        public override void UnloadContent()
        {
            // Stops the repeating song and takes the selectors out of Game.Components so they stop
            // updating once this screen is gone.
            MediaPlayer.Stop();
            content.Unload();

            for (int i = 0; i < gridSelectors.Count; i++)
            {
                ScreenManager.Game.Components.Remove(gridSelectors[i]);
            }
        }

        /// <summary>
        /// Recomputes each player's score from a full recount of the board rather than adding one,
        /// so it stays correct when a placement changes other tiles; a color with no tiles scores
        /// 0.
        /// </summary>
        void UpdateScore()
        {
            Dictionary<Color,int> scores = ScoreBoard(GameBoard);
            for (int i = 0; i < numPlayers; i++)
            {
                if (scores.ContainsKey(players[i].color))
                {
                    players[i].score = scores[players[i].color];
                }
                else
                {
                    players[i].score = 0;
                }
            }
        }

        /// <summary>
        /// Each active frame picks the current player's evaluation, then either waits for the
        /// human's input, makes the CPU's move after its delay, or, when the current player cannot
        /// move, hands the turn on or ends the game. Afterwards only the current human player's
        /// selector is left active.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen keeps the base class from transitioning this
            // screen off while the pause menu is on top; pausing is handled here through
            // pauseAlpha and the selectors' paused flag.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Gradually fade in or out depending on whether we are covered by the pause screen.
            pulseTime += gameTime.ElapsedGameTime.TotalSeconds;
            SoundDelay += gameTime.ElapsedGameTime;

            if (coveredByOtherScreen)
            {
                // Steps of 1/32 per update, so a full fade in or out takes 32 updates.
                pauseAlpha = Math.Min(pauseAlpha + (1f / 32), 1);
                for (int i = 0; i < numPlayers; i++)
                {
                    gridSelectors[i].paused = true;
                }
            }
            else
            {
                pauseAlpha = Math.Max(pauseAlpha - (1f / 32), 0);
                for (int i = 0; i < numPlayers; i++)
                {
                    gridSelectors[i].paused = false;
                }
            }

                

            if (IsActive)
            {
                previousMouseState = currentMouseState;
                currentMouseState = Mouse.GetState();
                
                // HardAI is given EvaluateNewBoard_Medium here; HardAI moves are chosen by Search,
                // which scores boards with EvaluateBoard and does not call this delegate.
                switch (players[currentPlayer].playerType)
                {
                    case PlayerType.EasyAI:
                        evaluation = EvaluateNewBoard_Easy;
                        break;
                    case PlayerType.MediumAI:
                        evaluation = EvaluateNewBoard_Medium;
                        break;
                    case PlayerType.HardAI:
                        evaluation = EvaluateNewBoard_Medium;
                        break;
                    default:
                        evaluation = EvaluateNewBoard_Easy;
                        break;
                }
                if (currentGameState == GameState.Playing)
                {
                    // When legalMovesChecked is false, PlayerHasLegalMoves runs, and refreshes
                    // LegalMoves, before the player type is tested, so it runs for CPU seats too.
                    if ((legalMovesChecked ||PlayerHasLegalMoves(GameBoard, players[currentPlayer])) && players[currentPlayer].playerType == PlayerType.Human)
                    {
                        // ... make move
                        // get location
                        thinking = false;
                        // If the left mouse button is clicked, check if it is in a legal tile. If so, place a piece there
                        if (currentMouseState.LeftButton == ButtonState.Pressed && previousMouseState.LeftButton != ButtonState.Pressed)
                        {
                            // The click must fall inside boardTargetRect, where Draw scales the
                            // board render target, GridSize tiles on each side.
                            if (boardTargetRect.Contains(currentMouseState.X, currentMouseState.Y))
                            {
                                // Mouse X gives the column and mouse Y the row. With GridSize 8
                                // and the default rectangle, a click at (300, 200) gives column
                                // (300 - 128) * 8 / 576 = 2 and row (200 - 72) * 8 / 576 = 1, so
                                // row 1, column 2 is tried.
                                int X = (currentMouseState.X - boardTargetRect.X) * GridSize / boardTargetRect.Width;
                                int Y = (currentMouseState.Y - boardTargetRect.Y) * GridSize / boardTargetRect.Height;
                                // isLegalMove and PlaceTile take the row first, so Y comes before
                                // X and the move vector holds (row, column), matching
                                // GameBoard[row, column].
                                if (isLegalMove(GameBoard, Y, X, players[currentPlayer]))
                                {
                                    PlaceTile(new Vector2(Y, X));

                                    // Passes control to the next player
                                    currentPlayer = (currentPlayer + 1) % numPlayers;
                                    legalMovesChecked = false;

                                    thinking = true;
                                }
                            }
                        }

                       // Another method of selecting tiles using a grid-selector-like device which is selected using the gamepad or keyboard.

                        if (gridSelectors[currentPlayer].clicked)
                        {
                            // The click flag is consumed even when the move is illegal, so the
                            // selector must be clicked again; GridPosition.X is the column and
                            // GridPosition.Y the row.
                            gridSelectors[currentPlayer].clicked = false;
                            int X = (int) gridSelectors[currentPlayer].GridPosition.X;
                            int Y = (int) gridSelectors[currentPlayer].GridPosition.Y;

                            if (isLegalMove(GameBoard, Y, X, players[currentPlayer]))
                            {
                                PlaceTile(new Vector2(Y, X));

                                // Passes control to the next player
                                currentPlayer = (currentPlayer + 1) % numPlayers;
                                legalMovesChecked = false;
                            }

                        }
                    }

                    // If the player in question doesn't have any valid moves left, check to see if any other players can make a move

                    else if(PlayerHasLegalMoves(GameBoard, players[currentPlayer]))
                    {
                        // Non-HardAI CPUs move only once ElapsedCPUTime passes CPUTurnDelay;
                        // HardAI moves on the first frame of its turn.
                        if (ElapsedCPUTime > CPUTurnDelay || players[currentPlayer].playerType == PlayerType.HardAI)
                        {
                            legalMovesChecked = true;
                            // HardAI uses the MiniMax Search, and other CPU types use
                            // CalculateCPUMove with the delegate chosen above; a null result
                            // leaves the board unchanged, but the turn still passes.
                            Vector2? bestMove = players[currentPlayer].playerType == PlayerType.HardAI ? Search(GameBoard, currentPlayer) : CalculateCPUMove(GameBoard);
                            if(bestMove != null)
                                PlaceTile(bestMove.Value);
                            // The turn passes whether or not a move was found, and ElapsedCPUTime
                            // restarts for the next CPU.
                            currentPlayer = (currentPlayer + 1) % numPlayers;
                            legalMovesChecked = false;
                            ElapsedCPUTime = TimeSpan.Zero;
                        }
                        else
                        {
                            // Waiting frames add their elapsed time toward the delay and keep the
                            // Thinking box up.
                            ElapsedCPUTime += gameTime.ElapsedGameTime;
                            thinking = true;
                        }
                    }
                    else
                    {
                        // Take note of all the players who still have possible moves available
                        List<int> playersWithMoves = new List<int>();
                        // Seats are collected in order; each call also rewrites LegalMoves,
                        // leaving it set for the last seat scanned.
                        for (int i = 0; i < numPlayers; i++)
                        {
                            if (PlayerHasLegalMoves(GameBoard, players[i]))
                            {
                                playersWithMoves.Add(i);
                            }
                        }

                        // Forces the list into a sequence of moves, instead of the checkerboard nonsense that just passes moves back and forth.

                        // If only one player has moves available, give the turn to that player, and just fill in whatever valid moves remain.

                        if (playersWithMoves.Count == 1)
                        {
                            // The one player who can still move takes every cell legal for it in a
                            // single row-major pass; currentPlayer is set first because PlaceTile
                            // colors tiles with players[currentPlayer].color.
                            currentPlayer = playersWithMoves[0];
                            FillInRemainingValidMoves(playersWithMoves[0]);
                        }
                      
                        // Check to see if there are any valid moves left.... if not, Game Over.
                        if (!LegalMovesRemain(GameBoard))
                        {
                            currentGameState = GameState.GameOver;
                            scores = ScoreBoard(GameBoard);
                            // Counts are copied out of the dictionary so they can be sorted.
                            List<int> tileCounts = new List<int>();
                            for (int i = 0; i < scores.Count; i++)
                            {
                                 tileCounts.Add(scores[scores.Keys.ElementAt(i)]);
                            }
                            tileCounts.Sort();
                            tileCounts.Reverse();
                            // tileCounts is in descending order. There is a single winner only if
                            // one color owns tiles or the top count is strictly greater than the
                            // second. For example, counts 10, 10, 5 give "Draw!".
                            // Colors with no tiles are absent from scores, so they never tie.
                            if (tileCounts.Count == 1 || tileCounts[0] > tileCounts[1])
                            {
                                for (int i = 0; i < scores.Count; i++)
                                {
                                    // With a strictly highest count only one color matches, and
                                    // its name forms the message.
                                    if (scores[scores.Keys.ElementAt(i)] == tileCounts[0])
                                    {
                                        winMessage = LookupColor(scores.Keys.ElementAt(i)) + " wins!";
                                    }
                                }
                            }
                            else
                            {
                                winMessage = "Draw!";
                            }
                        }
                        else {
                            // Someone can still move, so the turn passes to the next seat and the
                            // next frame handles that player.
                            currentPlayer = (currentPlayer + 1) % numPlayers;
                            legalMovesChecked = false;
                        }  
                    }

                    
                }
                // If the game is over, wait for a restart.
                else
                {
                    // If B is pressed on any game controller, start a new game
                    if (GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.B) ||
                        GamePad.GetState(PlayerIndex.Two).IsButtonDown(Buttons.B) ||
                        GamePad.GetState(PlayerIndex.Three).IsButtonDown(Buttons.B) ||
                        GamePad.GetState(PlayerIndex.Four).IsButtonDown(Buttons.B))
                    {
                        // The new game opens with the seat after the one current when the game
                        // ended; player scores are recounted at the next placement.
                        initializeGameBoard();
                        currentPlayer = (currentPlayer + 1) % numPlayers;
                        legalMovesChecked = false;
                        currentGameState = GameState.Playing;
                    }
                }

                // Deactivates every selector and then reactivates only the current human's, so a
                // CPU turn or a finished game leaves no selector taking input.
                for (int i = 0; i < gridSelectors.Count; i++)
                {
                    gridSelectors[i].isActive = false;
                }

                if (currentGameState == GameState.Playing && players[currentPlayer].playerType == PlayerType.Human)
                {
                    gridSelectors[currentPlayer].isActive = true;
                }
            }
        }
        
        /// <summary>
        /// Places the given player's color on each cell that is legal for it, scanning row-major;
        /// legality is checked per cell after the earlier placements, so a cell that becomes legal
        /// behind the scan stays empty until a later call. PlaceTile uses currentPlayer, so callers
        /// must first set currentPlayer to the same seat, as Update does.
        /// </summary>
        public void FillInRemainingValidMoves(int playerIndex)
        {
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    if (isLegalMove(GameBoard, i, j, players[playerIndex]))
                    {
                        PlaceTile(new Vector2(i, j));
                    }
                }
            }
        }

        /// <summary>
        /// location holds (row, column). The tile is colored, all scores are recounted, and the
        /// sound plays only if more than SoundThreshold has passed since the last one.
        /// </summary>
        private void PlaceTile(Vector2 location)
        {
            // Just add the tile and increase the score
            GameBoard[(int)location.X, (int)location.Y].SetColor(players[currentPlayer].color);
            UpdateScore();
            if (SoundDelay > SoundThreshold)
            {
                bleepbloop.Play(0.1f, 0.0f, 0.0f);
                SoundDelay = TimeSpan.Zero;
            }
        }
        #region Functions for Picking CPU Moves
        // Runs through all possible moves to find the one that has the highest 'evaluation'
        private Vector2? CalculateCPUMove(GridGame.GridTile[,] gameBoard)
        {
            // Collects every legal cell for the current player, tries each on a new board built
            // from the tiles, and scores the result with evaluation. best starts at index 0 and
            // moves only on a strictly higher value, so ties go to the earliest move in row-major
            // order; for example, values 3, 5, 5 pick index 1.
            int best = 0;
            List<Vector2> bestMoves = new List<Vector2>();
            List<float> moveValues = new List<float>();

            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    if (isLegalMove(GameBoard, i, j, players[currentPlayer]))
                    {
                        bestMoves.Add(new Vector2(i, j));
                    }
                }
            }

            

            for (int i = 0; i < bestMoves.Count; i++)
            {
                GridGame.GridTile[,] testBoard = new GridGame.GridTile[GridSize, GridSize];

                for (int j = 0; j < GridSize; j++)
                {
                    for (int k = 0; k < GridSize; k++)
                    {
                        testBoard[j, k] = new GridGame.GridTile(gameBoard[j, k]);
                    }
                }
                LinkNeighbors(ref testBoard);

                testBoard[(int)bestMoves[i].X, (int)bestMoves[i].Y].SetColor(players[currentPlayer].color);
                moveValues.Add(evaluation(testBoard));
                if(moveValues[moveValues.Count-1] > moveValues[best])
                {
                    best = moveValues.Count - 1;
                }
            }
            // With no legal move the loops above do nothing and null is returned; Update still
            // passes the turn.
            if (bestMoves.Count == 0)
                return null;

            GridGame.GridTile[,] stupid = new GridGame.GridTile[GridSize, GridSize];
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    stupid[i, j] = new GridGame.GridTile();
                }
            }
            LinkNeighbors(ref stupid);

            stupid[(int)bestMoves[best].X, (int)bestMoves[best].Y].SetColor(players[currentPlayer].color);
            evaluation(stupid);
            return bestMoves[best];
        }

        // Checks to see if the player has any valid moves left
        private bool PlayerHasLegalMoves(GridTile[,] gameBoard, Player currentPlayer)
        {
            // Scans the whole board without stopping at the first hit, because every cell of
            // LegalMoves is rewritten for this player. MiniMax calls it as well, so after a search
            // LegalMoves holds the last board searched until Update scans again.
            bool retVal = false;

            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    if(isLegalMove(gameBoard, i, j, currentPlayer))
                    {
                        //Display Valid Moves (See 'Draw' Method)
                        LegalMoves[i, j] = true;
                        retVal = true;
                    }
                    else
                    {
                        LegalMoves[i, j] = false;
                    }
                }
            }

            return retVal;
        }

        // Generic First Choice
        private float EvaluateNewBoard_Easy(GridGame.GridTile[,] gameBoard)
        {
            // Just look at the total number of tiles owned by each player
            float retVal = 0;

            // Tiles owned by the current player are much more valuable
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    // Each own tile counts 1 for itself, plus 0.25 from each in-bounds orthogonal
                    // neighbor cell that checks it, whatever that cell holds. A corner tile is
                    // therefore worth 1.5, an edge tile 1.75 and an interior tile 2.
                    retVal += gameBoard[i, j].CurrentColor == players[currentPlayer].color ? 1 : 0;

                    if (i > 0)
                    {
                        retVal += gameBoard[i - 1, j].CurrentColor == players[currentPlayer].color ? .25f : 0;
                    }
                    if (i < GridSize - 1)
                    {
                        retVal += gameBoard[i + 1, j].CurrentColor == players[currentPlayer].color ? .25f : 0;
                    }
                    if (j > 0)
                    {
                        retVal += gameBoard[i, j - 1].CurrentColor == players[currentPlayer].color ? .25f : 0;
                    }
                    if (j < GridSize - 1)
                    {
                        retVal += gameBoard[i, j + 1].CurrentColor == players[currentPlayer].color ? .25f : 0;
                    }
                }
            }
            return retVal;
        }

        // Superior Play
        private float EvaluateNewBoard_Medium(GridGame.GridTile[,] gameBoard)
        {
            //Highest weighted towards capturing empty squares (See 'Move Hints Enabled')
            TileScore = new int[GridSize, GridSize];

            // Sums, for every cell, each player's influence raised to the power 1.5, added for
            // players[currentPlayer] and subtracted for everyone else, then adds 100 per own tile
            // and subtracts 100 per opposing tile. An influence of 4 contributes 8, so one extra
            // own tile outweighs an influence swing of up to about 21 (21^1.5 is about 96).
            float retVal = 0;
            Dictionary<Color, int> numTilesPerPlayer = new Dictionary<Color,int>();
            for(int i = 0; i < numPlayers; i++)
            {
                numTilesPerPlayer.Add(players[i].color, 0);
            }

            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    if (gameBoard[i, j].CurrentColor != null)
                    {
                        // Every occupied tile's color must be one of the players' colors, or this
                        // dictionary lookup throws KeyNotFoundException.
                        numTilesPerPlayer[(Color)gameBoard[i, j].CurrentColor]++;
                    }
                    for (int k = 0; k < numPlayers; k++)
                    {
                        if (k == currentPlayer)
                        {
                            retVal += (float)Math.Pow(gameBoard[i, j].GetInfluenceValue(players[k].color), 1.5d);
                        }
                        else
                        {
                            retVal -= (float)Math.Pow(gameBoard[i, j].GetInfluenceValue(players[k].color), 1.5d);
                        }
                    }
                }
            }
            // This adds 100 per own tile and subtracts 100 per opposing tile, as counted into
            // numTilesPerPlayer above.
            for(int i = 0; i < numPlayers; i++)
            {
                retVal += numTilesPerPlayer[players[i].color] * ((i == currentPlayer) ? 100 : -100);
            }

            return retVal;
        }
        #endregion

        // Normal Rules
        private bool isLegalMove(GridGame.GridTile[,] gameBoard, int row, int column, Player currentPlayer)
        {
            // Legality is decided by the tile for the given color alone; the player's other fields
            // are not used.
            return gameBoard[row, column].canBePlacedHere(currentPlayer.color);
        }

        private Color? GetTileState(int row, int column)
        {
            if (row < 0 || row >= GridSize || column < 0 || column >= GridSize)
            {
                return null;
            }
            
            return GameBoard[row, column].CurrentColor;
        }

        public Dictionary<Color, int> ScoreBoard(GridGame.GridTile[,] gameGrid)
        {
            // Counts tiles per color on the given grid, which need not be GameBoard; colors with
            // no tiles get no key. For example, 3 red and 2 blue tiles give {Red: 3, Blue: 2}. The
            // result is also stored in the scores field.
            scores = new Dictionary<Color, int>();
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {

                    if (gameGrid[i, j].CurrentColor != null)
                    {
                        if (scores.ContainsKey((Color)gameGrid[i, j].CurrentColor))
                        {
                            scores[(Color)gameGrid[i, j].CurrentColor] += 1;
                        }
                        else
                        {
                            scores.Add((Color)gameGrid[i, j].CurrentColor, 1);
                        }
                    }
                }
            }

            return scores;
        }
        

        public List<Vector2> GetLegalMoves(GridGame.GridTile[,] gameBoard, int playerIndex)
        {
            // Legal cells as (row, column) vectors in row-major order; Search and MiniMax try
            // moves in this order.
            List<Vector2> retVal = new List<Vector2>();
            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    if (isLegalMove(gameBoard, i, j, players[playerIndex]))
                    {
                        retVal.Add(new Vector2(i, j));
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Writes the grid to the console with dashes and bars between cells: a space for empty, R
        /// for red and B for any other color.
        /// </summary>
        public void ShowGrid(GridGame.GridTile[,] gameBoard)
        {
            Console.WriteLine();
            for (int j = 0; j < GridSize; j++)
            {
                Console.Write("--");
            }
            Console.Write("-");
            Console.WriteLine();
            for (int i = 0; i < GridSize; i++)
            {
                Console.Write("|");
                for (int j = 0; j < GridSize; j++)
                {
                    if (gameBoard[i, j].CurrentColor == null)
                    {
                        Console.Write(" ");
                    }
                    else if (gameBoard[i, j].CurrentColor == Color.Red)
                    {
                        Console.Write("R");
                    }
                    else
                    {
                        Console.Write("B");
                    }
                    Console.Write("|");
                }
                Console.WriteLine();
                Console.Write("-");
                for (int j = 0; j < GridSize; j++)
                {
                    Console.Write("--");
                }
                Console.WriteLine();
            }
        }
        
        public Vector2 Search(GridGame.GridTile[,] gameBoard, int playerIndex)
        {
            // Picks out the target number of potential moves to explore in depth based on how complex the game is
            int searchDepth = ((numPlayers == 2 && GridSize > 6) || (numPlayers == 3 && GridSize > 4) || (numPlayers == 4)) ? 0 : 1;

            List<Vector2> legalMoves = GetLegalMoves(gameBoard, playerIndex);

            List<Vector3> scores = new List<Vector3>();
            for (int i = 0; i < legalMoves.Count; i++)
            {
                GridGame.GridTile[,] testBoard = AddMove(gameBoard, (int)legalMoves[i].X, (int)legalMoves[i].Y, players[playerIndex].color);

                // Each entry packs row, column and the MiniMax value into a Vector3, from which
                // MaxScore picks the first highest.
                scores.Add(new Vector3(legalMoves[i].X, legalMoves[i].Y, MiniMax(testBoard, (playerIndex + 1) % numPlayers, playerIndex, searchDepth)));
            }
            Vector3 bestMove = MaxScore(scores);

            return new Vector2(bestMove.X, bestMove.Y);
        }

        /// <summary>
        /// Scores gameBoard from targetPlayerIndex's side: the target takes its highest child value
        /// and every other player the lowest for the target. depth drops by one only after the
        /// target moves or passes, so one unit is a full round of turns, and the search stops at
        /// depth 0 or when no player can move, returning EvaluateBoard.
        /// </summary>
        public int MiniMax(GridGame.GridTile[,] gameBoard, int currentPlayerIndex, int targetPlayerIndex, int depth)
        {

            if (!LegalMovesRemain(gameBoard) || depth <= 0)
            {
                return EvaluateBoard(gameBoard, targetPlayerIndex);
            }

            if (!PlayerHasLegalMoves(gameBoard, players[currentPlayerIndex]))
            {
                // A player without moves passes without branching, and the turn rotates as it does
                // in Update.
                return MiniMax(gameBoard, (currentPlayerIndex + 1) % numPlayers, targetPlayerIndex, targetPlayerIndex == currentPlayerIndex ? depth - 1 : depth);
            }
            else
            {
                List<Vector2> legalMoves = GetLegalMoves(gameBoard, currentPlayerIndex);

                // Start values that the first child value replaces: -99999 when maximizing, 999999
                // when minimizing.
                int extremeValue = (currentPlayerIndex == targetPlayerIndex) ? -99999 : 999999;

                for (int i = 0; i < legalMoves.Count; i++)
                {
                    GridGame.GridTile[,] testBoard = AddMove(gameBoard, (int)legalMoves[i].X, (int)legalMoves[i].Y, players[currentPlayerIndex].color);
                    
                    int currentValue = MiniMax(testBoard, (currentPlayerIndex + 1) % numPlayers, targetPlayerIndex, targetPlayerIndex == currentPlayerIndex ? depth - 1 : depth);
                    if (currentPlayerIndex == targetPlayerIndex ? currentValue > extremeValue : currentValue < extremeValue)
                    {
                        extremeValue = currentValue;
                    }
                }
                return extremeValue;
            }
            
        }

        /// <summary>
        /// Returns a new board of tiles built from gameBoard's, linked, with color set at (row,
        /// column); SetColor acts on the new board's tile objects, and gameBoard's tiles are not
        /// passed to it.
        /// </summary>
        public GridGame.GridTile[,] AddMove(GridGame.GridTile[,] gameBoard, int row, int column, Color color)
        {
            GridGame.GridTile[,] newBoard = new GridGame.GridTile[GridSize, GridSize];

            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    newBoard[i, j] = new GridGame.GridTile(gameBoard[i, j]);
                }
            }
            LinkNeighbors(ref newBoard);
            newBoard[row, column].SetColor(color);
            return newBoard;
        }

        /// <summary>
        /// Returns true as soon as any player has any legal cell, checking seats in order; Update
        /// and MiniMax treat false as the end of the game.
        /// </summary>
        public bool LegalMovesRemain(GridGame.GridTile[,] gameBoard)
        {
            for (int k = 0; k < numPlayers; k++)
            {
                for (int i = 0; i < GridSize; i++)
                {
                    for (int j = 0; j < GridSize; j++)
                    {
                        if (gameBoard[i, j].canBePlacedHere(players[k].color))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first entry with the highest Z, since later ties do not replace it; an empty
        /// list gives (-1, -1, -1).
        /// </summary>
        Vector3 MaxScore(List<Vector3> scores)
        {
            int maxScore = -999999;
            Vector3 maxAction = new Vector3(-1,-1,-1);
            for (int i = 0; i < scores.Count; i++)
            {
                if (scores[i].Z > maxScore)
                {
                    maxAction.X = scores[i].X;
                    maxAction.Y = scores[i].Y;
                    maxAction.Z = scores[i].Z;

                    maxScore = (int)scores[i].Z;
                }
            }
            return maxAction;
        }

        Vector3 MinScore(List<Vector3> scores)
        {
            int minScore = 9999999;
            Vector3 minAction = new Vector3(-1, -1, -1);
            for (int i = 0; i < scores.Count; i++)
            {
                if (scores[i].Z < minScore)
                {
                    minAction.X = scores[i].X;
                    minAction.Y = scores[i].Y;
                    minAction.Z = scores[i].Z;

                    minScore = (int)scores[i].Z;
                }
            }
            return minAction;
        }

        /// <summary>
        /// Material comes first: own tiles minus all opposing tiles, times 15, so 10 own against 6
        /// and 3 gives (10 - 9) * 15 = 15. Then, per cell, CanPlaceHere lists the colors that may
        /// go there and adjusts the score.
        /// </summary>
        public int EvaluateBoard(GridGame.GridTile[,] board, int playerIndex)
        {
            Dictionary<Color, int> scores = ScoreBoard(board);

            int score = 0;
            for (int j = 0; j < numPlayers; j++)
            {
                if (scores.ContainsKey(players[j].color))
                {
                    score = playerIndex == j ? score + scores[players[j].color] : score - scores[players[j].color];
                }
            }

            score *= 15;

            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    List<Color> potentialColors = board[i, j].CanPlaceHere();
                    // +20 when the target may place on a tile held by another color.
                    if (potentialColors.Contains(players[playerIndex].color) && board[i,j].CurrentColor != null && board[i,j].CurrentColor != players[playerIndex].color)
                    {
                        score += 20;
                    }
                    for (int k = 0; k < numPlayers; k++)
                    {
                        // -20 once per target-held tile that at least one opponent may place on;
                        // break keeps a second opponent from doubling it.
                        if (k != playerIndex && potentialColors.Contains(players[k].color) && board[i, j].CurrentColor != null && board[i, j].CurrentColor == players[playerIndex].color)
                        {
                            score -= 20;
                            break;
                        }
                    }
                    // +3 for an empty cell the target may take, and the next check adds 6 more
                    // when it is the only color allowed there, so such a cell adds 9.
                    if (potentialColors.Contains(players[playerIndex].color) && board[i, j].CurrentColor == null)
                    {
                        score += 3;
                    }
                    if (potentialColors.Contains(players[playerIndex].color) && potentialColors.Count == 1 && board[i, j].CurrentColor == null)
                    {
                        score += 6;
                    }
                }
            }

            return score;
        }
#endregion        

        // Move tile with keyboard or game controller
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;

            // ControllingPlayer must be set, since .Value on an empty Nullable throws
            // InvalidOperationException.
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            // True when this player's pad is no longer connected although InputState recorded it
            // as connected earlier, so unplugging the controller opens the pause menu.
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];

            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                ScreenManager.AddScreen(new PauseMenuScreen(), ControllingPlayer);
            }
        }


        /// <summary>
        /// Draws in two passes: the board, pieces, hints, selectors and pop-up box go into
        /// boardRenderTarget at 64 pixels per tile, then the background, the scaled board and the
        /// score panel go onto the back buffer. The render target is unset between the passes,
        /// before the second Begin.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            ScreenManager.Game.GraphicsDevice.SetRenderTarget(boardRenderTarget);
            ScreenManager.Game.GraphicsDevice.Clear(Color.White);

            spriteBatch.Begin(SpriteSortMode.Deferred,BlendState.AlphaBlend);

            for (int i = 0; i < GridSize; i++)
            {
                for (int j = 0; j < GridSize; j++)
                {
                    // Checkerboard tile chosen by row and column parity, so row 1, column 2 uses
                    // "grid10"; i is the row and sets the y position.
                    spriteBatch.Draw(levelSprites,
                        new Rectangle(j * 64, i * 64, 64, 64),
                        spriteSourceRects["grid" + (i % 2) + (j % 2)],
                        Color.White);
                    if (GameBoard[i, j].CurrentColor != null)
                    {
                        // Pieces are centered in the tile by drawing at its center with the
                        // sprite's center as origin; the base is scaled to 0.8 and the glass
                        // overlay drawn at full size, both tinted with the owner's color
                        // multiplied by 0.75.
                        spriteBatch.Draw(levelSprites,
                            new Vector2(j * 64 + 32, i * 64 + 32),
                            spriteSourceRects["PebbleBase2"],
                            ((Color)GameBoard[i, j].CurrentColor) * .75f,
                            0.0f,
                            new Vector2(spriteSourceRects["PebbleBase2"].Width / 2f, spriteSourceRects["PebbleBase2"].Height / 2f),
                            0.8f,
                            SpriteEffects.None,
                            0.0f);
                        spriteBatch.Draw(levelSprites,
                            new Vector2(j * 64 + 32, i * 64 + 32),
                            spriteSourceRects["Glass_Doodad2"],
                            ((Color)GameBoard[i, j].CurrentColor) * .75f,
                            0.0f,
                            new Vector2(spriteSourceRects["Glass_Doodad2"].Width / 2f, spriteSourceRects["Glass_Doodad2"].Height / 2f),
                            1,
                            SpriteEffects.None,
                            0.0f);
                    }
                    // Hints appear only on human turns with the option on, on the cells LegalMoves
                    // marks for the last seat scanned.
                    if(OptionsMenuScreen.MoveHintsEnabled && players[currentPlayer].playerType == PlayerType.Human && LegalMoves[i, j])
                    {
                        // 'Hint' System for Highlighting Valid Moves
                        double highlight = 0.25d;
                        // Tint strength is highlight + sin(4t) / 4 * highlight, swinging between
                        // 0.75 and 1.25 times highlight about every 1.57 seconds: 0.19 to 0.31 on
                        // an empty cell, 0.38 to 0.63 on an occupied one so it shows over the
                        // piece.
                        if(GameBoard[i,j].CurrentColor != null)
                        {
                            highlight = 0.5d;
                        }

                        spriteBatch.Draw(levelSprites,
                            new Vector2(j * 64 + 32, i * 64 + 32),
                            spriteSourceRects["PebbleBase2"],
                            players[currentPlayer].color * (float)((Math.Sin(pulseTime * 4) / 4 * highlight) + highlight),
                            0.0f,
                            new Vector2(spriteSourceRects["PebbleBase2"].Width / 2f, spriteSourceRects["PebbleBase2"].Height / 2f),
                            0.8f,
                            SpriteEffects.None,
                            0.0f);
                        spriteBatch.Draw(levelSprites,
                            new Vector2(j * 64 + 32, i * 64 + 32),
                            spriteSourceRects["Glass_Doodad2"],
                            players[currentPlayer].color * (float)((Math.Sin(pulseTime * 4) / 4 * highlight) + highlight),
                            0.0f,
                            new Vector2(spriteSourceRects["Glass_Doodad2"].Width / 2f, spriteSourceRects["Glass_Doodad2"].Height / 2f),
                            1,
                            SpriteEffects.None,
                            0.0f);
                    }
                }
            }


            for (int i = 0; i < numPlayers; i++)
            {
                // Selectors are drawn into the board target, so they scale with the board.
                gridSelectors[i].Draw(gameTime, spriteBatch);
            }

            // The way this works is a bit hackey. There are two types of pop up messages. Game Over, and thinking.
            // Thinking is documented weirdly. It is self explanatory as soon as thinking is true
            // Game over is set off when currentGameState is set to GameState.Gameover in the Update method

            if (currentGameState == GameState.GameOver)
            {
                // The message is centered in the board target over a black box from blankTexture
                // that extends 10 pixels beyond its measured size on each side; the game-over
                // message takes precedence over Thinking.
                spriteBatch.Draw(blankTexture, new Rectangle((boardRenderTarget.Width - (int)font.MeasureString(winMessage).X)/2 - 10, (boardRenderTarget.Height - (int)font.MeasureString(winMessage).Y)/2 - 10, (int)font.MeasureString(winMessage).X + 20, (int)font.MeasureString(winMessage).Y + 20), Color.Black);
                spriteBatch.DrawString(font, winMessage, new Vector2((boardRenderTarget.Width - font.MeasureString(winMessage).X) / 2, (boardRenderTarget.Height - font.MeasureString(winMessage).Y) / 2), Color.Red);
            }
            else if (thinking == true)
            {
                spriteBatch.Draw(blankTexture, new Rectangle((boardRenderTarget.Width - (int)font.MeasureString("Thinking...").X) / 2 - 10, (boardRenderTarget.Height - (int)font.MeasureString("Thinking...").Y) / 2 - 10, (int)font.MeasureString("Thinking...").X + 20, (int)font.MeasureString("Thinking...").Y + 20), Color.Black);
                spriteBatch.DrawString(font, "Thinking...", new Vector2((boardRenderTarget.Width - font.MeasureString("Thinking...").X) / 2, (boardRenderTarget.Height - font.MeasureString("Thinking...").Y) / 2), Color.Red);
            }

            spriteBatch.End();

            // Back to the back buffer, which is cleared, then gets the background and the board
            // stretched from its render-target size into boardTargetRect.
            ScreenManager.Game.GraphicsDevice.SetRenderTarget(null);
            ScreenManager.Game.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();
            spriteBatch.Draw(gameBackground, Vector2.Zero, Color.White);
            spriteBatch.Draw(boardRenderTarget, boardTargetRect, Color.White);

            // Panel text is centered in a 402-pixel column starting at x = 750: the turn label at
            // y 90, then each player's name at 140 + 100i and score at 190 + 100i, so a fourth
            // player's score sits at y 490; the loop also stops at the first player without a
            // name.
            spriteBatch.DrawString(gameFont, players[currentPlayer].playerName + "'s Turn", new Vector2(750 + (402 - gameFont.MeasureString(players[currentPlayer].playerName + "'s Turn").X) / 2, 90), players[currentPlayer].color);
            for (int i = 0; i < numPlayers && players[i].playerName != null; i++)
            {
                spriteBatch.DrawString(gameFont, players[i].playerName, new Vector2(750 + (402-gameFont.MeasureString(players[i].playerName).X)/2, 140 + i * 100), players[i].color);
                spriteBatch.DrawString(gameFont, "Score: " + players[i].score.ToString(), new Vector2(750 + (402 - gameFont.MeasureString("Score: " + players[i].score.ToString()).X) / 2, 190 + i * 100), players[i].color);
            }
            spriteBatch.End();


            base.Draw(gameTime);




            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // The transition fade and half the pause fade combine: fully transitioned on
                // (TransitionAlpha 1) with pauseAlpha 1 gives Lerp(0, 1, 0.5) = 0.5, a half-dark
                // screen.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }

        /// <summary>
        /// Turns a drawing color produced by GetColor back into its menu name for the win message;
        /// any other color gets the fallback string at the end.
        /// </summary>
        public string LookupColor(Color c)
        {
            if (c == Color.Red)
                return "Red";
            if (c == Color.SkyBlue)
                return "Blue";
            if (c == Color.Green)
                return "Green";
            if (c == Color.Yellow)
                return "Yellow";
            if (c == Color.Orange)
                return "Orange";
            if (c == Color.Purple)
                return "Purple";
            if (c == Color.Gray)
                return "Gray";
            if (c == Color.Pink)
                return "Pink";
            if (c == Color.White)
                return "White";
            return "Eveyone";
        }

        /// <summary>
        /// Reads the atlas description as a plain file under the content root, one "name = x y w h"
        /// entry per line, then loads the matching texture and the background through the content
        /// manager.
        /// </summary>
        private void LoadLevelSprites()
        {
            spriteSourceRects = new Dictionary<string, Rectangle>();

            string spriteSheetTextPath = Path.Combine(content.RootDirectory, "PebbleGameAtlas.txt");

            using (StreamReader stream = new StreamReader(spriteSheetTextPath))
            {
                while (!stream.EndOfStream)
                {
                    string line = stream.ReadLine();
                    // Each line must contain '=' and, after trimming, four integers separated by
                    // single spaces, or the indexing or int.Parse throws; a repeated name throws
                    // from Dictionary.Add.
                    string[] values = line.Split('=');
                    string[] rect = values[1].Trim().Split(' ');

                    Rectangle newSpriteRect =
                        new Rectangle(int.Parse(rect[0]),
                        int.Parse(rect[1]),
                        int.Parse(rect[2]),
                        int.Parse(rect[3]));

                    spriteSourceRects.Add(values[0].Trim(), newSpriteRect);
                }
            }
            levelSprites = content.Load<Texture2D>("PebbleGameAtlas");

            gameBackground = content.Load<Texture2D>("gamebackground");
        }
    }
}
