namespace Inferno
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the game
        /// </summary>
        static void Main(string[] args)
        {
            using (GameMain game = new GameMain())
            {
                game.Run();
            }
        }
    }
}
