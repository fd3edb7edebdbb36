using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace RennoDor.Tests
{
    public class WireframePrint
    {
        public WireframePrint() => Env.Init();

        /// <summary>
        /// Counts the recorded canvas-size requests so later rounds can show that no new ones were
        /// made.
        /// </summary>
        static int CanvasRequests() => StandIns.State()["backend"]["requests"].Count(r => (string)r["path"] == "/api/Works/getWorksCanvasSize");

        [Fact]
        public void Wireframe_DrawsTheGridPrintsItPollsAndClosesOnSuccess_ThenReusesTheGrid()
        {
            RennoDorForm form = Terminal.Start();
            // No works id yet: nothing opens, and the next click still does.
            Priv.Click(form, "btnWireframe");
            Priv.Get<TextBox>(form, "textBoxWorksId").Text = "1001";
            Priv.Get<TextBox>(form, "textBoxCustomizeSize").Text = "7";
            string success = null;
            bool preview = false;
            // The Success handler is registered before Sure is clicked, so it is already waiting
            // when the success box appears during that click.
            UI.WhenShown<Wireframe>(dialog =>
            {
                preview = dialog.pictureBox1.Image != null;
                UI.WhenShown<Success>(done => success = UI.Texts(done));
                Priv.Click(dialog, "buttonSure");
            });
            Priv.Click(form, "btnWireframe");

            Assert.True(preview);
            Assert.Contains(Language.dicLanguage["msg_content_wireframe_success"], success);
            var job = StandIns.Jobs().Single();
            // The job names the file with backslashes, while the check below opens the same file
            // with forward slashes.
            Assert.Equal(new[] { @"C:\printer\images\wireframe_7.tif", "30", "40", "0", "0" },
                new[] { "file", "width", "height", "x_left", "y_top" }.Select(k => (string)job[k]));
            Assert.Equal("1001", (string)StandIns.State()["backend"]["requests"].Single(r => (string)r["path"] == "/api/Works/getWorksCanvasSize")["query"]["works_id"]);

            // The origin is measured from the far edge: 300 - 2 x 100 - 1 x 10 - 20 = 70 across, 400 - 3 x 120 - 2 x 5 - 30 = 0 down.
            using (var grid = new Bitmap("C:/printer/images/wireframe_7.tif"))
            {
                Assert.Equal(new Size(300, 400), grid.Size);
                int black = Color.Black.ToArgb(), white = Color.White.ToArgb();
                // Along row 60, inside the first row of cells: x=60 lies left of the origin at 70,
                // 70 is the first cell's border, 120 is inside it, 180 is the second cell's border
                // (70 + 100 + 10), and 290 falls in the 20-pixel margin after it ends at 280.
                Assert.Equal(new[] { white, black, white, black, white }, new[] { 60, 70, 120, 180, 290 }.Select(x => grid.GetPixel(x, 60).ToArgb()));
            }

            // A busy printer, or no grid for a works id that the canvas service does not know, gives the button back.
            Priv.Get<TextBox>(form, "textBoxWorksId").Text = "4040";
            StandIns.Post("printer", new { state = "3" });
            bool retry = false;
            UI.WhenShown<Wireframe>(dialog =>
            {
                preview = dialog.pictureBox1.Image != null;
                Priv.Click(dialog, "buttonSure");
                // Enabled is read straight after the click to show the button was given back.
                retry = Priv.Get<Button>(dialog, "buttonSure").Enabled;
                Priv.Click(dialog, "buttonCancel");
            });
            // Cleared so that the assertion below reflects only this dialog.
            preview = false;
            Priv.Click(form, "btnWireframe");
            Assert.True(preview && retry);
            // Still one canvas request: reopening with size 7 made no new request, even though the
            // works id changed.
            Assert.Equal(1, CanvasRequests());

            StandIns.Post("printer", new { state = (string)null });
            Priv.Get<TextBox>(form, "textBoxCustomizeSize").Text = "8";
            UI.WhenShown<Wireframe>(dialog =>
            {
                Priv.Click(dialog, "buttonSure");
                // Both must hold: no preview image, and the button usable again.
                retry = dialog.pictureBox1.Image == null && Priv.Get<Button>(dialog, "buttonSure").Enabled;
                Priv.Click(dialog, "buttonCancel");
            });
            retry = false;
            Priv.Click(form, "btnWireframe");
            Assert.True(retry);
            // Only the job from the first round exists, so neither later round printed.
            Assert.Single(StandIns.Jobs());
        }

        [Fact]
        public void AdjustSize_FitsInsideTheBoxKeepingTheRatioAndNeverEnlarges()
        {
            // 2000 x 1000 into 800 x 800 scales by 0.4, giving 800 x 400.
            var fitted = Wireframe.AdjustSize(800, 800, 2000, 1000);
            Assert.Equal(new[] { 800, 400 }, new[] { fitted.Width, fitted.Height });
            // 300 x 400 already fits, so it comes back unchanged rather than enlarged.
            var small = Wireframe.AdjustSize(800, 800, 300, 400);
            Assert.Equal(new[] { 300, 400 }, new[] { small.Width, small.Height });
        }
    }
}
