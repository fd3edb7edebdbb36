/*
 * Checks commands that end or restart the terminal by running it as RennoDor.Tests.exe and then
 * inspecting its exit and the files it leaves. StartTerminal launches the executable with
 * "terminal" and a folder, and treats the first recoveryPrint message as the sign that commands
 * can be pushed. Each test kills the process in finally, whatever the outcome.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace RennoDor.Tests
{
    /// <summary>Jobs that end or restart the terminal's process, run in a process of their own (Entry).</summary>
    public class ProcessJobs
    {
        public ProcessJobs() => Env.Init();

        static System.Diagnostics.Process StartTerminal(string dir)
        {
            var process = Exe.Run(Env.Dir, "RennoDor.Tests.exe", "terminal " + dir);
            Assert.True(Exe.Until(() => StandIns.Sent("recoveryPrint").Any()));
            return process;
        }

        [Fact]
        public void CancelAuth_DeletesTheMachineFileAndEnds()
        {
            string dir = Exe.Folder(withLock: true);
            var process = StartTerminal(dir);
            try
            {
                StandIns.Push("cancelAuth", new { });
                // cancelAuth must end the process with exit code 0 within 20 seconds and leave no
                // machine.bin behind.
                Assert.True(process.WaitForExit(20000));
                Assert.Equal(0, process.ExitCode);
                Assert.False(File.Exists(Path.Combine(dir, "data/machine.bin")));
            }
            finally
            {
                Exe.Kill(process);
            }
        }

        [Fact]
        public void PcUpdate_DownloadsTheZipSwapsTheFilesReportsAndRestarts()
        {
            // A fresh temp folder holding old.txt shows whether the update moves the old files
            // away.
            string dir = Path.Combine(Path.GetTempPath(), "rennodor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "old.txt"), "old");
            var process = StartTerminal(dir);
            try
            {
                StandIns.Push("pcUpdate", new { version = "2.0.0.0", url = "http://img.vendor-updates.example/update/RennoDor.zip" });
                Assert.True(process.WaitForExit(30000));
                Assert.True(Exe.Until(() => File.Exists(Path.Combine(dir, "restarted.txt"))));
                Assert.Equal("version 1.0.0.0", File.ReadAllText(Path.Combine(dir, "update_marker.txt")));
                Assert.False(File.Exists(Path.Combine(dir, "old.txt")));
                Assert.Single(Directory.GetFiles(Path.Combine(dir, "runtime"), "old.txt", SearchOption.AllDirectories));
                // The restart may kill the process before the report gets out.
                var report = StandIns.Sent("pcUpdate").SingleOrDefault()?["data"];
                // If the report got out, it must carry this machine's code and the new version.
                if (report != null) Assert.Equal(new[] { Env.MachineCode, "2.0.0.0" }, new[] { (string)report["id"], (string)report["version"] });
            }
            finally
            {
                Exe.Kill(process);
            }
        }
    }
}
