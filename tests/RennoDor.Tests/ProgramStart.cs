/*
 * Launches the terminal executable in prepared folders and checks what it does at start. This
 * covers the first-run downloads and lock file, the update check that can hand over to
 * AutoUpdater, and the choice between the login window and the main form. PcInitRequested tells
 * the last two apart.
 */
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace RennoDor.Tests
{
    public class ProgramStart
    {
        public ProgramStart() => Env.Init();

        /// <summary>
        /// True once any recorded backend request has gone to /api/machine/pcInit.
        /// </summary>
        static bool PcInitRequested() => StandIns.State()["backend"]["requests"].Any(r => (string)r["path"] == "/api/machine/pcInit");

        [Fact]
        public void FirstStart_DownloadsUpdaterAndLanguagePacks_WritesTheLock_ThenOpensLogin()
        {
            string dir = Exe.Folder(withLock: false);
            // Removing the languages folder makes the first start recreate all three packs.
            Directory.Delete(Path.Combine(dir, "languages"));
            var process = Exe.Run(dir);
            try
            {
                // Waits for the lock file, then checks the updater and the three language packs
                // against their sources, comparing bytes and text.
                Assert.True(Exe.Until(() => File.Exists(Path.Combine(dir, "data/AutoUpdater20221227.lock"))));
                Assert.Equal(new WebClient().DownloadData("https://img.printshop.example/updater/app/AutoUpdater.exe"), File.ReadAllBytes(Path.Combine(dir, "AutoUpdater.exe")));
                foreach (string code in new[] { "zh-cn", "zh-tw", "en-us" })
                {
                    Assert.Equal(File.ReadAllText(Path.Combine(Env.Dir, "languages", code + ".xml")), File.ReadAllText(Path.Combine(dir, "languages", code + ".xml")));
                }
                // No machine.bin: Login, which creates the config and never asks for pcInit.
                Assert.True(Exe.Until(() => File.Exists(Path.Combine(dir, "data/config.ini"))));
                Assert.False(process.HasExited);
                Assert.False(PcInitRequested());
            }
            finally
            {
                Exe.Kill(process);
            }
        }

        [Fact]
        public void UpdateCheck_NewerVersionStartsTheUpdaterAndExits_SameVersionStartsNormally()
        {
            string dir = Exe.Folder(withLock: true);
            new WebClient().DownloadFile("https://img.printshop.example/updater/app/AutoUpdater.exe", Path.Combine(dir, "AutoUpdater.exe"));
            StandIns.Post("backend", new { version = "9.9.9.9" });
            var process = Exe.Run(dir);
            Assert.True(process.WaitForExit(30000));
            Assert.True(Exe.Until(() => File.Exists(Path.Combine(dir, "autoupdater.started"))));
            Assert.False(File.Exists(Path.Combine(dir, "data/config.ini")));

            // Removing the marker lets the second run prove that the same version starts no
            // updater.
            File.Delete(Path.Combine(dir, "autoupdater.started"));
            StandIns.Post("backend", new { version = "1.0.0.0" });
            process = Exe.Run(dir);
            try
            {
                Assert.True(Exe.Until(() => File.Exists(Path.Combine(dir, "data/config.ini"))));
                Assert.False(process.HasExited);
                Assert.False(File.Exists(Path.Combine(dir, "autoupdater.started")));
            }
            finally
            {
                Exe.Kill(process);
            }
        }

        [Fact]
        public void Routing_WithMachineFile_StartsTheMainFormWhichAsksPcInitForThatMachine()
        {
            string dir = Exe.Folder(withLock: true);
            // machine.bin holds the machine code encrypted with DESHelper.EncryptDES. Its presence
            // routes start-up to the main form, which sends pcInit with that code.
            File.WriteAllText(Path.Combine(dir, "data/machine.bin"), DESHelper.EncryptDES(Env.MachineCode, "CHANGEME"));
            var process = Exe.Run(dir);
            try
            {
                Assert.True(Exe.Until(PcInitRequested));
                var pcInit = StandIns.State()["backend"]["requests"].First(r => (string)r["path"] == "/api/machine/pcInit");
                Assert.Equal(Env.MachineCode, (string)pcInit["form"]["id"]);
            }
            finally
            {
                Exe.Kill(process);
            }
        }
    }
}
