/*
 * Runs the game window: a 400 by 400 borderless window with a play area on the left, choice
 * buttons on the right and window controls along the top. While the computer has the turn, Update
 * lets it move once per second of game time. Update then maps the held mouse button to dragging
 * the window, a button, or an edge passed through getBlockByPos to Board.clickBlock. Draw reads
 * the same Board to paint buttons, scores, dots and box owners with the sprite batch. Afterwards
 * it draws the hovered-edge preview and every drawn edge as lines through drawLine. Screen and
 * grid positions are linked by a 25-pixel dot pitch plus a per-size offset from gridOffset, used
 * the same way by drawing and by hit testing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace dotsToBlocks
{
    public class main : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        PrimitiveBatch primitiveBatch;

        SpriteFont font;
        Texture2D backgroundTexture;
        MouseState mouseState;
        MouseState lastMouseState;

        /// <summary>
        /// Seconds left before the computer may move. It counts down only during the computer's
        /// turn and restarts at 1 after each attempt, so every computer move follows a full second
        /// of its own turn.
        /// </summary>
        double lastTime = 1;
        /// <summary>
        /// Mouse position inside the window when a drag began; the window moves by the cursor's
        /// distance from this point.
        /// </summary>
        Point moveOffset;
        Stopwatch stopWatch = new Stopwatch();

        Texture2D closeTexture;
        Texture2D minimizeTexture;
        Texture2D nameTexture;
        Texture2D visitTexture;
        Texture2D visitHITexture;
        Texture2D easyTexture;
        Texture2D easyHITexture;
        Texture2D normalTexture;
        Texture2D normalHITexture;
        Texture2D hardTexture;
        Texture2D hardHITexture;
        Texture2D smallTexture;
        Texture2D smallHITexture;
        Texture2D mediumTexture;
        Texture2D mediumHITexture;
        Texture2D largeTexture;
        Texture2D largeHITexture;
        Texture2D dotTexture;
        Texture2D resetTexture;
        Texture2D resetHITexture;
        Texture2D scoreTexture;

        /// <summary>
        /// Screen position of dot (0, 0) for each Size value, indexed like Board.sizes. Small's 8
        /// dots at a 25-pixel pitch span x from 75 to 250.
        /// </summary>
        Vector2[] gridOffset = new Vector2[] { new Vector2(75, 100), new Vector2(50, 75), new Vector2(20, 55) };

        /// <summary>
        /// True from a press in the top 25 pixels until the button is released.
        /// </summary>
        bool moveFlag = false;

        /// <summary>
        /// Replaced with a new Board by the size and reset buttons, which carry over the current
        /// difficulty.
        /// </summary>
        Board gameBoard;

        public main()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // The back buffer is fixed at 400 by 400, and every hit box and draw position below is
            // an absolute pixel value inside it.
            graphics.PreferredBackBufferWidth = 400;
            graphics.PreferredBackBufferHeight = 400;
            graphics.ApplyChanges();

            base.Initialize();
            this.IsMouseVisible = true;
            // Borderless, so dragging, closing and minimizing are handled by hand in Update.
            this.Window.IsBorderless = true;
            this.IsFixedTimeStep = true;
            // 1000 ticks is 0.1 ms, so the fixed step asks for Update far more often than once a
            // frame; the computer's pace comes from lastTime, not from this.
            this.TargetElapsedTime = new TimeSpan(1000);
            // The game starts on a Small board at Normal difficulty with the human to move.
            gameBoard = new Board(Size.Small, Difficulty.Normal);
            stopWatch.Start();
        }
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            primitiveBatch = new PrimitiveBatch(graphics.GraphicsDevice);
            // Each button texture has an HI variant, which Draw shows when the button is hovered
            // or matches the board's current setting.
            backgroundTexture = Content.Load<Texture2D>("background");
            closeTexture = Content.Load<Texture2D>("close");
            minimizeTexture = Content.Load<Texture2D>("min");
            nameTexture = Content.Load<Texture2D>("name");
            visitTexture = Content.Load<Texture2D>("visit");
            visitHITexture = Content.Load<Texture2D>("visitHI");
            easyTexture = Content.Load<Texture2D>("easy");
            easyHITexture = Content.Load<Texture2D>("easyHI");
            normalTexture = Content.Load<Texture2D>("normal");
            normalHITexture = Content.Load<Texture2D>("normalHI");
            hardTexture = Content.Load<Texture2D>("hard");
            hardHITexture = Content.Load<Texture2D>("hardHI");
            smallTexture = Content.Load<Texture2D>("small");
            smallHITexture = Content.Load<Texture2D>("smallHI");
            mediumTexture = Content.Load<Texture2D>("medium");
            mediumHITexture = Content.Load<Texture2D>("mediumHI");
            largeTexture = Content.Load<Texture2D>("large");
            largeHITexture = Content.Load<Texture2D>("largeHI");
            resetTexture = Content.Load<Texture2D>("reset");
            resetHITexture = Content.Load<Texture2D>("resetHI");
            dotTexture = Content.Load<Texture2D>("dot");
            scoreTexture = Content.Load<Texture2D>("score");
            font = Content.Load<SpriteFont>("myFont");
        }
        protected override void UnloadContent()
        {
        }
        protected override void Update(GameTime gameTime)
        {
            #region PC Turn
            if (gameBoard.curTurn == Player.PC)
            {
                lastTime -= gameTime.ElapsedGameTime.TotalSeconds;
                if (lastTime <= 0)
                {
                    // busy also stays set once the game has ended or the computer found no edge,
                    // so takeTurn is not called then.
                    if (!gameBoard.busy) gameBoard.takeTurn();
                    lastTime = 1;
                }
            }
            #endregion

            mouseState = Mouse.GetState();

            #region Mouse Actions
            // Mouse coordinates are relative to the window, so moving the window by the cursor's
            // offset from the press point keeps that point under the cursor.
            if (!moveFlag && mouseState.LeftButton == ButtonState.Pressed && mouseState.Y >= 0 && mouseState.Y < 25)
            {
                moveFlag = true;
                moveOffset.X = mouseState.X;
                moveOffset.Y = mouseState.Y;
            }
            if (mouseState.LeftButton == ButtonState.Released) moveFlag = false;
            if (moveFlag) this.Window.Position = new Point(this.Window.Position.X + mouseState.X - moveOffset.X, this.Window.Position.Y + mouseState.Y - moveOffset.Y);

            // Buttons act on the held state, not on a press, so they fire every frame while the
            // button is down. A size or reset button recreates the board every frame until
            // release, and repeated board clicks on the same edge return early in clickBlock. Only
            // the link compares with lastMouseState, so it opens once per press.
            if (mouseState.LeftButton == ButtonState.Pressed && mouseState.X >= 0 && mouseState.X <= 400 && mouseState.Y >= 0 && mouseState.Y <= 400)
            {
                // The close and minimize boxes lie inside the top drag strip, so pressing them
                // also starts a drag.
                if (mouseState.X >= 380 && mouseState.X <= 395 && mouseState.Y >= 10 && mouseState.Y <= 25) Exit();
                else if (mouseState.X >= 360 && mouseState.X <= 375 && mouseState.Y >= 10 && mouseState.Y <= 25) SDL_MinimizeWindow(this.Window.Handle);
                else if (mouseState.X >= 300 && mouseState.X <= 387 && mouseState.Y >= 380 && mouseState.Y <= 394) { if (lastMouseState.LeftButton == ButtonState.Released) startProcess("http://www.gamesite.example/"); }
                else if (mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 70 && mouseState.Y <= 91) gameBoard.diff = Difficulty.Easy;
                else if (mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 100 && mouseState.Y <= 121) gameBoard.diff = Difficulty.Normal;
                else if (mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 130 && mouseState.Y <= 151) gameBoard.diff = Difficulty.Hard;
                else if (mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 190 && mouseState.Y <= 211) gameBoard = new Board(Size.Small, gameBoard.diff);
                else if (mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 220 && mouseState.Y <= 241) gameBoard = new Board(Size.Medium, gameBoard.diff);
                else if (mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 250 && mouseState.Y <= 271) gameBoard = new Board(Size.Large, gameBoard.diff);
                else if (mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 310 && mouseState.Y <= 331) gameBoard = new Board(gameBoard.gridSize, gameBoard.diff);
                else if (mouseState.Y >= 40 && mouseState.X <= 320)
                {
                    // Anything at or below y 40 and left of x 320 maps to the nearest edge,
                    // clamped onto the grid. clickBlock ignores it unless it is the human's turn.
                    gameBoard.clickBlock(getBlockByPos(new Vector2(mouseState.X, mouseState.Y)), true);
                }


            }
            // Stored after handling, so the next frame can tell a new press from a held button.
            lastMouseState = mouseState;

            #endregion

            base.Update(gameTime);
        }
        /// <summary>
        /// Redraws everything from Board state each frame. The sprite batch ends before any line is
        /// drawn, so edges appear on top of dots and labels.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {


            GraphicsDevice.Clear(Color.CornflowerBlue);

            // Read again so the hover highlights use the current cursor position.
            mouseState = Mouse.GetState();

            spriteBatch.Begin();
            #region GameBackground
            spriteBatch.Draw(backgroundTexture, new Vector2(0, 0), Color.White);
            spriteBatch.Draw(closeTexture, new Vector2(380, 10), Color.White);
            spriteBatch.Draw(minimizeTexture, new Vector2(360, 10), Color.White);
            spriteBatch.Draw(nameTexture, new Vector2(10, 10), Color.White);
            // Hover areas are the same rectangles Update tests for clicks, so a highlight always
            // marks what a press would do.
            if (mouseState.X >= 300 && mouseState.X <= 387 && mouseState.Y >= 380 && mouseState.Y <= 394)
                spriteBatch.Draw(visitHITexture, new Vector2(300, 380), Color.White);
            else spriteBatch.Draw(visitTexture, new Vector2(300, 380), Color.White);
            // A choice button shows its HI texture when hovered or when it matches the board's
            // current difficulty or size.
            if ((mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 70 && mouseState.Y <= 91) || gameBoard.diff == Difficulty.Easy)
                spriteBatch.Draw(easyHITexture, new Vector2(320, 70), Color.White);
            else spriteBatch.Draw(easyTexture, new Vector2(320, 70), Color.White);
            if ((mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 100 && mouseState.Y <= 121) || gameBoard.diff == Difficulty.Normal)
                spriteBatch.Draw(normalHITexture, new Vector2(320, 100), Color.White);
            else spriteBatch.Draw(normalTexture, new Vector2(320, 100), Color.White);
            if ((mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 130 && mouseState.Y <= 151) || gameBoard.diff == Difficulty.Hard)
                spriteBatch.Draw(hardHITexture, new Vector2(320, 130), Color.White);
            else spriteBatch.Draw(hardTexture, new Vector2(320, 130), Color.White);
            if ((mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 190 && mouseState.Y <= 211) || gameBoard.gridSize == Size.Small)
                spriteBatch.Draw(smallHITexture, new Vector2(320, 190), Color.White);
            else spriteBatch.Draw(smallTexture, new Vector2(320, 190), Color.White);
            if ((mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 220 && mouseState.Y <= 241) || gameBoard.gridSize == Size.Medium)
                spriteBatch.Draw(mediumHITexture, new Vector2(320, 220), Color.White);
            else spriteBatch.Draw(mediumTexture, new Vector2(320, 220), Color.White);
            if ((mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 250 && mouseState.Y <= 271) || gameBoard.gridSize == Size.Large)
                spriteBatch.Draw(largeHITexture, new Vector2(320, 250), Color.White);
            else spriteBatch.Draw(largeTexture, new Vector2(320, 250), Color.White);
            if (mouseState.X >= 320 && mouseState.X <= 390 && mouseState.Y >= 310 && mouseState.Y <= 331)
                spriteBatch.Draw(resetHITexture, new Vector2(320, 310), Color.White);
            else spriteBatch.Draw(resetTexture, new Vector2(320, 310), Color.White);
            #endregion

            #region Score Board
            spriteBatch.Draw(scoreTexture,new Vector2(10,370),Color.White);
            // The human's score is drawn in blue and the computer's in red, matching the box
            // labels below.
            spriteBatch.DrawString(font, gameBoard.score[0].ToString(), new Vector2(150, 370), Color.Blue);
            spriteBatch.DrawString(font, gameBoard.score[1].ToString(), new Vector2(200, 370), Color.Red);
            // Same full-board test as clickBlock. Because of >=, a tie is announced as the human's
            // win.
            if (gameBoard.score[0] + gameBoard.score[1] == (gameBoard.width - 1) * (gameBoard.height - 1))
            {
                if (gameBoard.score[0] >= gameBoard.score[1])
                    spriteBatch.DrawString(font, "YOU WON!", new Vector2(175, 15), Color.Blue);
                else spriteBatch.DrawString(font, "PC WON!", new Vector2(175, 15), Color.Red);
            }
            #endregion

            #region Draw Grid
            for (int i = 0; i < gameBoard.width; i++)
            {
                for (int ii = 0; ii < gameBoard.height; ii++)
                {
                    // Each dot sits at its index times 25 plus the size's offset. The label of the
                    // box owned through this dot is nudged into the square on its x+1, y+1 side.
                    Vector2 curPos = new Vector2(i * 25 + gridOffset[(int)gameBoard.gridSize].X, ii * 25 + gridOffset[(int)gameBoard.gridSize].Y);
                    spriteBatch.Draw(dotTexture, curPos, Color.White);
                    if (gameBoard.grid[i, ii].owner == Player.Player)
                    {
                        curPos.X += 8;
                        curPos.Y += 11;
                        spriteBatch.DrawString(font, "ME", curPos, Color.Blue);
                    }
                    else if (gameBoard.grid[i, ii].owner == Player.PC)
                    {
                        curPos.X += 9;
                        curPos.Y += 11;
                        spriteBatch.DrawString(font, "PC", curPos, Color.Red);
                    }

                }
            }
            #endregion

            spriteBatch.End();


            // Preview of the edge under the cursor, drawn whether or not that edge is already
            // drawn and whatever the turn. getBlockByPos always names an existing edge, so the
            // preview stays on the grid.
            BlockHelper pos = getBlockByPos(new Vector2(mouseState.X, mouseState.Y));
            if (pos.blc.left)
            {
                // Both line kinds start 7 pixels right and down of the dot's draw position, the
                // same as the placed edges below, so the preview lands exactly on them.
                drawLine(new Vector2(pos.x * 25 + gridOffset[(int)gameBoard.gridSize].X + 7, pos.y * 25 + gridOffset[(int)gameBoard.gridSize].Y + 7),
                         new Vector2(pos.x * 25 + gridOffset[(int)gameBoard.gridSize].X + 7, (pos.y + 1) * 25 + gridOffset[(int)gameBoard.gridSize].Y + 7), Color.Blue);
            }
            else
            {
                drawLine(new Vector2(pos.x * 25 + gridOffset[(int)gameBoard.gridSize].X + 7, pos.y * 25 + gridOffset[(int)gameBoard.gridSize].Y + 7),
                        new Vector2((pos.x + 1) * 25 + gridOffset[(int)gameBoard.gridSize].X + 7, pos.y * 25 + gridOffset[(int)gameBoard.gridSize].Y + 7), Color.Blue);
            }

            #region Draw Blocks
            for (int i = 0; i < gameBoard.width; i++)
            {
                for (int ii = 0; ii < gameBoard.height; ii++)
                {
                    // left is the vertical line from this dot to the one at y+1, and top the
                    // horizontal line to the dot at x+1.
                    if (gameBoard.grid[i, ii].left)
                    {
                        drawLine(new Vector2(i * 25 + gridOffset[(int)gameBoard.gridSize].X + 7, ii * 25 + gridOffset[(int)gameBoard.gridSize].Y + 7),
                                 new Vector2(i * 25 + gridOffset[(int)gameBoard.gridSize].X + 7, (ii + 1) * 25 + gridOffset[(int)gameBoard.gridSize].Y + 7), Color.Black);
                    }
                    if (gameBoard.grid[i, ii].top)
                    {
                        drawLine(new Vector2(i * 25 + gridOffset[(int)gameBoard.gridSize].X + 7, ii * 25 + gridOffset[(int)gameBoard.gridSize].Y + 7),
                                new Vector2((i + 1) * 25 + gridOffset[(int)gameBoard.gridSize].X + 7, ii * 25 + gridOffset[(int)gameBoard.gridSize].Y + 7), Color.Black);
                    }
                }
            }
            #endregion

            base.Draw(gameTime);
        }
        /// <summary>
        /// Each line is its own LineList batch of two vertices, with one Begin and End per edge.
        /// </summary>
        void drawLine(Vector2 p0, Vector2 p1, Color color)
        {
            primitiveBatch.Begin(PrimitiveType.LineList);
            primitiveBatch.AddVertex(p0, color);
            primitiveBatch.AddVertex(p1, color);
            primitiveBatch.End();
        }

        /// <summary>
        /// Maps a screen point to the nearest existing edge. The point becomes fractional grid
        /// units through modX = (X - offsetX - 15) / 25, is rounded to an index and clamped, and
        /// the axis with the smaller remainder decides the direction. Example on Small: X 142 and Y
        /// 160 give modX 2.08 and modY 1.8, so x 2 and y 2. Since 0.08 is not below -0.2, the top
        /// edge of dot (2, 2) is chosen.
        /// </summary>
        private BlockHelper getBlockByPos(Vector2 pos)
        {
            BlockHelper result = new BlockHelper();
            float modX = (pos.X - gridOffset[(int)gameBoard.gridSize].X - 15) / 25;
            float modY = (pos.Y - gridOffset[(int)gameBoard.gridSize].Y - 15) / 25;
            // Math.Round without a mode rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
            result.x = (int)Math.Round(modX, 0);
            result.y = (int)Math.Round(modY, 0);
            if (result.x >= gameBoard.width) result.x = gameBoard.width - 1;
            else if (result.x < 0) result.x = 0;
            if (result.y >= gameBoard.height) result.y = gameBoard.height - 1;
            else if (result.y < 0) result.y = 0;
            // The bottom-right dot has neither edge, so it is moved one column back, where its top
            // edge exists.
            if (result.x == gameBoard.width - 1 && result.y == gameBoard.height - 1) result.x = gameBoard.width - 2;
            result.blc = gameBoard.grid[result.x, result.y];

            // Remainders are signed and lie between -0.5 and 0.5 unless clamping moved the index.
            // A smaller x remainder than y remainder picks the left edge; otherwise the top edge
            // is picked.
            if (modX - result.x < modY - result.y) result.blc = new Block(false, true);
            else result.blc = new Block(true, false);

            // These overrides guarantee an existing edge: the last column only has left edges and
            // the last row only has top edges.
            if (result.x == gameBoard.width - 1) result.blc = new Block(false, true);
            else if (result.y == gameBoard.height - 1) result.blc = new Block(true, false);

            return result;
        }

        /// <summary>
        /// Minimizing goes through SDL2's SDL_MinimizeWindow with Window.Handle, so the SDL2 shared
        /// library named here must be loadable at run time.
        /// </summary>
        [DllImport("libSDL2-2.0.so.0")]
        static extern void SDL_MinimizeWindow(IntPtr window);

        /// <summary>
        /// Opens the target through the shell, so a web address goes to the system's default
        /// handler. Any failure to start is caught and ignored, and the game keeps running.
        /// </summary>
        private void startProcess(string filename)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(filename);
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = true;
                Process.Start(startInfo);
            }
            catch
            {
                //nothing
            }
        }
    }
}
