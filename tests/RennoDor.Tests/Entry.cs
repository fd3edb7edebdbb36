using System;
using System.IO;
using System.Windows.Forms;

namespace RennoDor.Tests
{
    /// <summary>
    /// The test assembly as a program, for jobs that end or restart the process: "terminal DIR" runs
    /// the main form behind the licence check with DIR as its folder; with no arguments it is the
    /// program that a restart starts again, and notes that in its folder.
    /// </summary>
    public static class Entry
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                File.WriteAllText("restarted.txt", "1");
                return;
            }
            Environment.CurrentDirectory = args[1];
            Directory.CreateDirectory("data");
            Application.Run(Terminal.Start());
        }
    }
}
