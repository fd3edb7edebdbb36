/*
 * An about dialog whose title and version line are filled from Language.dicLanguage on Load, with
 * a button that only closes the form.
 */
using CCWin;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoDor
{
    /// <summary>
    /// 关于：程序名称和版本
    /// </summary>
    public class Helper : Skin_Metro
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelTitle;
        private Label labelVersion;
        private CCWin.SkinControl.SkinButton buttonClose;

        public Helper()
        {
            InitializeComponent();
        }

        private void BindLanguage()
        {
            this.Text = Language.dicLanguage["form_helper_title"];
            this.labelTitle.Text = Language.dicLanguage["form_common_title"];
            this.labelVersion.Text = Language.dicLanguage["label_text_version"] + " v" + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            this.buttonClose.Text = Language.dicLanguage["button_text_common_close"];
        }

        private void Helper_Load(object sender, EventArgs e)
        {
            BindLanguage();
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

        private void InitializeComponent()
        {
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.buttonClose = new CCWin.SkinControl.SkinButton();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelTitle.ForeColor = System.Drawing.Color.White;
            this.labelTitle.Location = new System.Drawing.Point(30, 60);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(440, 50);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labelVersion
            // 
            this.labelVersion.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelVersion.ForeColor = System.Drawing.Color.White;
            this.labelVersion.Location = new System.Drawing.Point(30, 120);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(440, 40);
            this.labelVersion.TabIndex = 1;
            this.labelVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // buttonClose
            // 
            this.buttonClose.BackColor = System.Drawing.Color.Transparent;
            this.buttonClose.BaseColor = System.Drawing.Color.Tomato;
            this.buttonClose.BorderColor = System.Drawing.Color.Tomato;
            this.buttonClose.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.buttonClose.DownBaseColor = System.Drawing.Color.Tomato;
            this.buttonClose.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonClose.ForeColor = System.Drawing.Color.White;
            this.buttonClose.Location = new System.Drawing.Point(30, 190);
            this.buttonClose.MouseBaseColor = System.Drawing.Color.Green;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Radius = 4;
            this.buttonClose.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.buttonClose.Size = new System.Drawing.Size(440, 60);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "关闭窗口";
            this.buttonClose.UseVisualStyleBackColor = false;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // Helper
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.ClientSize = new System.Drawing.Size(500, 280);
            this.ControlBox = false;
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelTitle);
            this.InternalBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.InternalBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.Name = "Helper";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "关于";
            this.TitleColor = System.Drawing.Color.White;
            this.Load += new System.EventHandler(this.Helper_Load);
            this.ResumeLayout(false);
        }
    }
}
