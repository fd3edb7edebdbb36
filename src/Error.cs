/*
 * A skinned error dialog. On Load it takes its title and close caption from Language.dicLanguage
 * and shows StaticGlobal.SYSERROR in a centred label, so the message has to be set before the
 * dialog is shown. The single button just closes the form and reports nothing back.
 */
using CCWin;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoDor
{
    /// <summary>
    /// 错误提示框：显示 StaticGlobal.SYSERROR
    /// </summary>
    public class Error : Skin_Metro
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelMessage;
        private CCWin.SkinControl.SkinButton buttonClose;

        public Error()
        {
            InitializeComponent();
        }

        private void BindLanguage()
        {
            this.Text = Language.dicLanguage["form_error_title"];
            this.buttonClose.Text = Language.dicLanguage["button_text_common_close"];
        }

        private void Error_Load(object sender, EventArgs e)
        {
            BindLanguage();
            // The text is read once here, so changing SYSERROR while the dialog is open does not
            // update it.
            labelMessage.Text = StaticGlobal.SYSERROR;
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
            this.labelMessage = new System.Windows.Forms.Label();
            this.buttonClose = new CCWin.SkinControl.SkinButton();
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelMessage.ForeColor = System.Drawing.Color.White;
            this.labelMessage.Location = new System.Drawing.Point(30, 50);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(440, 120);
            this.labelMessage.TabIndex = 0;
            this.labelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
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
            this.buttonClose.TabIndex = 1;
            this.buttonClose.Text = "关闭窗口";
            this.buttonClose.UseVisualStyleBackColor = false;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // Error
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.ClientSize = new System.Drawing.Size(500, 280);
            this.ControlBox = false;
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelMessage);
            this.InternalBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.InternalBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.Name = "Error";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "错误提示";
            this.TitleColor = System.Drawing.Color.White;
            this.Load += new System.EventHandler(this.Error_Load);
            this.ResumeLayout(false);
        }
    }
}
