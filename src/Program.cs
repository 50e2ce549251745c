using System;
using System.IO;

namespace GE
{
    static class Program
    {
        /// <summary>
        /// The data files and the content are found beside the program, whatever the working
        /// directory it is started from.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            using (GameEngine game = new GameEngine())
                game.Run();
        }
    }
}
