/*
 * Starts the game: creates it, runs its loop, and disposes it afterwards.
 */
namespace dotsToBlocks
{
    static class Program
    {
        static void Main(string[] args)
        {
            using (main game = new main())
            {
                game.Run();
            }
        }
    }
}
