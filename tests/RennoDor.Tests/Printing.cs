/*
 * Follows a print from the main form's print button through the SurePrint dialog, then the status
 * polling that prints each copy, and finally the finish that updates the quota labels. Dialogs are
 * answered by handlers registered with UI.WhenShown before the click that opens them.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RennoDor.Tests
{
    public class Printing
    {
        public Printing() => Env.Init();

        [Fact]
        public void PrintButton_SurePrintSendsInputedGoods_CancelGivesTheButtonBack_NoSelectionShowsError()
        {
            RennoDorForm form = Terminal.Start(supportCopy: "1");
            string error = null;
            // Deselecting the first row must reset selectQueueIndex to -1, leaving the print
            // button nothing to print.
            Terminal.Queue(form).Items[0].Selected = false;
            Assert.True(UI.Pump(() => Priv.Get<int>(form, "selectQueueIndex") == -1));
            UI.WhenShown<Error>(dialog => { error = UI.Texts(dialog); dialog.Close(); });
            Priv.Click(form, "buttonSubmitPrint");
            Assert.Contains(Language.dicLanguage["msg_content_unselect_order"], error);
            Assert.True(Terminal.PrintButtonEnabled(form));

            Terminal.Select(form, 1);
            // Cancelling the dialog must re-enable the button and send no inputedGoods.
            UI.WhenShown<SurePrint>(dialog => Priv.Click(dialog, "buttonCancel"));
            Priv.Click(form, "buttonSubmitPrint");
            Assert.True(Terminal.PrintButtonEnabled(form));
            Assert.Empty(StandIns.Sent("inputedGoods"));

            string shown = null;
            UI.WhenShown<SurePrint>(dialog =>
            {
                // Records the dialog's texts and its starting copy count before raising the count
                // to 3.
                shown = UI.Texts(dialog) + "|" + Priv.Get<NumericUpDown>(dialog, "numericCopies").Value;
                Priv.Get<NumericUpDown>(dialog, "numericCopies").Value = 3;
                Priv.Click(dialog, "buttonSure");
            });
            Priv.Click(form, "buttonSubmitPrint");
            // The size shows as 70 X 150(mm), and the copies field starts at 2.
            Assert.Contains("|70 X 150(mm)", shown);
            Assert.EndsWith("|2", shown);
            // The button stays disabled while the confirmed print runs.
            Assert.False(Terminal.PrintButtonEnabled(form));
            var sent = StandIns.Sent("inputedGoods", 1).Single()["data"];
            // Row 1 holds queue 502, which is sent with the copy count chosen in the dialog.
            Assert.Equal(new[] { "502", "3" }, new[] { (string)sent["order_queue_id"], (string)sent["copies"] });
            Assert.True(UI.Pump(() => StandIns.Jobs().Count == 1));
            Assert.Equal(@"C:\printer\images\works_9002_9002.tif", (string)StandIns.Jobs()[0]["file"]);
        }

        [Fact]
        public void StatusPolling_CopiesPrintAgain_FinishUpdatesQuotaAndShowsSuccessThatClosesItself()
        {
            RennoDorForm form = Terminal.Start();
            Terminal.Select(form, 1);
            string success = null;
            UI.WhenShown<Success>(dialog => success = UI.Texts(dialog));
            // With two copies, the first finished copy sends partFinish with printed_copies 1 and
            // updates column 4 of row 1. The second copy leads to finish.
            Priv.Call(form, "SurePrint", "T恤", 2);
            Assert.True(UI.Pump(() => StandIns.Sent("partFinish").Any(), 30000));
            Assert.Equal("1", (string)StandIns.Sent("partFinish")[0]["data"]["printed_copies"]);
            Assert.Equal("1", Terminal.Queue(form).Items[1].SubItems[4].Text);
            Assert.True(UI.Pump(() => success != null, 30000));
            Assert.Equal(2, StandIns.Jobs().Count);
            Assert.Contains(Language.dicLanguage["msg_content_print_success"], success);
            Assert.Equal("502", (string)StandIns.Sent("finish", 1).Single()["data"]["order_queue_id"]);
            // One finished order turns the labels into 11 used and 89 remaining.
            Assert.Equal("11次", Priv.Get<Label>(form, "labelUsed").Text);
            Assert.Equal("89次", Priv.Get<Label>(form, "labelRemain").Text);
            // The Success dialog must close on its own within 15 seconds, after which the button
            // is enabled again.
            Assert.True(UI.Pump(() => !Application.OpenForms.OfType<Success>().Any(f => f.Visible), 15000));
            Assert.True(Terminal.PrintButtonEnabled(form));
        }

        [Fact]
        public void StatusPolling_CancelledOnThePrinter_ReportsCancel()
        {
            RennoDorForm form = Terminal.Start();
            // With cancel set, the polling must report a cancel with code 2 and log the cancel
            // text followed by the order id. It must never send finish.
            StandIns.Post("printer", new { cancel = true });
            Priv.Call(form, "SurePrint", "手机壳", 1);
            Assert.True(UI.Pump(() => StandIns.Sent("cancel").Any(), 30000));
            Assert.Equal("2", (string)StandIns.Sent("cancel")[0]["data"]["code"]);
            Assert.Contains(Language.dicLanguage["msg_content_cancel_print"] + "O501", Terminal.Log(form));
            Assert.Empty(StandIns.Sent("finish"));
        }

        [Fact]
        public void DecrPackage_UnlimitedEditionCountsUseOnly()
        {
            RennoDorForm form = Terminal.Start();
            // In the unlimited edition, DecrPackage raises the used count but leaves remainQuota
            // at 90.
            Priv.Set(form, "editionMark", "unlimited");
            Priv.Call(form, "DecrPackage");
            Assert.Equal("11次", Priv.Get<Label>(form, "labelUsed").Text);
            Assert.Equal(90, Priv.Get<int>(form, "remainQuota"));
        }
    }
}
