// The start: loads the scene (on a 1080x1920 screen, or WIDTH HEIGHT from the arguments) and reads
// commands, one a line, from standard input until quit or the end of input.
using System;

public static class Program
{
    public static void Main(string[] args)
    {
        var host = args.Length == 2 ? new Host(int.Parse(args[0]), int.Parse(args[1])) : new Host();
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!host.Execute(line)) return;
        host.Execute("quit");
    }
}
