// Stand-in for the vendor's updater: it only records in its working folder that it was started.
using System;
using System.IO;

internal static class Program
{
    private static void Main(string[] args)
    {
        File.AppendAllText("autoupdater.started", DateTime.Now.ToString("o") + " " + string.Join(" ", args) + Environment.NewLine);
    }
}
