// The start: Unity's part and no more. Loads the game's first scene (see Scenes), runs frames and reads typed
// commands (see Commands) from standard input, one a line, until "quit" or the end of the input; then the
// application quits (OnApplicationQuit, as Unity sends it when the app closes).
using System;

public static class Program
{
    public static void Main()
    {
        Scenes.Setup();
        Scenes.Load();
        Commands.Frames(120);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            if (!Commands.Run(line, Console.Out)) break;
        }
        UnityEngine.Application.Quit();
    }
}
