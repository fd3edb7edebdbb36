/*
 * A skinned dialog with three language buttons and a close button. InitializeComponent styles all
 * four buttons in one loop and wires the close button to buttonClose_Click and the others to
 * buttonLanguage_Click. On Load, the title and close caption come from Language.dicLanguage, and a
 * language button raises ChangeTextVal with its Tag.
 */
using CCWin;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoDor
{
    /// <summary>
    /// 切换语言：选中后触发 ChangeTextVal(语言代码)
    /// </summary>
    public class ChangeLanguage : Skin_Metro
    {
        private System.ComponentModel.IContainer components = null;
        private CCWin.SkinControl.SkinButton buttonZhCn;
        private CCWin.SkinControl.SkinButton buttonZhTw;
        private CCWin.SkinControl.SkinButton buttonEnUs;
        private CCWin.SkinControl.SkinButton buttonClose;

        public event DelegateChangeTextVal ChangeTextVal;

        public ChangeLanguage()
        {
            InitializeComponent();
        }

        private void BindLanguage()
        {
            this.Text = Language.dicLanguage["form_language_title"];
            this.buttonClose.Text = Language.dicLanguage["button_text_common_close"];
        }

        private void ChangeLanguage_Load(object sender, EventArgs e)
        {
            BindLanguage();
        }

        //按钮的 Tag 是语言代码
        private void buttonLanguage_Click(object sender, EventArgs e)
        {
            if (ChangeTextVal != null)
            {
                // Handlers run while the dialog is still open, and the dialog closes afterwards
                // whether or not anyone subscribed.
                ChangeTextVal(((Control)sender).Tag.ToString());
            }
            this.Close();
        }

        private void buttonClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The loop places the buttons at y = 50, 120, 190 and 260, each 60 high, so the last one
        /// ends at 320 inside the 340-high client area.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonZhCn = new CCWin.SkinControl.SkinButton();
            this.buttonZhTw = new CCWin.SkinControl.SkinButton();
            this.buttonEnUs = new CCWin.SkinControl.SkinButton();
            this.buttonClose = new CCWin.SkinControl.SkinButton();
            this.SuspendLayout();
            int index = 0;
            foreach (CCWin.SkinControl.SkinButton button in new CCWin.SkinControl.SkinButton[] { buttonZhCn, buttonZhTw, buttonEnUs, buttonClose })
            {
                button.BackColor = System.Drawing.Color.Transparent;
                button.BaseColor = System.Drawing.Color.Black;
                button.BorderColor = System.Drawing.Color.Black;
                button.ControlState = CCWin.SkinClass.ControlState.Normal;
                button.DownBaseColor = System.Drawing.Color.Black;
                button.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                button.ForeColor = System.Drawing.Color.White;
                button.Location = new System.Drawing.Point(30, 50 + index * 70);
                button.MouseBaseColor = System.Drawing.Color.Green;
                button.Radius = 4;
                button.RoundStyle = CCWin.SkinClass.RoundStyle.All;
                button.Size = new System.Drawing.Size(340, 60);
                button.TabIndex = index;
                button.UseVisualStyleBackColor = false;
                button.Click += new System.EventHandler(button == buttonClose ? (EventHandler)this.buttonClose_Click : this.buttonLanguage_Click);
                index++;
            }
            this.buttonZhCn.Name = "buttonZhCn";
            this.buttonZhCn.Tag = "zh-cn";
            this.buttonZhCn.Text = "简体中文";
            this.buttonZhTw.Name = "buttonZhTw";
            this.buttonZhTw.Tag = "zh-tw";
            this.buttonZhTw.Text = "繁體中文";
            this.buttonEnUs.Name = "buttonEnUs";
            this.buttonEnUs.Tag = "en-us";
            this.buttonEnUs.Text = "English";
            // 
            // buttonClose
            // 
            this.buttonClose.BaseColor = System.Drawing.Color.Tomato;
            this.buttonClose.BorderColor = System.Drawing.Color.Tomato;
            this.buttonClose.DownBaseColor = System.Drawing.Color.Tomato;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Text = "关闭窗口";
            // 
            // ChangeLanguage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.ClientSize = new System.Drawing.Size(400, 340);
            this.ControlBox = false;
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.buttonEnUs);
            this.Controls.Add(this.buttonZhTw);
            this.Controls.Add(this.buttonZhCn);
            this.InternalBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.InternalBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.Name = "ChangeLanguage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "切换语言";
            this.TitleColor = System.Drawing.Color.White;
            this.Load += new System.EventHandler(this.ChangeLanguage_Load);
            this.ResumeLayout(false);
        }
    }
}
