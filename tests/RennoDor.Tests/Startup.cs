using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RennoDor.Tests
{
    public class Startup
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Env.Init runs before every test in this
        /// class.
        /// </summary>
        public Startup() => Env.Init();

        [Fact]
        public void Shown_InitialisesTheTerminal_AndPcInitStillMeetsTheLicenceCheck()
        {
            RennoDorForm form = Terminal.Start();

            Assert.True(Directory.Exists("C:/printer/images/") && Directory.Exists("C:/printer/phone/") && Directory.Exists("runtime/"));
            Assert.Equal(Env.MachineCode, Priv.Get<Label>(form, "LabelMachineCode").Text);
            var ini = new IniFile("data/config.ini");
            Assert.Equal(new[] { "zh-cn", "280", "0" }, new[] { "language", "print_width", "support_copy" }.Select(k => ini.readIni("TASKINFO", k)));
            Assert.Equal(6, Terminal.Queue(form).Columns.Count);
            Assert.Equal("000000", Priv.Get<string>(typeof(RennoDorForm), "inkInfo"));
            Assert.Contains(StandIns.Sent("recoveryPrint"), m => (string)m["data"]["machine_id"] == Env.MachineCode);
            Assert.True(Priv.Get<Panel>(form, "panelEdition").Visible);
            Assert.Equal("90次", Priv.Get<Label>(form, "labelRemain").Text);

            // pcInit is read, then the MAC check fails under Mono (no System.Management) and the program refuses.
            Priv.Set(typeof(RennoDorForm), "websocketHost", "");
            string refusal = null;
            // The predicate skips RennoDorForm, so only the refusal box is caught; its text is
            // kept and the box is closed.
            UI.WhenShown<Form>(box => { refusal = Priv.Get<string>(box, "msgbox_text"); box.Close(); }, box => !(box is RennoDorForm));
            Priv.Call(form, "InitailizeSystem");
            Assert.Contains(Language.dicLanguage["msg_content_unauthorized"], refusal);
            // Last takes the request from this rerun rather than any earlier pcInit in the
            // recorded list.
            var pcInit = StandIns.State()["backend"]["requests"].Last(r => (string)r["path"] == "/api/machine/pcInit");
            Assert.Equal(Env.MachineCode, (string)pcInit["form"]["id"]);
            // The host was emptied just before the rerun, so this value can only have come from
            // it.
            Assert.Equal("ws://ws.printshop.example", Priv.Get<string>(typeof(RennoDorForm), "websocketHost"));
            Assert.Equal("http://img.printshop.example/qr/partner_qr.png", Priv.Get<string>(form, "partnerMinCode"));

            // A refusal such as a passing server error is tried again by timerInitial.
            StandIns.Post("backend", new { pcinit_code = 1 });
            Priv.Call(form, "InitailizeSystem");
            Assert.True(Priv.Get<Timer>(form, "timerInitial").Enabled);
        }
    }
}
