/*
 * A skinned message box with no buttons and no control box. On Load it takes its title from
 * Language.dicLanguage and shows StaticGlobal.SYSERROR in light green. Nothing in the form closes
 * it, so the code that shows it must also close it.
 */
using CCWin;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoDor
{
    /// <summary>
    /// 成功提示框：显示 StaticGlobal.SYSERROR，由调用方的定时器关闭
    /// </summary>
    public class Success : Skin_Metro
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelMessage;

        public Success()
        {
            InitializeComponent();
        }

        private void BindLanguage()
        {
            this.Text = Language.dicLanguage["form_success_title"];
        }

        private void Success_Load(object sender, EventArgs e)
        {
            BindLanguage();
            labelMessage.Text = StaticGlobal.SYSERROR;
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
            this.SuspendLayout();
            // 
            // labelMessage
            // 
            this.labelMessage.Font = new System.Drawing.Font("微软雅黑", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelMessage.ForeColor = System.Drawing.Color.LightGreen;
            this.labelMessage.Location = new System.Drawing.Point(30, 50);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(440, 160);
            this.labelMessage.TabIndex = 0;
            this.labelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // Success
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.ClientSize = new System.Drawing.Size(500, 240);
            this.ControlBox = false;
            this.Controls.Add(this.labelMessage);
            this.InternalBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.InternalBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.Name = "Success";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "操作成功";
            this.TitleColor = System.Drawing.Color.White;
            this.Load += new System.EventHandler(this.Success_Load);
            this.ResumeLayout(false);
        }
    }
}
