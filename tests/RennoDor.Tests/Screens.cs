/*
 * Checks the main form's screens and menus. This covers cancelling queue entries, the selected
 * work's preview, the About, language and QR-code dialogs, the texts of every form in each
 * language, and the tray menu and close behaviour. Dialogs are answered by handlers registered
 * with UI.WhenShown before the click that opens them, and results are read through Priv from
 * private fields and controls.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RennoDor.Tests
{
    public class Screens
    {
        public Screens() => Env.Init();

        [Fact]
        public void ClearAllAndSelected_AskFirst_SendCancelQueue_AndTheQueueMenuCancelsToo()
        {
            RennoDorForm form = Terminal.Start();
            string question = null;
            // Answering the confirm dialog with cancel must send no cancelQueue.
            UI.WhenShown<Confirm>(dialog => { question = UI.Texts(dialog); Priv.Click(dialog, "buttonCancel"); });
            Priv.Click(form, "skinButtonClearSelected");
            Assert.Contains(Language.dicLanguage["msg_flag_sure_selected_message"], question);
            Assert.Empty(StandIns.Sent("cancelQueue"));

            UI.WhenShown<Confirm>(dialog => Priv.Click(dialog, "buttonSure"));
            Priv.Click(form, "skinButtonClearSelected");
            var single = StandIns.Sent("cancelQueue", 1).Single()["data"];
            // Confirming sends a single cancel for queue 501, marked isPrinting 1, and the table
            // drops to one row.
            Assert.Equal(new[] { "single", "501", "1" }, new[] { (string)single["cancelType"], (string)single["order_queue_id"], (string)single["isPrinting"] });
            Assert.True(UI.Pump(() => Priv.Get<System.Data.DataTable>(form, "orderQueueTable").Rows.Count == 1));

            Terminal.Select(form, 0);
            // The queue menu's cancel runs with no confirm handler registered and sends queue 502
            // of the remaining row.
            Priv.Get<ToolStripMenuItem>(form, "toolStripMenuItemCancelSingle").PerformClick();
            Assert.Equal("502", (string)StandIns.Sent("cancelQueue", 2)[1]["data"]["order_queue_id"]);

            UI.WhenShown<Confirm>(dialog => Priv.Click(dialog, "buttonSure"));
            // Clearing all sends a batch cancel and empties the list.
            Priv.Click(form, "skinButtonClearAll");
            Assert.Equal("batch", (string)StandIns.Sent("cancelQueue", 3)[2]["data"]["cancelType"]);
            Assert.Empty(Terminal.Queue(form).Items);
        }

        [Fact]
        public void QueueSelection_ShowsTheWorksImageAndName()
        {
            RennoDorForm form = Terminal.Start();
            Terminal.Select(form, 1);
            // Selecting a row loads the works image and puts the row's column 2 text in the label;
            // deselecting the row clears the image.
            Assert.NotNull(Priv.Get<PictureBox>(form, "pictureBox1").Image);
            Assert.Equal(Terminal.Queue(form).Items[1].SubItems[2].Text, Priv.Get<Label>(form, "labelForProductImage").Text);
            Terminal.Queue(form).Items[1].Selected = false;
            Assert.True(UI.Pump(() => Priv.Get<PictureBox>(form, "pictureBox1").Image == null));
        }

        [Fact]
        public void About_ShowsTitleAndVersion()
        {
            RennoDorForm form = Terminal.Start();
            string texts = null;
            // The About dialog must show the localized title and v1.0.0.0.
            UI.WhenShown<Helper>(dialog => { texts = UI.Texts(dialog); Priv.Click(dialog, "buttonClose"); });
            Priv.Click(form, "skinButtonAbout");
            Assert.Contains(Language.dicLanguage["form_common_title"], texts);
            Assert.Contains("v1.0.0.0", texts);
        }

        [Fact]
        public void Language_ChoosingEnglishRewritesConfigAndTheWindowsTexts()
        {
            RennoDorForm form = Terminal.Start();
            // Choosing English writes en-us to config.ini and retitles the main form's buttons and
            // queue column at once.
            UI.WhenShown<ChangeLanguage>(dialog => Priv.Click(dialog, "buttonEnUs"));
            Priv.Click(form, "skinButtonLanguage");
            Assert.Equal("en-us", new IniFile("data/config.ini").readIni("TASKINFO", "language"));
            Assert.Equal("Print", Priv.Get<Button>(form, "buttonSubmitPrint").Text);
            Assert.Equal("Print wireframe", Priv.Get<Button>(form, "btnWireframe").Text);
            Assert.Equal("Goods", Terminal.Queue(form).Columns[2].Text);
        }

        [Fact]
        public void EveryFormBindsItsTextsInEachLanguage()
        {
            RennoDorForm form = Terminal.Start();
            // Saves a 30 by 40 TIFF as wireframe_0.tif so that a wireframe file exists when the
            // Wireframe dialog opens.
            using (var grid = new System.Drawing.Bitmap(30, 40))
            {
                grid.Save("C:/printer/images/wireframe_0.tif", System.Drawing.Imaging.ImageFormat.Tiff);
            }
            foreach (string code in new[] { "zh-cn", "zh-tw", "en-us" })
            {
                // For each language, the main form's print button and every dialog's title must
                // come from the loaded dictionary.
                form.ChangeTextVal(code);
                Assert.Equal(Language.dicLanguage["button_text_print"], Priv.Get<Button>(form, "buttonSubmitPrint").Text);
                foreach (Form dialog in new Form[] { new Login(), new ShowMinCode(), new Wireframe(), new Error(), new Success(), new Confirm(), new Helper(), new ChangeLanguage(), new SurePrint() })
                {
                    dialog.Show();
                    Assert.Contains(dialog.Text, Language.dicLanguage.Values);
                    dialog.Close();
                }
            }
        }

        [Fact]
        public void MachineCodeClick_ShowsBothQrCodes()
        {
            RennoDorForm form = Terminal.Start();
            bool images = false;
            // Both QR images must be shown, and both must be saved under C:/printer.
            UI.WhenShown<ShowMinCode>(dialog => { images = dialog.pictureBox1.Image != null && dialog.pictureBox2.Image != null; Priv.Click(dialog, "buttonCancel"); });
            Priv.Call(form, "LabelMachineCode_Click", null, null);
            Assert.True(images);
            Assert.True(File.Exists("C:/printer/machine_qr.png") && File.Exists("C:/printer/partner_qr.png"));

            // With a partner code URL that does not load, only the machine QR image is shown.
            Priv.Set(form, "partnerMinCode", "http://img.printshop.example/qr/missing.gif");
            UI.WhenShown<ShowMinCode>(dialog => { images = dialog.pictureBox1.Image != null && dialog.pictureBox2.Image == null; Priv.Click(dialog, "buttonCancel"); });
            // Resetting images keeps the first check's result from satisfying this one.
            images = false;
            Priv.Call(form, "LabelMachineCode_Click", null, null);
            Assert.True(images);
        }

        [Fact]
        public void TrayMenuHidesAndShows_CloseHides_ClearLogEmpties_ExitEnds()
        {
            RennoDorForm form = Terminal.Start();
            // Hide and Show in the tray menu toggle visibility. Closing the window only hides it
            // and leaves it undisposed.
            Priv.Get<ToolStripMenuItem>(form, "ToolStripMenuItemHideWindow").PerformClick();
            Assert.False(form.Visible);
            Priv.Get<ToolStripMenuItem>(form, "ToolStripMenuItemShowWindow").PerformClick();
            Assert.True(form.Visible);
            form.Close();
            Assert.False(form.Visible);
            Assert.False(form.IsDisposed);
            form.Show();
            Assert.NotEmpty(Priv.Get<ListView>(form, "MessageList").Items);
            // Clear log empties the message list, and the exit button disposes the form.
            Priv.Get<ToolStripMenuItem>(form, "ToolStripMenuItemClearLog").PerformClick();
            Assert.Empty(Priv.Get<ListView>(form, "MessageList").Items);
            Priv.Click(form, "skinButtonExit");
            Assert.True(form.IsDisposed);
        }
    }
}
