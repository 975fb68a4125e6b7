/*
 * Exercises Board through player clicks via clickBlock and PC moves via takeTurn, then checks the
 * grid, score (index 0 for the player, 1 for the PC) and curTurn. Positions are often prepared by
 * setting grid flags directly before a single move is made. A box (x, y) is bounded by grid[x,
 * y].top and .left, grid[x + 1, y].left and grid[x, y + 1].top, so the 8-dot small board has 7 by
 * 7 boxes.
 */
using dotsToBlocks;
using Xunit;

public class BoardTests
{
    static BlockHelper Top(int x, int y) { return new BlockHelper(x, y, new Block(true, false)); }
    static BlockHelper Left(int x, int y) { return new BlockHelper(x, y, new Block(false, true)); }

    static int Lines(Board b)
    {
        int n = 0;
        foreach (Block blc in b.grid) { if (blc.top) n++; if (blc.left) n++; }
        return n;
    }

    [Fact]
    public void PlayerLineIsDrawnOnceAndPassesTheTurn()
    {
        Board b = new Board(Size.Small, Difficulty.Normal);
        b.clickBlock(Top(2, 3), true);
        Assert.True(b.grid[2, 3].top);
        Assert.Equal(Player.PC, b.curTurn);

        // The turn passed to the PC above, so this player click is refused and nothing is drawn.
        b.clickBlock(Left(5, 5), true);
        Assert.False(b.grid[5, 5].left);

        // Clicking a line that is already drawn is ignored: the count stays at 1 and the turn is
        // not given away.
        b.curTurn = Player.Player;
        b.clickBlock(Top(2, 3), true);
        Assert.Equal(1, Lines(b));
        Assert.Equal(Player.Player, b.curTurn);

        b.clickBlock(Left(2, 3), true);
        b.curTurn = Player.Player;
        b.clickBlock(Left(2, 3), true);
        Assert.Equal(2, Lines(b));
        Assert.Equal(Player.Player, b.curTurn);
    }

    [Fact]
    public void ClosingBoxesGivesThemToThePlayerAndKeepsTheTurn()
    {
        Board b = new Board(Size.Small, Difficulty.Normal);
        b.grid[0, 0].top = true; b.grid[0, 0].left = true; b.grid[1, 0].left = true;
        b.clickBlock(Top(0, 1), true);
        Assert.Equal(Player.Player, b.grid[0, 0].owner);
        Assert.Equal(1, b.score[0]);
        Assert.Equal(Player.Player, b.curTurn);

        b.grid[3, 2].top = true; b.grid[3, 2].left = true; b.grid[3, 3].top = true;
        b.grid[4, 2].top = true; b.grid[5, 2].left = true; b.grid[4, 3].top = true;
        // The missing left line of (4, 2) is both the right side of box (3, 2) and the left side
        // of box (4, 2), so one move closes two boxes and the score goes from 1 to 3.
        b.clickBlock(Left(4, 2), true);
        Assert.Equal(Player.Player, b.grid[3, 2].owner);
        Assert.Equal(Player.Player, b.grid[4, 2].owner);
        Assert.Equal(3, b.score[0]);
        Assert.Equal(Player.Player, b.curTurn);
    }

    static Board BoardWithOpenBox(Difficulty diff)
    {
        Board b = new Board(Size.Small, diff);
        // Box (3, 3) lacks only its bottom, grid[3, 4].top, so after the PC's single move the
        // count is 4.
        b.grid[3, 3].top = true; b.grid[3, 3].left = true; b.grid[4, 3].left = true;
        b.curTurn = Player.PC;
        b.takeTurn();
        Assert.Equal(4, Lines(b));
        Assert.False(b.busy);
        return b;
    }

    [Theory]
    [InlineData(Difficulty.Normal)]
    [InlineData(Difficulty.Hard)]
    public void PcTakesAClosableBoxAndPlaysAgain(Difficulty diff)
    {
        Board b = BoardWithOpenBox(diff);
        Assert.Equal(Player.PC, b.grid[3, 3].owner);
        Assert.Equal(1, b.score[1]);
        Assert.Equal(Player.PC, b.curTurn);
    }

    [Fact]
    public void EasyPcSometimesLeavesAClosableBox()
    {
        int took = 0;
        for (int i = 0; i < 40; i++)
        {
            Board b = BoardWithOpenBox(Difficulty.Easy);
            if (b.grid[3, 3].owner == Player.PC) took++;
            else Assert.Equal(Player.Player, b.curTurn);
        }
        Assert.InRange(took, 1, 39);
    }

    [Fact]
    public void HardPcAvoidsHandingThePlayerABox()
    {
        for (int i = 0; i < 10; i++)
        {
            Board b = new Board(Size.Small, Difficulty.Hard);
            for (int x = 0; x < 7; x++)
                for (int y = 0; y < 8; y++)
                    b.grid[x, y].top = !(x == 0 && y == 3);
            b.curTurn = Player.PC;
            b.takeTurn();
            Assert.True(b.grid[0, 3].top || b.grid[0, 3].left || b.grid[0, 2].left);
            Assert.Equal(Player.Player, b.curTurn);
        }
    }

    [Theory]
    [InlineData(Size.Small, 8)]
    [InlineData(Size.Medium, 10)]
    [InlineData(Size.Large, 12)]
    public void NewBoardHasTheSizeAndKeepsTheDifficulty(Size size, int dots)
    {
        Board b = new Board(size, Difficulty.Hard);
        Assert.Equal(dots, b.width);
        Assert.Equal(dots, b.height);
        Assert.Equal(dots * dots, b.grid.Length);
        Assert.Equal(Difficulty.Hard, b.diff);
        Assert.Equal(Player.Player, b.curTurn);
        Assert.Equal(0, Lines(b));
    }

    [Fact]
    public void PlayedOutBoardFillsEveryBox()
    {
        Board b = new Board(Size.Small, Difficulty.Hard);
        int next = 0;
        for (int i = 0; i < 1000 && b.score[0] + b.score[1] < 49; i++)
        {
            if (b.curTurn == Player.PC) b.takeTurn();
            else
            {
                // Walks the 64 blocks in order, trying Left and then Top of each; for example next
                // = 5 gives pos 2 and Top(2, 0). Refused clicks just advance next, and the 1000
                // cap ends the loop if play stalls.
                int pos = next / 2 % 64;
                b.clickBlock(next % 2 == 0 ? Left(pos % 8, pos / 8) : Top(pos % 8, pos / 8), true);
                next++;
            }
        }
        // 112 is 56 horizontal plus 56 vertical lines, so clicks on Top in column 7 or Left in row
        // 7 must draw nothing.
        Assert.Equal(112, Lines(b));
        for (int x = 0; x < 7; x++)
            for (int y = 0; y < 7; y++)
                Assert.NotEqual(Player.None, b.grid[x, y].owner);
        Assert.Equal(49, b.score[0] + b.score[1]);
    }
}
