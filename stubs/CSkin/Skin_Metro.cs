// Stand-in for the CCWin skin library's Skin_Metro form: a borderless form that paints its own
// title in TitleColor on InternalBackColor; only the members src/ sets.
using System.Drawing;
using System.Windows.Forms;

namespace CCWin
{
    public class Skin_Metro : Form
    {
        public Skin_Metro()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
        }

        public Color InnerBorderColor { get; set; }
        public Color InternalBackColor { get; set; }
        public Color InternalBorderColor { get; set; }
        public int Radius { get; set; }
        public Color ShadowColor { get; set; }
        public int ShadowWidth { get; set; }
        public bool ShowBorder { get; set; }
        public bool ShowDrawIcon { get; set; }
        public bool TitleCenter { get; set; }
        public Color TitleColor { get; set; } = Color.White;

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Brush brush = new SolidBrush(TitleColor))
            using (StringFormat format = new StringFormat { Alignment = TitleCenter ? StringAlignment.Center : StringAlignment.Near, LineAlignment = StringAlignment.Center })
            using (Font font = new Font(Font.FontFamily, 10.5f))
            {
                e.Graphics.DrawString(Text, font, brush, new RectangleF(10, 0, ClientSize.Width - 20, 32), format);
            }
            using (Pen pen = new Pen(InternalBorderColor))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            }
        }
    }
}
