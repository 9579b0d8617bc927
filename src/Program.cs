namespace LD20_Game
{
    /// <summary>
    /// The main class.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Entry point; the using block disposes the game and its graphics device once Run returns
        /// after the window closes.
        /// </summary>
        private static void Main(string[] args)
        {
            using (var game = new Game1())
                game.Run();
        }
    }
}
