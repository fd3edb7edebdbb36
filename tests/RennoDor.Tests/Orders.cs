/*
 * Drives the main form with commands pushed through StandIns and checks the replies it sends, the
 * files it downloads and the print jobs it hands to the printer. Print builds a print command
 * whose ids all derive from one queue id, and PushPrint pushes it and waits for the resulting job.
 * The tests cover message acknowledgement, downloads, plain and white-adjusted prints, repeated
 * copies, and the busy, cleaning and error states that stop a print.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace RennoDor.Tests
{
    public class Orders
    {
        public Orders() => Env.Init();

        /// <summary>
        /// Builds the default print payload from queueId: "501" gives order_id "O501" and works_id
        /// "9501". Properties in extra replace or add to these defaults.
        /// </summary>
        static JObject Print(string queueId, string image, object extra = null)
        {
            var data = JObject.FromObject(new
            {
                order_id = "O" + queueId, works_id = "9" + queueId, order_queue_id = queueId, size = "M", size_code = "M1", print_type = "1",
                print_width = "70", print_height = "150", image, goods_type = "0", customize_size_id = "0"
            });
            if (extra != null) data.Merge(JObject.FromObject(extra));
            return data;
        }

        /// <summary>
        /// Counts the jobs first so that the wait ends only on a new job, then returns the newest
        /// one. The assert fails if no job arrives while pumping.
        /// </summary>
        static JObject PushPrint(JObject data)
        {
            int before = StandIns.Jobs().Count;
            StandIns.Push("print", data);
            Assert.True(UI.Pump(() => StandIns.Jobs().Count > before));
            return (JObject)StandIns.Jobs().Last();
        }

        [Fact]
        public void Commands_AckServerMessages_DownloadWorks_AnswerPrePrint_AndLogNotices()
        {
            RennoDorForm form = Terminal.Start();
            // The %20 in this URL must be decoded, so the file is saved as "new works.png".
            StandIns.Push("create", new { serv_msg_id = "s1", image = "http://img.printshop.example/works/new%20works.png", works_id = "77" });
            StandIns.Push("repeatCreate", new { image = "http://img.printshop.example/works/again.png", works_id = "78" });
            StandIns.Push("prePrint", new { order_id = "O9" });
            StandIns.Push("outputMaterial", new { order_queue_id = "Q9" });
            StandIns.Push("takedGoods", new { order_id = "O8" });
            // prePrint is the terminal's last answer.
            Assert.True(UI.Pump(() => Terminal.Log(form).Contains("O8") && StandIns.Sent("prePrint").Any()));

            // The create message carries serv_msg_id, which must be acknowledged exactly once
            // through receivedMessage.
            Assert.Equal("s1", (string)StandIns.Sent("receivedMessage").Single()["data"]["serv_msg_id"]);
            Assert.Equal("77", (string)StandIns.Sent("download").Single()["data"]["works_id"]);
            Assert.True(File.Exists("C:/printer/images/new works.png"));
            Assert.Equal("78", (string)StandIns.Sent("repeatCreate").Single()["data"]["works_id"]);
            Assert.True(File.Exists("C:/printer/images/again.png"));
            Assert.NotNull(StandIns.Sent("prePrint").Single()["data"]["msg_id"]);
            Assert.Contains("Q9", Terminal.Log(form));
        }

        [Fact]
        public void Print_PlainWork_SetsSpotColoursSendsTheTifAndReportsPrinting()
        {
            Terminal.Start();
            JObject job = PushPrint(Print("501", "http://img.printshop.example/works/works_9001.png"));

            // The tif name joins the image's file name with works_id, so works_9001.png and "9501"
            // give works_9001_9501.tif.
            Assert.Equal(@"C:\printer\images\works_9001_9501.tif", (string)job["file"]);
            Assert.Equal(new[] { "70", "150" }, new[] { (string)job["width"], (string)job["height"] });
            var settings = StandIns.State()["printer"]["settings"];
            // A plain work sets two spot-colour settings, of types 00 and 01, in that order.
            Assert.Equal(new[] { "00", "01" }, settings.Select(s => (string)s["SC_TYPE"]));
            Assert.Equal("501", (string)StandIns.Sent("printing", 1).Single()["data"]["order_queue_id"]);
        }

        [Fact]
        public void Print_GoodsType1_TurnsEveryPureWhitePixelNearWhiteAndKeepsTheRest()
        {
            Terminal.Start();
            JObject job = PushPrint(Print("502", "http://img.printshop.example/works/works_9002.png", new { goods_type = "1" }));

            Assert.Equal(@"C:\printer\images\works_9002_9502.tif", (string)job["file"]);
            // goods_type 1 sets no spot colours at all, unlike the plain work above.
            Assert.Empty(StandIns.State()["printer"]["settings"]);
            using (var source = new Bitmap("C:/printer/images/works_9002.png"))
            using (var tif = new Bitmap("C:/printer/images/works_9002_9502.tif"))
            {
                for (int y = 0; y < source.Height; y++)
                {
                    for (int x = 0; x < source.Width; x++)
                    {
                        Color before = source.GetPixel(x, y), after = tif.GetPixel(x, y);
                        // Only exact pure white (255,255,255) becomes (255,255,247); every other
                        // pixel must match the source.
                        Color expected = before.ToArgb() == Color.White.ToArgb() ? Color.FromArgb(255, 255, 247) : before;
                        Assert.Equal(expected.ToArgb(), after.ToArgb());
                    }
                }
            }
        }

        [Fact]
        public void Print_Applets8_EveryCopyKeepsTheFirstCopysPlacement()
        {
            RennoDorForm form = Terminal.Start();
            Terminal.Select(form, 0);
            // copies is a static field of RennoDorForm, so it is set on the type. With a value of
            // 2, the print must produce two jobs.
            Priv.Set(typeof(RennoDorForm), "copies", 2);
            StandIns.Push("print", Print("501", "http://img.printshop.example/works/works_9001.png", new { used_applets = 8 }));
            Assert.True(UI.Pump(() => StandIns.Jobs().Count == 2, 30000));
            // No copy's job carries x_left, so no copy moves away from the first copy's placement.
            Assert.All(StandIns.Jobs(), job => Assert.Null((string)job["x_left"]));
        }

        [Fact]
        public void Print_PrinterBusyCleaningOrOnAnotherTask_RetriesOrReportsAndGivesTheButtonBack()
        {
            RennoDorForm form = Terminal.Start();
            StandIns.Post("printer", new { busy = true });
            StandIns.Push("print", Print("501", "http://img.printshop.example/works/works_9001.png"));
            // A busy printer starts the busy-check timer instead of submitting a job.
            Assert.True(UI.Pump(() => Priv.Get<Timer>(form, "timerCheckBusy").Enabled));

            StandIns.Post("printer", new { busy = false, state = "6" });
            StandIns.Push("print", Print("501", "http://img.printshop.example/works/works_9001.png"));
            // State 6 starts the cleaning-count timer instead.
            Assert.True(UI.Pump(() => Priv.Get<Timer>(form, "timerCheckCleanTimes").Enabled));

            foreach (string state in new[] { "3", "9" })
            {
                // Disabling the print button first makes its re-enabling below an observable
                // result of this push.
                Priv.Call(form, "ChangeSubmitButton", false);
                StandIns.Post("printer", new { state, state_msg = "卡纸" });
                StandIns.Push("print", Print("501", "http://img.printshop.example/works/works_9001.png"));
                Assert.True(UI.Pump(() => Terminal.PrintButtonEnabled(form)));
            }
            // State 3 reports a fixed other-task message, while state 9 forwards state_msg as
            // given.
            Assert.Equal(new[] { "其他任务正在打印", "卡纸" }, StandIns.Sent("sysMsg", 2).Select(m => (string)m["data"]["msg"]));
            // None of the four pushes may reach the printer.
            Assert.Empty(StandIns.Jobs());
        }
    }
}
