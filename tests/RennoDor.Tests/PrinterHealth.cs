/*
 * Checks how the main form watches the printer: the status light, error and recovery reports, the
 * error filter in Printer.CheckError, the print-timeout and retry timers, ink reports, and the
 * mainboard 2 route through CommonPrinter and HuiPrinter. Printer state is set through
 * StandIns.Post, and the timer handlers are called directly through Priv.Call, so each step runs
 * at once rather than waiting for a timer.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CCWin.SkinControl;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RennoDor.Tests
{
    public class PrinterHealth
    {
        public PrinterHealth() => Env.Init();

        /// <summary>
        /// The status button's base colour serves as the printer light. It is green when the
        /// printer is healthy, and red on errors or when the printer service is down.
        /// </summary>
        static Color Light(RennoDorForm form) => Priv.Get<SkinButton>(form, "skinButtonPrinterStatus").BaseColor;

        [Fact]
        public void PrinterCheck_ReportsErrorsOnceThenRecovery_AndAServiceThatIsDownAsClosed()
        {
            RennoDorForm form = Terminal.Start();
            Assert.True(UI.Pump(() => Light(form) == Color.Green));
            StandIns.Post("printer", new { errors = new[] { new[] { "1001", "缺墨" } } });
            // Two ticks with the same error must still send only one error message, as the Single
            // below requires.
            Priv.Call(form, "CheckPrinterTimerTick", null, null);
            Priv.Call(form, "CheckPrinterTimerTick", null, null);
            Assert.Equal(Color.Red, Light(form));
            // An error also writes error=1 under TASKINFO in config.ini.
            Assert.Equal("1", new IniFile("data/config.ini").readIni("TASKINFO", "error"));
            Assert.Contains("缺墨", (string)StandIns.Sent("error", 1).Single()["data"]["msg"]);
            // A different error counts as new and is reported again.
            StandIns.Post("printer", new { errors = new[] { new[] { "1002", "卡纸" } } });
            Priv.Call(form, "CheckPrinterTimerTick", null, null);
            Assert.Contains("卡纸", (string)StandIns.Sent("error", 2)[1]["data"]["msg"]);

            // An empty error list turns the light green. The test then waits for two recovery
            // messages and the recovery-ok log line.
            StandIns.Post("printer", new { errors = new string[0][] });
            Priv.Call(form, "CheckPrinterTimerTick", null, null);
            Assert.Equal(Color.Green, Light(form));
            Assert.True(UI.Pump(() => StandIns.Sent("recovery").Count == 2));
            Assert.Contains(Language.dicLanguage["msg_content_printer_recovery_ok"], Terminal.Log(form));

            // With the service down, the light goes red and the log shows the software-closed
            // text.
            StandIns.Post("printer", new { down = true });
            Priv.Call(form, "CheckPrinterTimerTick", null, null);
            Assert.Equal(Color.Red, Light(form));
            Assert.Contains(Language.dicLanguage["msg_content_software_close"], Terminal.Log(form));
        }

        [Fact]
        public void CheckError_ListsErrorsAndWarnings_ButPassesWarnings3002_3004_3006()
        {
            // INFO1 and INFO2 hold error codes and their messages, and INFO3 and INFO4 hold
            // warnings and their messages, all comma-separated. Warnings 3002, 3004 and 3006 on
            // their own give code "0".
            var warningsOnly = new Dictionary<string, string> { { "INFO1", "0" }, { "INFO2", "0" }, { "INFO3", ",3002,3004,3006," }, { "INFO4", ",a,b,c," } };
            Assert.Equal("0", Printer.CheckError(warningsOnly)["code"]);
            // Here 3004 is dropped and 3010 is kept. The warning lists pair by position, so
            // ",3004,3010," against ",b,温度," maps 3010 to 温度, and msg is a JSON object keyed by
            // code.
            var both = new Dictionary<string, string> { { "INFO1", "1001,1002," }, { "INFO2", "缺墨,卡纸," }, { "INFO3", ",3004,3010," }, { "INFO4", ",b,温度," } };
            var result = Printer.CheckError(both);
            Assert.Equal("1", result["code"]);
            var messages = JObject.Parse(result["msg"]);
            Assert.Equal(new[] { "1001", "1002", "3010" }, messages.Properties().Select(p => p.Name));
            Assert.Equal("温度", (string)messages["3010"]);
        }

        [Fact]
        public void SendingPrint_TimesOutAfterThirtySeconds_BusyAndCleaningRetryThenGiveUp()
        {
            RennoDorForm form = Terminal.Start();
            Priv.Call(form, "ChangeSubmitButton", false);
            // With sendingPrint at 1, the next tick must show the network-timeout Error and give
            // the print button back.
            RennoDorForm.sendingPrint = 1;
            string error = null;
            // The handler records the dialog's text, then closes it.
            UI.WhenShown<Error>(dialog => { error = UI.Texts(dialog); dialog.Close(); });
            Priv.Call(form, "timerSendingPrint_Tick", null, null);
            Assert.Contains(Language.dicLanguage["msg_content_network_time_out"], error);
            Assert.True(Terminal.PrintButtonEnabled(form));

            // Four busy ticks and six cleaning ticks must give eight prePrint retries in all, plus
            // one sysMsg containing 01 and one error containing 06.
            for (int i = 0; i < 4; i++) Priv.Call(form, "timerCheckBusy_Tick", null, null);
            for (int i = 0; i < 6; i++) Priv.Call(form, "timerCheckCleanTimes_Tick", null, null);
            Assert.True(UI.Pump(() => StandIns.Sent("prePrint").Count == 8));
            Assert.Contains("01", (string)StandIns.Sent("sysMsg").Single()["data"]["msg"]);
            Assert.Contains("06", (string)StandIns.Sent("error", 1).Single()["data"]["msg"]);
        }

        [Fact]
        public void InkReport_SendsTheSixColourStringOnlyWhenItChanges()
        {
            RennoDorForm form = Terminal.Start();
            // The digits follow the listed letters, so the dashed and the compact forms both give
            // "101001". The second form is therefore unchanged and sends nothing, while "1" and
            // "0" give "111111" and "000000".
            foreach (string ink in new[] { "C1-K0-M1-Y0-W0-V1", "c1k0m1y0w0v1", "1", "0" })
            {
                StandIns.Post("printer", new { ink });
                Priv.Call(form, "timerForInkInfo_Tick", null, null);
            }
            Assert.True(UI.Pump(() => StandIns.Sent("inkStatus").Count >= 3));
            // The extra wait gives any fourth, unwanted report time to arrive before the exact
            // list is checked.
            UI.Wait(500);
            Assert.Equal(new[] { "101001", "111111", "000000" }, StandIns.Sent("inkStatus").Select(m => (string)m["data"]["ink"]));
        }

        [Fact]
        public void Mainboard2_PrintsPollsChecksAndCleansThroughHuiPrinter()
        {
            // With mainboard 2, the print request carries board "2", and the first spot-colour
            // setting uses spot_color_no "00".
            RennoDorForm form = Terminal.Start(mainboard: "2");
            Priv.Call(form, "SurePrint", "手机壳", 1);
            Assert.True(UI.Pump(() => StandIns.Sent("finish").Any(), 30000));
            var print = StandIns.State()["printer"]["requests"].First(r => (string)r["task"] == "print");
            Assert.Equal(@"C:\printer\images\works_9001_9001.tif", (string)print["file"]);
            Assert.Equal(new[] { "2", "00" }, new[] { (string)print["board"], (string)StandIns.State()["printer"]["settings"][0]["spot_color_no"] });

            StandIns.Post("printer", new { errors = new[] { new[] { "E7", "喷头故障" } } });
            Priv.Call(form, "CheckPrinterTimerTick", null, null);
            Assert.Contains("喷头故障", Terminal.Log(form));

            StandIns.Post("printer", new { errors = new string[0][], state = "6" });
            // CheckStatus returns the posted printer state under INFO2.
            Assert.Equal("6", CommonPrinter.CheckStatus("t", "2")["INFO2"]);
            StandIns.Post("printer", new { state = "3" });
            Assert.Equal("3", CommonPrinter.CheckStatus("t", "2")["INFO2"]);
            // A print_code of 2 with an empty print_msg gives code "1".
            Assert.Equal("1", HuiPrinter.CheckPrint(new Dictionary<string, string> { { "print_code", "2" }, { "print_msg", "" } })["code"]);

            StandIns.Post("printer", new { down = true });
            // With the service down, CheckStatus and Print both return a SERVER_ERROR entry
            // instead of throwing.
            Assert.True(CommonPrinter.CheckStatus("t", "2").ContainsKey("SERVER_ERROR"));
            Assert.True(CommonPrinter.Print("t", new Dictionary<string, string>(), "2").ContainsKey("SERVER_ERROR"));
        }
    }
}
