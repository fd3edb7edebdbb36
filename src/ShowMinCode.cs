/*
 * Shows two images side by side in a skinned dialog: one from the URL in minCode and one from
 * partnerMinCode, which the caller sets before the form loads. On load, the captions come from
 * Language.dicLanguage. Each URL is then turned into a file name, downloaded into codePath unless
 * that file already exists, and loaded into its picture box. An empty or "null" URL, or a failed
 * download, leaves its box blank. The close button only closes the form.
 */
using CCWin;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace RennoDor
{
    public class ShowMinCode : Skin_Metro
    {
        private System.ComponentModel.IContainer components = null;

        public string minCode = "";

        public string partnerMinCode = "";

        private CCWin.SkinControl.SkinButton buttonCancel;
        public PictureBox pictureBox1;

        private string codePath = @"C:/printer/";
        public PictureBox pictureBox2;
        private Label labelForMinCode;
        private Label labelForPartnerCode;

        public ShowMinCode()
        {
            InitializeComponent();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Indexing throws KeyNotFoundException if Language.LoadLanguage has not loaded these keys,
        /// so it must run before the form is shown.
        /// </summary>
        private void BindLanguage()
        {
            this.Text = Language.dicLanguage["form_show_code_title"];
            labelForMinCode.Text = Language.dicLanguage["label_text_code_machine_code"];
            labelForPartnerCode.Text = Language.dicLanguage["label_text_code_partner_code"];
            this.buttonCancel.Text = Language.dicLanguage["button_text_common_close"];
        }

        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {
            Pen penBlack = new Pen(Color.FromArgb(40, 40, 40));
            e.Graphics.DrawRectangle(penBlack, e.ClipRectangle.X,
                e.ClipRectangle.Y,
                e.ClipRectangle.X + e.ClipRectangle.Width - 1,
                e.ClipRectangle.Y + e.ClipRectangle.Height - 1);
            penBlack.Dispose();
        }

        private void ShowMinCode_Load(object sender, EventArgs e)
        {
            BindLanguage();
            // The literal text "null" is treated the same as an empty URL.
            if (minCode != "" && minCode != "null")
            {
                string filename = getUrlFileName(minCode);
                if (this.DownloadImage(minCode, filename))
                {
                    // Image.FromFile keeps the file open while the image is in use.
                    pictureBox1.Image = Image.FromFile(codePath + filename);
                }
            }

            if (partnerMinCode != "" && partnerMinCode != "null")
            {
                string filename = getUrlFileName(partnerMinCode);
                if (this.DownloadImage(partnerMinCode, filename))
                {
                    pictureBox2.Image = Image.FromFile(codePath + filename);
                }
            }
        }

        private void pictureBox2_Paint(object sender, PaintEventArgs e)
        {
            Pen penBlack = new Pen(Color.FromArgb(40, 40, 40));
            e.Graphics.DrawRectangle(penBlack, e.ClipRectangle.X,
                e.ClipRectangle.Y,
                e.ClipRectangle.X + e.ClipRectangle.Width - 1,
                e.ClipRectangle.Y + e.ClipRectangle.Height - 1);
            penBlack.Dispose();
        }

        /// <summary>
        /// Example: a last path segment "a%20b.png" decodes to "a b.png"; Path.GetFileName then
        /// drops any directory part the decoded text may contain.
        /// </summary>
        public string getUrlFileName(string imageUrl)
        {
            // 取url编码，避免中文字符报错
            Uri uri_img = new Uri(imageUrl);
            string decoded = System.Web.HttpUtility.UrlDecode(uri_img.Segments.Last());
            return System.IO.Path.GetFileName(decoded);
        }

        public bool DownloadImage(string imageUrl, string fileName)
        {
            try
            {
                System.Net.WebClient myWebClient = new System.Net.WebClient();
                string saveFile = codePath + fileName;
                // The resolved target must lie inside codePath. The trailing separator stops a
                // sibling such as C:\printerX\a.png from passing the prefix test.
                string baseFull = System.IO.Path.GetFullPath(codePath);
                if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                {
                    baseFull += System.IO.Path.DirectorySeparatorChar;
                }
                if (!System.IO.Path.GetFullPath(saveFile).StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
                // An existing file is reused without downloading, so a changed image under the
                // same name is not fetched again.
                if (!System.IO.File.Exists(saveFile))
                {
                    myWebClient.DownloadFile(imageUrl, saveFile);
                }
                return true;
            }
            catch
            {
                // Any failure, including a missing codePath folder or a network error, returns
                // false and leaves the picture box empty.
                return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowMinCode));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.buttonCancel = new CCWin.SkinControl.SkinButton();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.labelForMinCode = new System.Windows.Forms.Label();
            this.labelForPartnerCode = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.White;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.ImageLocation = "";
            this.pictureBox1.Location = new System.Drawing.Point(52, 99);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(400, 400);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 52;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox1_Paint);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = System.Drawing.Color.Transparent;
            this.buttonCancel.BaseColor = System.Drawing.Color.Tomato;
            this.buttonCancel.BorderColor = System.Drawing.Color.Tomato;
            this.buttonCancel.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.buttonCancel.DownBack = null;
            this.buttonCancel.DownBaseColor = System.Drawing.Color.Tomato;
            this.buttonCancel.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonCancel.ForeColor = System.Drawing.Color.White;
            this.buttonCancel.Location = new System.Drawing.Point(52, 542);
            this.buttonCancel.MouseBack = null;
            this.buttonCancel.MouseBaseColor = System.Drawing.Color.Green;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.NormlBack = null;
            this.buttonCancel.Radius = 4;
            this.buttonCancel.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.buttonCancel.Size = new System.Drawing.Size(892, 75);
            this.buttonCancel.TabIndex = 53;
            this.buttonCancel.Text = "关闭窗口";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.BackColor = System.Drawing.Color.White;
            this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox2.ImageLocation = "";
            this.pictureBox2.Location = new System.Drawing.Point(544, 99);
            this.pictureBox2.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(400, 400);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox2.TabIndex = 54;
            this.pictureBox2.TabStop = false;
            this.pictureBox2.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox2_Paint);
            // 
            // labelForMinCode
            // 
            this.labelForMinCode.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelForMinCode.ForeColor = System.Drawing.Color.White;
            this.labelForMinCode.Location = new System.Drawing.Point(52, 59);
            this.labelForMinCode.Name = "labelForMinCode";
            this.labelForMinCode.Size = new System.Drawing.Size(400, 23);
            this.labelForMinCode.TabIndex = 55;
            this.labelForMinCode.Text = "设备二维码";
            this.labelForMinCode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelForPartnerCode
            // 
            this.labelForPartnerCode.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelForPartnerCode.ForeColor = System.Drawing.Color.White;
            this.labelForPartnerCode.Location = new System.Drawing.Point(544, 59);
            this.labelForPartnerCode.Name = "labelForPartnerCode";
            this.labelForPartnerCode.Size = new System.Drawing.Size(400, 23);
            this.labelForPartnerCode.TabIndex = 56;
            this.labelForPartnerCode.Text = "运营后台二维码";
            this.labelForPartnerCode.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ShowMinCode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.ClientSize = new System.Drawing.Size(1000, 650);
            this.ControlBox = false;
            this.Controls.Add(this.labelForPartnerCode);
            this.Controls.Add(this.labelForMinCode);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.InnerBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.InternalBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.InternalBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShowMinCode";
            this.Radius = 0;
            this.ShadowColor = System.Drawing.Color.Black;
            this.ShadowWidth = 10;
            this.ShowBorder = false;
            this.Text = "设备二维码";
            this.TitleCenter = false;
            this.TitleColor = System.Drawing.Color.White;
            this.Load += new System.EventHandler(this.ShowMinCode_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
