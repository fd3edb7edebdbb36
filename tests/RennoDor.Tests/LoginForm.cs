/*
 * Exercises the login window's machine-code binding and the DES helper, with Env.Init resetting
 * the environment before each test. The binding test reads the recorded bindPc request from
 * StandIns, decodes the token's payload and checks the refusal that the form shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RennoDor.Tests
{
    public class LoginForm
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so Env.Init runs before each one.
        /// </summary>
        public LoginForm() => Env.Init();

        [Fact]
        public void Bind_SendsCodeMacAndToken_AndShowsTheLicenceServersRefusal()
        {
            var login = new Login();
            login.Show();
            var ini = new IniFile("data/config.ini");
            Assert.Equal("zh-cn", ini.readIni("TASKINFO", "language"));
            Assert.Equal("1", ini.readIni("TASKINFO", "mainboard"));
            Assert.Equal("绑定机器码", Priv.Get<Button>(login, "ButtonBindCode").Text);

            // Both a real machine code and an empty one must be sent exactly as entered, and both
            // must be refused.
            foreach (string code in new[] { Env.MachineCode, "" })
            {
                Priv.Get<TextBox>(login, "TextBoxMachineCode").Text = code;
                Priv.Click(login, "ButtonBindCode");
                var bind = StandIns.State()["backend"]["requests"].Last(r => (string)r["path"] == "/api/machine/bindPc");
                Assert.Equal(code, (string)bind["form"]["id"]);
                Assert.Equal("unknown", (string)bind["form"]["mac"]);
                // The token's middle dot-separated part is base64url; turning '-' and '_' back
                // into '+' and '/' makes it plain base64.
                string payload = ((string)bind["token"]).Split('.')[1].Replace('-', '+').Replace('_', '/');
                // Pads to a multiple of four: a length of 22 gets (4 - 2) % 4 = 2 '=' signs, and a
                // length of 24 gets none.
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                Assert.Equal(code, (string)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["id"]);
                Assert.Equal("该机器码未授权", Priv.Get<Label>(login, "labelMessage").Text);
                Assert.False(File.Exists("data/machine.bin"));
                // Clearing the message keeps the second pass from succeeding on the first pass's
                // text.
                Priv.Get<Label>(login, "labelMessage").Text = "";
            }
        }

        [Fact]
        public void DESEncrypt_GivesTextThatDESDecryptTurnsBack()
        {
            var des = new DESHelper();
            Assert.Equal("hello", des.DESDecrypt(des.DESEncrypt("hello", "CHANGEME", "CHANGEME"), "CHANGEME", "CHANGEME"));
        }
    }
}
