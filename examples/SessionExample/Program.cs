using System;
using amsDLL;

// Opens a session with the library and closes it, as a user of the library does.
internal static class Program
{
    private static void Main()
    {
        var session = new amsSession();
        Console.WriteLine("session opened");
        session.closeit();
        Console.WriteLine("session closed");
    }
}
