using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RennoDor.Tests
{
    /// <summary>The test folder as the terminal's folder, and the stand-ins reset for each test.</summary>
    public static class Env
    {
        public const string MachineCode = "M1001";
        public static readonly string Dir = Path.GetDirectoryName(typeof(Env).Assembly.Location);

        public static void Init()
        {
            // The test host's AppDomain has no trailing separator on its base folder; Language adds "languages\" to it.
            var setup = (AppDomainSetup)typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppDomain.CurrentDomain);
            setup.ApplicationBase = Dir + "/";
            Environment.CurrentDirectory = Dir;
            foreach (string dir in new[] { "data", "C:", "runtime" })
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
            Directory.CreateDirectory("data");
            StandIns.Post("reset", new { terminal_dir = Dir });
        }

        public static void WriteMachineFile()
        {
            File.WriteAllText("data/machine.bin", DESHelper.EncryptDES(MachineCode, "CHANGEME"));
        }
    }

    /// <summary>The control API of stubs/servers/run.py.</summary>
    public static class StandIns
    {
        public static void Post(string path, object body)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString("http://127.0.0.1:8100/" + path, JObject.FromObject(body).ToString());
            }
        }

        public static void Push(string eventName, object data) => Post("ws/push", new { @event = eventName, data });

        public static JObject State()
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                return JObject.Parse(client.DownloadString("http://127.0.0.1:8100/state"));
            }
        }

        /// <summary>Every message of that event the terminal sent to the order server.</summary>
        public static List<JObject> Sent(string eventName) =>
            State()["ws"]["received"].Cast<JObject>().Where(m => (string)m["event"] == eventName).ToList();

        /// <summary>The same, once count of them have arrived (sends are asynchronous).</summary>
        public static List<JObject> Sent(string eventName, int count)
        {
            Assert.True(UI.Pump(() => Sent(eventName).Count >= count));
            return Sent(eventName);
        }

        public static JArray Jobs() => (JArray)State()["printer"]["jobs"];
    }

    /// <summary>Reflection into the forms' private members.</summary>
    public static class Priv
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public static object Call(object target, string name, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            MethodInfo method = type.GetMethods(All).First(m => m.Name == name && m.GetParameters().Length == args.Length);
            try
            {
                return method.Invoke(method.IsStatic ? null : target, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        public static T Get<T>(object target, string name)
        {
            Type type = target as Type ?? target.GetType();
            FieldInfo field = type.GetField(name, All);
            return (T)field.GetValue(field.IsStatic ? null : target);
        }

        public static void Set(object target, string name, object value)
        {
            Type type = target as Type ?? target.GetType();
            FieldInfo field = type.GetField(name, All);
            field.SetValue(field.IsStatic ? null : target, value);
        }

        public static void Click(object form, string button) => Get<Button>(form, button).PerformClick();
    }

    public static class UI
    {
        /// <summary>Runs the message loop until the condition holds.</summary>
        public static bool Pump(Func<bool> until, int milliseconds = 15000)
        {
            var watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                if (until()) return true;
                Thread.Sleep(20);
            }
            return until();
        }

        public static void Wait(int milliseconds) => Pump(() => false, milliseconds);

        /// <summary>Once a form of type T is shown (a modal dialog too), runs the action on it.</summary>
        public static void WhenShown<T>(Action<T> action, Func<T, bool> which = null) where T : Form
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (which == null || which(f)));
                if (form == null) return;
                timer.Stop();
                action(form);
            };
            timer.Start();
        }

        /// <summary>Text of every label, button and other control of a form.</summary>
        public static string Texts(Control form) =>
            form.Text + "|" + string.Join("|", form.Controls.Cast<Control>().Select(Texts));
    }

    /// <summary>The main form, driven from the point after InitailizeSystem's licence check.</summary>
    public static class Terminal
    {
        public static RennoDorForm Start(string mainboard = "1", string supportCopy = "0")
        {
            Env.WriteMachineFile();
            var ini = new IniFile("data/config.ini");
            ini.writeIni("TASKINFO", "mainboard", mainboard);
            ini.writeIni("TASKINFO", "support_copy", supportCopy);
            // With pcInit unreachable, Shown does everything but the licence check and starts timerInitial.
            StandIns.Post("backend", new { pcinit_down = true });
            var form = new RennoDorForm();
            form.Show();
            Assert.True(UI.Pump(() => Priv.Get<System.Windows.Forms.Timer>(form, "timerInitial").Enabled));
            Priv.Get<System.Windows.Forms.Timer>(form, "timerInitial").Stop();
            StandIns.Post("backend", new { pcinit_down = false });
            // What a passing check leaves behind from the stand-in's pcInit answer.
            Priv.Set(typeof(RennoDorForm), "websocketHost", "ws://ws.printshop.example");
            Priv.Set(typeof(RennoDorForm), "websocketPort", "9503");
            Priv.Set(form, "edition", "standard");
            Priv.Set(form, "editionMark", "standard");
            Priv.Set(form, "expireTime", "2027-12-31");
            Priv.Set(form, "isPackage", 1);
            Priv.Set(form, "allQuota", 100);
            Priv.Set(form, "usedQuota", 10);
            Priv.Set(form, "remainQuota", 90);
            Priv.Set(form, "minCode", "http://img.printshop.example/qr/machine_qr.png");
            Priv.Set(form, "partnerMinCode", "http://img.printshop.example/qr/partner_qr.png");
            Priv.Set(typeof(RennoDorForm), "isInitial", true);
            // What timerInitial_Tick then does.
            Priv.Call(form, "StartService");
            // Resend, ping and reconnect would add to the tests' counts: tests tick them by hand.
            foreach (string timer in new[] { "ReSendTimer", "PingTimer", "WebsocketStatus" }) Priv.Get<System.Windows.Forms.Timer>(form, timer).Stop();
            Priv.Call(form, "BindLanguage");
            Assert.True(UI.Pump(() => Queue(form).Items.Count > 0 && StandIns.Sent("recoveryPrint").Any() && Unacknowledged() == 0));
            return form;
        }

        public static ListView Queue(RennoDorForm form) => Priv.Get<ListView>(form, "listViewQueueList");

        public static void Select(RennoDorForm form, int index)
        {
            Queue(form).Items[index].Selected = true;
            Assert.True(UI.Pump(() => Priv.Get<int>(form, "selectQueueIndex") == index));
        }

        public static int Unacknowledged() => Priv.Get<Dictionary<string, string>>(typeof(RennoDorForm), "messages").Count;

        public static string Log(RennoDorForm form) =>
            string.Join("\n", Priv.Get<ListView>(form, "MessageList").Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));

        public static bool PrintButtonEnabled(RennoDorForm form) => Priv.Get<Button>(form, "buttonSubmitPrint").Enabled;
    }

    /// <summary>The real RennoDor.exe, started under Mono in a folder of its own.</summary>
    public static class Exe
    {
        public static string Folder(bool withLock)
        {
            string dir = Path.Combine(Path.GetTempPath(), "rennodor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(dir, "languages"));
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            foreach (string file in Directory.GetFiles(Env.Dir).Where(f => f.EndsWith(".dll") || f.Contains("RennoDor.exe")))
            {
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            }
            if (withLock)
            {
                File.WriteAllText(Path.Combine(dir, "data/AutoUpdater20221227.lock"), "1");
                foreach (string file in Directory.GetFiles(Path.Combine(Env.Dir, "languages")))
                {
                    File.Copy(file, Path.Combine(dir, "languages", Path.GetFileName(file)));
                }
            }
            return dir;
        }

        public static Process Run(string dir, string program = "RennoDor.exe", string args = "")
        {
            return Process.Start(new ProcessStartInfo("mono", program + " " + args) { WorkingDirectory = dir, UseShellExecute = false });
        }

        public static bool Until(Func<bool> condition, int milliseconds = 30000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < milliseconds) Thread.Sleep(200);
            return condition();
        }

        public static void Kill(Process process)
        {
            if (!process.HasExited) process.Kill();
        }
    }
}
