/*
 * Keeps the state and rules of a dots-and-boxes game between a human and the computer. Board holds
 * a grid of dots. Each dot stores the edge toward x+1 (top), the edge toward y+1 (left), and the
 * owner of the box whose low corner it is. BlockHelper pairs a dot position with a Block whose top
 * or left flag names one edge. Every move goes through clickBlock, which draws the edge, gives
 * away any box it completes, recounts the score and passes the turn unless a box was completed.
 * takeTurn picks the computer's edge by difficulty from checkForClosing, getRandomPos,
 * getSafeRandomPos and getFirstFree, then plays it through that same clickBlock path.
 */
using System;

namespace dotsToBlocks
{
    /// <summary>
    /// Used both for whose turn it is and for who owns a box; None marks a box nobody has completed
    /// yet.
    /// </summary>
    public enum Player { None, Player, PC }
    public enum Difficulty { Easy, Normal, Hard }
    /// <summary>
    /// The numeric value indexes the rows of Board.sizes, so Small, Medium and Large give 8, 10 and
    /// 12 dots per side.
    /// </summary>
    public enum Size { Small, Medium, Large }
    class Logic
    {
        public Logic()
        {
        }
    }
    /// <summary>
    /// One dot of the board: top is the edge from this dot to the dot at x+1, left the edge to the
    /// dot at y+1, and owner belongs to the box spanned by this dot and its x+1 and y+1 neighbours.
    /// </summary>
    public class Block
    {
        private bool Top;
        private bool Left;
        private Player Owner;

        public bool top { get { return Top; } set { Top = value; } }
        public bool left { get { return Left; } set { Left = value; } }
        public Player owner { get { return Owner; } set { Owner = value; } }

        public Block()
        {
            this.top = false;
            this.left = false;
            this.owner = Player.None;
        }

        /// <summary>
        /// With exactly one flag true, this names a single edge for a move rather than describing
        /// grid state.
        /// </summary>
        public Block(bool top, bool left)
        {
            this.top = top;
            this.left = left;
            this.owner = Player.None;
        }
    }
    /// <summary>
    /// Describes a move: x and y pick the dot and blc's flags pick the edge. clickBlock tests left
    /// before top, so when both flags are true the left edge is meant.
    /// </summary>
    public class BlockHelper
    {
        private int X;
        private int Y;
        private Block Blc;

        public int x { get { return X; } set { X = value; } }
        public int y { get { return Y; } set { Y = value; } }
        public Block blc { get { return Blc; } set { Blc = value; } }

        public BlockHelper() { }

        public BlockHelper(int x, int y, Block block)
        {
            this.x = x;
            this.y = y;
            this.blc = block;
        }
    }
    public class Board
    {
        private Random Rand;

        private int Width;
        private int Height;
        /// <summary>
        /// Indexed [x, y] with x below width and y below height. The last column never gets a top
        /// edge and the last row never gets a left edge, and checkClosed depends on that.
        /// </summary>
        private Block[,] Grid;
        private Difficulty Diff;
        private Size GridSize;
        private Player CurTurn;
        /// <summary>
        /// score[0] counts boxes owned by the human and score[1] boxes owned by the computer;
        /// calculateScore rebuilds both from the grid.
        /// </summary>
        private int[] Score;
        /// <summary>
        /// Set while takeTurn runs and again once the board is full, so takeTurn returns at once
        /// while it is true.
        /// </summary>
        private bool Busy;

        public int width { get { return Width; } set { Width = value; } }
        public int height { get { return Height; } set { Height = value; } }
        public Block[,] grid { get { return Grid; } set { Grid = value; } }
        public Difficulty diff { get { return Diff; } set { Diff = value; } }
        public Size gridSize { get { return GridSize; } set { GridSize = value; } }
        public Player curTurn { get { return CurTurn; } set { CurTurn = value; } }
        public int[] score { get { return Score; } set { Score = value; } }
        public Random rand { get { return Rand; } set { Rand = value; } }
        public bool busy { get { return Busy; } set { Busy = value; } }


        /// <summary>
        /// Dot counts per side, one row per Size value. A board of n by m dots has (n-1)*(m-1)
        /// boxes, 49 on Small.
        /// </summary>
        int[,] sizes = new int[,] { { 8, 8 }, { 10, 10 }, { 12, 12 } };

        public Board() { }

        public Board(Size gridSize, Difficulty difficulty)
        {
            this.diff = difficulty;
            this.curTurn = Player.Player;
            this.gridSize = gridSize;
            this.width = sizes[(int)this.gridSize, 0];
            this.height = sizes[(int)this.gridSize, 1];
            this.grid = new Block[this.width, this.height];
            this.score = new int[2];
            // Seeded from the clock's tick count cast to int, so boards made at different moments
            // draw different random moves.
            this.rand = new Random((int)DateTime.Now.Ticks);
            this.busy = false;

            // Every dot gets its own Block, so no cell is null and every edge starts undrawn.
            for (int i = 0; i < this.width; i++)
            {
                for (int ii = 0; ii < this.height; ii++)
                    this.grid[i, ii] = new Block();
            }
        }

        /// <summary>
        /// Plays one edge for the side whose turn it is. player is true for a human click and false
        /// for the computer. A human click is ignored unless it is the human's turn, while a
        /// computer call is always applied. An edge that completes one or two boxes gives them to
        /// curTurn and keeps the turn; otherwise the turn passes.
        /// </summary>
        public void clickBlock(BlockHelper click, bool player)
        {
            // Game end: when every box is owned (49 on an 8 by 8 board), busy makes takeTurn
            // return and the turn is parked on Player. By then every edge is drawn, since each
            // edge borders an owned box, so any further click returns at the already-drawn check.
            if (score[0] + score[1] == (this.width - 1) * (this.height - 1))
            {
                busy = true;
                curTurn = Player.Player;
            }
            if (curTurn == Player.Player || !player)
            {
                bool changeTurn = true;

                // A left edge joins rows y and y+1 in column x, so it does not exist on the last
                // row. It borders box (x, y) on its x+1 side and box (x-1, y) on the other side.
                if (click.blc.left && click.y != this.height - 1)
                {
                    // Redrawing an existing edge returns without scoring and without passing the
                    // turn.
                    if (this.grid[click.x, click.y].left) return;
                    this.grid[click.x, click.y].left = true;

                    // On the last column grid[x, y].top is never set, so checkClosed stops before
                    // it reads column x+1.
                    if (this.checkClosed(click))
                    {
                        this.grid[click.x, click.y].owner = this.curTurn;
                        changeTurn = false;
                    }
                    // Column 0 has no box on its lower-x side.
                    if (click.x != 0 && this.checkClosed(new BlockHelper(click.x - 1, click.y, new Block())))
                    {
                        this.grid[click.x - 1, click.y].owner = this.curTurn;
                        changeTurn = false;
                    }
                }
                else if (click.blc.top && click.x != this.width - 1)
                {
                    // A top edge joins columns x and x+1 in row y and borders box (x, y) and box
                    // (x, y-1).
                    if (this.grid[click.x, click.y].top) return;
                    this.grid[click.x, click.y].top = true;

                    if (this.checkClosed(click))
                    {
                        this.grid[click.x, click.y].owner = this.curTurn;
                        changeTurn = false;
                    }
                    // Row 0 has no box on its lower-y side.
                    if (click.y != 0 && this.checkClosed(new BlockHelper(click.x, click.y-1, new Block())))
                    {
                        this.grid[click.x, click.y-1].owner = this.curTurn;
                        changeTurn = false;
                    }
                }
                // The score is recounted before the turn decision, so the next call's game-end
                // test already sees this move.
                this.calculateScore();
                // changeTurn stays true when neither edge branch ran, so the turn still passes in
                // that case.
                if (changeTurn && this.curTurn == Player.Player) this.curTurn = Player.PC;
                else if (changeTurn && this.curTurn == Player.PC) this.curTurn = Player.Player;
            }
        }

        /// <summary>
        /// Chooses and plays the computer's edge. Easy looks for a completing edge only half the
        /// time. Normal always takes one when it exists, and otherwise mixes plain and safe random
        /// edges. Hard always takes one, and otherwise accepts only safe random edges. Every level
        /// falls back to the first free edge. The random searches get width*height*10 tries, 640 on
        /// an 8 by 8 board.
        /// </summary>
        public void takeTurn()
        {
            // busy blocks re-entry and is also how the game end stops the computer.
            if (busy) return;
            busy = true;
            BlockHelper turn=null;
            if (diff == Difficulty.Easy)
            {
                if (rand.Next(2) == 0) turn = checkForClosing();
                if (turn == null) turn = getRandomPos(this.width * this.height * 10);
                if (turn == null) turn = getFirstFree();
                // With no free edge left the method returns while busy is still true, so the
                // computer makes no further moves on this board.
                if (turn == null) return;
                clickBlock(turn, false);
            }
            else if (diff == Difficulty.Normal)
            {
                turn = checkForClosing();
                if (turn == null) 
                {
                    if (rand.Next(2) == 0) turn = getRandomPos(this.width * this.height*10);
                    else turn = getSafeRandomPos(this.width * this.height*10);
                    if (turn == null) turn = getFirstFree();
                }
                if (turn == null) return;
                clickBlock(turn, false);
            }
            else if (diff == Difficulty.Hard)
            {
                turn = checkForClosing();
                if (turn == null) turn = getSafeRandomPos(this.width * this.height*10);
                if (turn == null) turn = getFirstFree();
                if (turn == null) return;
                clickBlock(turn, false);
            }
            // Reached only after a move was played; the early returns above leave busy set.
            this.busy = false;
        }

        /// <summary>
        /// Scans dots in x-then-y order, testing the top edge before the left edge, and returns the
        /// first undrawn edge that would complete a box, or null. Edges that do not exist on the
        /// last row or column never pass willClose, so any result can be played.
        /// </summary>
        private BlockHelper checkForClosing()
        {
            for (int i = 0; i < this.width; i++)
            {
                for (int ii = 0; ii < this.height; ii++)
                {
                    BlockHelper check = new BlockHelper(i, ii, new Block(true, false));
                    if (willClose(check)) return check;
                    check = new BlockHelper(i, ii, new Block(false, true));
                    if (willClose(check)) return check;
                }
            }
            return null;
        }
        /// <summary>
        /// Deterministic fallback that returns the first dot in x-then-y order with an undrawn
        /// edge. It prefers left over top, skipping the left edge on the last row and the top edge
        /// on the last column. It returns null only when every edge is drawn.
        /// </summary>
        private BlockHelper getFirstFree()
        {
            for (int i = 0; i < this.width; i++)
            {
                for (int ii = 0; ii < this.height; ii++)
                {
                    if (!this.grid[i, ii].left && ii != this.height - 1) return new BlockHelper(i, ii, new Block(false, true));
                    else if (!this.grid[i, ii].top && i != this.width - 1) return new BlockHelper(i, ii, new Block(true, false));
                }
            }
            return null;
        }
        /// <summary>
        /// Draws up to tries random dot-and-direction pairs and returns the first undrawn edge, or
        /// null. A coin picks left. When it picks left on the last row, the top edge is tried
        /// instead. A top edge on the last column is just a failed try. The same BlockHelper is
        /// reused and returned, with a fresh Block each try.
        /// </summary>
        private BlockHelper getRandomPos(int tries)
        {
            BlockHelper random = new BlockHelper();
            for (int i = 0; i < tries; i++)
            {
                random.x = this.rand.Next(width);
                random.y = this.rand.Next(height);
                random.blc = new Block();
                if (this.rand.Next(2) == 0 && random.y != this.height - 1)
                {
                    random.blc.left = true;
                    if (!this.grid[random.x, random.y].left) return random;
                }
                else if (random.x != this.width - 1)
                {
                    random.blc.top = true;
                    if (!this.grid[random.x, random.y].top) return random;
                }
            }
            return null;
        }
        /// <summary>
        /// Repeats getRandomPos until it finds an edge after which willNextClose sees no
        /// completable box, so the opponent gets no box from it. Each outer try runs a full
        /// getRandomPos, so the worst case is tries squared draws: 409,600 on an 8 by 8 board. A
        /// null from getRandomPos passes willNextClose and is returned at once.
        /// </summary>
        private BlockHelper getSafeRandomPos(int tries)
        {
            BlockHelper random = new BlockHelper();
            for (int i = 0; i < tries; i++)
            {
                random = getRandomPos(tries);
                if (!willNextClose(this.grid, random))
                    return random;
            }
            return null;
        }

        /// <summary>
        /// Rebuilds both counts from scratch by scanning owners, so the score is right however many
        /// boxes a move claimed.
        /// </summary>
        public void calculateScore()
        {
            this.score[0] = 0;
            this.score[1] = 0;
            for (int i = 0; i < this.width; i++)
            {
                for (int ii = 0; ii < this.height; ii++)
                    if (this.grid[i, ii].owner == Player.Player) this.score[0]++;
                    else if (this.grid[i, ii].owner == Player.PC) this.score[1]++;
            }
        }
        /// <summary>
        /// True when box (x, y) has all four sides: this dot's top and left, the left of dot x+1
        /// and the top of dot y+1. It reads column x+1 and row y+1 without bounds checks and relies
        /// on &amp;&amp; stopping early. On the last column top is never set, and on the last row
        /// left is never set.
        /// </summary>
        public bool checkClosed(BlockHelper block)
        {
            if (this.grid[block.x, block.y].top && this.grid[block.x, block.y].left &&
                this.grid[block.x + 1, block.y].left && this.grid[block.x, block.y + 1].top) return true;
            else return false;
        }
        /// <summary>
        /// Simulates a move on a copy of the edge flags, without owners. It reports whether any
        /// edge near the move would then complete a box, which would hand the next player that box.
        /// Only dots from two below to one above the move on each axis are scanned, which covers
        /// every edge of the boxes the move touches. Example: a move at (0, 3) on an 8 by 8 board
        /// scans x 0 to 1 and y 1 to 4. A null move counts as not closing.
        /// </summary>
        private bool willNextClose(Block[,] currentGrid, BlockHelper move)
        {
            if (move == null) return false;
            // A fresh copy keeps the simulated edge off the live grid.
            Block[,] grid = new Block[this.width, this.height];
            for (int i = 0; i < this.width; i++)
                for (int ii = 0; ii < this.height; ii++)
                    grid[i, ii] = new Block(this.grid[i, ii].top, this.grid[i, ii].left);
            if (move.blc.left) grid[move.x, move.y].left = true;
            else if (move.blc.top) grid[move.x, move.y].top = true;

            int setX, setY, maxX, maxY;
            setX = move.x - 2; if (setX < 0) setX = 0;
            setY = move.y - 2; if (setY < 0) setY = 0;
            // maxX and maxY are exclusive loop bounds, so clamping them to width and height keeps
            // every index inside the grid.
            maxX = move.x + 2; if (maxX >= this.width) maxX = this.width;
            maxY = move.y + 2; if (maxY >= this.height) maxY = this.height;

            for (int i = setX; i < maxX; i++)
            {
                for (int ii = setY; ii < maxY; ii++)
                {
                    BlockHelper check = new BlockHelper(i, ii, new Block(true, false));
                    if (willClose(check,grid)) return true;
                    check = new BlockHelper(i, ii, new Block(false, true));
                    if (willClose(check,grid)) return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when the proposed edge is undrawn and drawing it would finish the box on either
        /// side. For a left edge those are box (x, y) and box (x-1, y); for a top edge, box (x, y)
        /// and box (x, y-1). The edge itself counts as drawn, so only the other three sides are
        /// checked, each guarded so no index leaves the grid.
        /// </summary>
        private bool willClose(BlockHelper block)
        {
            if (block.blc.left)
            {
                if (this.grid[block.x, block.y].left) return false;
                if (block.y != this.height - 1 && block.x != this.width - 1 &&
                    this.grid[block.x, block.y].top && this.grid[block.x + 1, block.y].left &&
                    this.grid[block.x, block.y + 1].top) return true;
                if (block.x != 0 && block.y != this.height - 1 &&
                    this.grid[block.x - 1, block.y].top && this.grid[block.x - 1, block.y].left &&
                    this.grid[block.x - 1, block.y + 1].top) return true;
            }
            else if (block.blc.top)
            {
                if (this.grid[block.x, block.y].top) return false;
                if (block.x != this.width - 1 && block.y != this.height - 1 &&
                    this.grid[block.x, block.y].left && this.grid[block.x + 1, block.y].left &&
                    this.grid[block.x, block.y + 1].top) return true;
                if (block.y != 0 && block.x != this.width - 1 &&
                    this.grid[block.x, block.y - 1].left && this.grid[block.x + 1, block.y - 1].left &&
                    this.grid[block.x, block.y - 1].top) return true;
            }
            return false;
        }
        /// <summary>
        /// Same test as the willClose above, run against the given grid instead of the board's, so
        /// willNextClose can check its simulated copy.
        /// </summary>
        private bool willClose(BlockHelper block, Block[,] grid)
        {
            if (block.blc.left)
            {
                if (grid[block.x, block.y].left) return false;
                if (block.y != this.height - 1 && block.x != this.width - 1 &&
                    grid[block.x, block.y].top && grid[block.x + 1, block.y].left &&
                    grid[block.x, block.y + 1].top) return true;
                if (block.x != 0 && block.y != this.height - 1 &&
                    grid[block.x - 1, block.y].top && grid[block.x - 1, block.y].left &&
                    grid[block.x - 1, block.y + 1].top) return true;
            }
            else if (block.blc.top)
            {
                if (grid[block.x, block.y].top) return false;
                if (block.x != this.width - 1 && block.y != this.height - 1 &&
                    grid[block.x, block.y].left && grid[block.x + 1, block.y].left &&
                    grid[block.x, block.y + 1].top) return true;
                if (block.y != 0 && block.x != this.width - 1 &&
                    grid[block.x, block.y - 1].left && grid[block.x + 1, block.y - 1].left &&
                    grid[block.x, block.y - 1].top) return true;
            }
            return false;
        }
    }
}
