using System.Drawing;
using System.IO;
using System.Linq;
using CCWin.SkinControl;
using Xunit;

namespace RennoDor.Tests
{
    public class Connection
    {
        public Connection() => Env.Init();

        [Fact]
        public void UnacknowledgedMessagesAreResent_PingIsSent_AndALostConnectionIsReopened()
        {
            RennoDorForm form = Terminal.Start();
            StandIns.Post("ws", new { ack = false });
            StandIns.Push("prePrint", new { order_id = "O1" });
            StandIns.Sent("prePrint", 1);
            UI.Wait(4500);
            Priv.Call(form, "ReSendTimerTick", null, null);
            var resent = StandIns.Sent("prePrint", 2);
            Assert.Equal((string)resent[0]["data"]["msg_id"], (string)resent[1]["data"]["msg_id"]);

            StandIns.Push("receivedMessage", new { msg_id = (string)resent[0]["data"]["msg_id"] });
            Assert.True(UI.Pump(() => Terminal.Unacknowledged() == 0));
            Priv.Call(form, "ReSendTimerTick", null, null);
            Priv.Call(form, "PingTimerTick", null, null);
            Assert.Equal(Env.MachineCode, (string)StandIns.Sent("ping", 1)[0]["data"]["machine_id"]);
            Assert.Equal(2, StandIns.Sent("prePrint").Count);

            StandIns.Post("ws/drop", new { });
            Assert.True(UI.Pump(() => Priv.Get<SkinButton>(form, "skinButtonServerStatus").BaseColor == Color.Red));
            Priv.Call(form, "WebsocketStatusTick", null, null);
            Assert.True(UI.Pump(() => StandIns.Sent("recoveryPrint").Count == 2));
            Assert.Equal(Color.Green, Priv.Get<SkinButton>(form, "skinButtonServerStatus").BaseColor);
        }

        [Fact]
        public void UpdateQueue_RelistsOrdersWithThumbnails_NoPackageShowsError_ClearHeadCleansThenReports()
        {
            RennoDorForm form = Terminal.Start();
            var order = new
            {
                id = "507", order_id = "O507", works_id = "9507", works_image = "http://img.printshop.example/works/later.png", copies = "1",
                printed_copies = "0", customize_size_id = "0", status = "0", goods_name = "杯子", goods_specs = "大",
                print_width = "70", print_height = "150", create_time = "2026-12-02 08:00:00"
            };
            StandIns.Push("updateQueue", new[] { order });
            Assert.True(UI.Pump(() => Terminal.Queue(form).Items.Count == 1));
            Assert.Equal("507", Terminal.Queue(form).Items[0].SubItems[1].Text);
            Assert.True(Priv.Get<System.Windows.Forms.ImageList>(form, "imageList").Images.ContainsKey("507"));
            Assert.True(File.Exists("C:/printer/images/later.png"));
            StandIns.Push("updateQueue", "");
            Assert.True(UI.Pump(() => Terminal.Queue(form).Items.Count == 0));

            string error = null;
            UI.WhenShown<Error>(dialog => { error = UI.Texts(dialog); dialog.Close(); });
            StandIns.Push("noPackage", new { });
            Assert.True(UI.Pump(() => error != null));
            Assert.Contains(Language.dicLanguage["msg_content_no_package"], error);

            StandIns.Push("clearHead", new { HEAD_CLEAN = "1" });
            Assert.True(UI.Pump(() => !Terminal.PrintButtonEnabled(form)));
            Priv.Get<System.Windows.Forms.Timer>(form, "timerClearHead").Stop();
            Assert.Equal("1", (string)StandIns.State()["printer"]["settings"].Last()["HEAD_CLEAN"]);
            Priv.Call(form, "timerClearHead_Tick", null, null);
            Assert.False(Terminal.PrintButtonEnabled(form));
            Priv.Call(form, "timerClearHead_Tick", null, null);
            Priv.Call(form, "timerClearHead_Tick", null, null);
            Assert.True(Terminal.PrintButtonEnabled(form));
            Assert.Equal("0", (string)StandIns.Sent("clearHead", 1)[0]["data"]["status"]);
        }
    }
}
