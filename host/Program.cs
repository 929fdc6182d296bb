using System;
using System.Text;

namespace CatCafeHost
{
    /// <summary>
    /// Start program: does the engine's part (scenes, frames, touches) and reads the player's
    /// commands from standard input, one a line.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            string saveFile = Environment.GetEnvironmentVariable("CATCAFE_SAVE");
            if (string.IsNullOrEmpty(saveFile))
            {
                saveFile = "SaveFile.json";
            }
            Player.Start(saveFile);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!Player.Run(line, Console.Out))
                {
                    return 0;
                }
            }
            Player.Quit();
            return 0;
        }
    }
}
