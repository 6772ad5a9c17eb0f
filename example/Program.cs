// The start: loads the scene and reads commands, one a line, from standard input until quit or the end of input.
using System;

public static class Program
{
    public static void Main()
    {
        var host = new Host();
        string line;
        while ((line = Console.ReadLine()) != null)
            if (!host.Execute(line)) return;
        host.Execute("quit");
    }
}
