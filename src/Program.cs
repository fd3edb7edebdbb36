/*
 * Starts the application. Until a lock file exists, each start downloads the updater and three
 * language files next to the executable. It then asks SoftUpdate whether an update is pending and,
 * if so, launches the updater and quits. Otherwise it allows one instance per executable path,
 * bringing an existing window forward, and opens RennoDorForm when the machine file exists or the
 * Login form to bind one.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace RennoDor
{
    internal static class Program
    {
        [DllImport("User32.dll", EntryPoint = "ShowWindowAsync")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private const int WS_SHOWNORMAL = 1;
        private const string updaterDownload = "https://img.printshop.example/updater/app/AutoUpdater.exe";
        private const string languageDownload = "https://img.printshop.example/updater/app/languages/";

        [STAThread]
        static void Main()
        {
            // The relative lock path resolves against the working directory while the downloads go
            // to the startup folder; this block runs on every start until the lock exists.
            if (!File.Exists("data/AutoUpdater20221227.lock"))
            {
                //复制可执行程序
                string dest = Application.StartupPath + "\\AutoUpdater.exe";
                try
                {
                    using (var client = new WebClient())
                    {
                        client.DownloadFile(updaterDownload, dest);
                        Directory.CreateDirectory(Application.StartupPath + "\\languages");
                        client.DownloadFile(languageDownload + "zh-cn.xml", Application.StartupPath + "\\languages\\zh-cn.xml");
                        client.DownloadFile(languageDownload + "zh-tw.xml", Application.StartupPath + "\\languages\\zh-tw.xml");
                        client.DownloadFile(languageDownload + "en-us.xml", Application.StartupPath + "\\languages\\en-us.xml");
                        // data/ may not exist yet on a first run, since Login creates it only
                        // later.
                        if (!Directory.Exists("data/"))
                        {
                            Directory.CreateDirectory("data/");
                        }
                        File.WriteAllText("data/AutoUpdater20221227.lock", "1");
                    }
                }
                catch
                {
                    // 下载失败时不写锁文件，下次启动再试
                }
            }
            // A true result means the updater process was started, so this process leaves before
            // any form or instance check.
            if (checkUpdateLoad())
            {
                Application.Exit();
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // 如果程序已经启动，则提示并放弃此次启动，如果没有启动则正常启动
            Process instance = RunningInstance();
            if (instance == null)
            {
                if (File.Exists("data/machine.bin"))
                {
                    Application.Run(new RennoDorForm());
                }
                else
                {
                    Application.Run(new Login());
                }
            }
            else
            {
                HandleRunningInstance(instance);
            }
        }

        /// <summary>
        /// Another process counts only if it has the same process name and its main module path
        /// equals this assembly's location with forward slashes turned into backslashes. The
        /// comparison is exact and case-sensitive, so a copy in another folder is ignored.
        /// </summary>
        public static Process RunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);
            foreach (Process process in processes)
            {
                if (process.Id != current.Id)
                {
                    if (Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == process.MainModule.FileName)
                    {
                        return process;
                    }
                }
            }
            return null;
        }

        public static void HandleRunningInstance(Process instance)
        {
            
            // Restores the other instance's window and brings it to the front; this process then
            // returns from Main without opening a form.
            ShowWindowAsync(instance.MainWindowHandle, WS_SHOWNORMAL);
            SetForegroundWindow(instance.MainWindowHandle);
        }

        /// <summary>
        /// 检查更新
        /// </summary>
        public static bool checkUpdateLoad()
        {
            bool result = false;
            SoftUpdate softUpdate = new SoftUpdate(Application.ExecutablePath, "RennoDor");
            try
            {
                // When SoftUpdate reports an update, AutoUpdater.exe is started from the startup
                // folder without a window; any failure inside the try returns false and normal
                // startup continues.
                if (softUpdate.IsUpdate)
                {
                    string workingdir = Application.StartupPath;
                    
                    Process p = new Process();
                    p.StartInfo.FileName = "AutoUpdater.exe";
                    p.StartInfo.WorkingDirectory = workingdir;
                    p.StartInfo.CreateNoWindow = true;
                    p.Start();
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }
    }
}
