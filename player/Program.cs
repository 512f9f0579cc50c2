using System;
using System.IO;

/// <summary>
/// The start: builds the scene and reads one command a line from standard input until quit or the
/// end of input (which closes the app as the OS would). --data DIR is where the save lives.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string data = "save";
        int? seed = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data") data = args[i + 1];
            if (args[i] == "--seed") seed = int.Parse(args[i + 1]);
        }
        Session session = new Session(Path.GetFullPath(data), Console.Out, seed);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!session.Execute(line)) return 0;
        }
        session.Quit();
        return 0;
    }
}
