/*
 * Shows StaticGlobal.SYSERROR as a question with sure and cancel buttons, taking the captions from
 * Language.dicLanguage. Sure raises SureConfirmEvent when it has subscribers and then closes,
 * while cancel closes without raising anything.
 */
using CCWin;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RennoDor
{
    /// <summary>
    /// 确认框：显示 StaticGlobal.SYSERROR，确定时触发 SureConfirmEvent
    /// </summary>
    public class Confirm : Skin_Metro
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelMessage;
        private CCWin.SkinControl.SkinButton buttonSure;
        private CCWin.SkinControl.SkinButton buttonCancel;

        public event DelegateSureConfirm SureConfirmEvent;

        public Confirm()
        {
            InitializeComponent();
        }

        private void BindLanguage()
        {
            this.Text = Language.dicLanguage["form_confirm_title"];
            this.buttonSure.Text = Language.dicLanguage["button_text_sure"];
            this.buttonCancel.Text = Language.dicLanguage["button_text_cancel"];
        }

        private void Confirm_Load(object sender, EventArgs e)
        {
            BindLanguage();
            // The text is read only at Load, so SYSERROR must be set before the dialog is shown,
            // and later changes do not update an open dialog.
            labelMessage.Text = StaticGlobal.SYSERROR;
        }

        private void buttonSure_Click(object sender, EventArgs e)
        {
            if (SureConfirmEvent != null)
            {
                // Handlers run before Close, while the dialog is still open.
                SureConfirmEvent();
            }
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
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
            this.buttonSure = new CCWin.SkinControl.SkinButton();
            this.buttonCancel = new CCWin.SkinControl.SkinButton();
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
            // buttonSure
            // 
            this.buttonSure.BackColor = System.Drawing.Color.Transparent;
            this.buttonSure.BaseColor = System.Drawing.Color.Green;
            this.buttonSure.BorderColor = System.Drawing.Color.Green;
            this.buttonSure.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.buttonSure.DownBaseColor = System.Drawing.Color.Green;
            this.buttonSure.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSure.ForeColor = System.Drawing.Color.White;
            this.buttonSure.Location = new System.Drawing.Point(30, 190);
            this.buttonSure.MouseBaseColor = System.Drawing.Color.Green;
            this.buttonSure.Name = "buttonSure";
            this.buttonSure.Radius = 4;
            this.buttonSure.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.buttonSure.Size = new System.Drawing.Size(210, 60);
            this.buttonSure.TabIndex = 1;
            this.buttonSure.Text = "确定";
            this.buttonSure.UseVisualStyleBackColor = false;
            this.buttonSure.Click += new System.EventHandler(this.buttonSure_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.BackColor = System.Drawing.Color.Transparent;
            this.buttonCancel.BaseColor = System.Drawing.Color.Tomato;
            this.buttonCancel.BorderColor = System.Drawing.Color.Tomato;
            this.buttonCancel.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.buttonCancel.DownBaseColor = System.Drawing.Color.Tomato;
            this.buttonCancel.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonCancel.ForeColor = System.Drawing.Color.White;
            this.buttonCancel.Location = new System.Drawing.Point(260, 190);
            this.buttonCancel.MouseBaseColor = System.Drawing.Color.Green;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Radius = 4;
            this.buttonCancel.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.buttonCancel.Size = new System.Drawing.Size(210, 60);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "取消";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // Confirm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.ClientSize = new System.Drawing.Size(500, 280);
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSure);
            this.Controls.Add(this.labelMessage);
            this.InternalBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.InternalBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.Name = "Confirm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "操作确认";
            this.TitleColor = System.Drawing.Color.White;
            this.Load += new System.EventHandler(this.Confirm_Load);
            this.ResumeLayout(false);
        }
    }
}
