namespace RennoDor
{
    partial class Wireframe
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Wireframe));
            this.buttonSure = new CCWin.SkinControl.SkinButton();
            this.buttonCancel = new CCWin.SkinControl.SkinButton();
            this.timerReprint = new System.Windows.Forms.Timer(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.timerForCloseForm = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonSure
            // 
            this.buttonSure.BackColor = System.Drawing.Color.Transparent;
            this.buttonSure.BaseColor = System.Drawing.Color.Green;
            this.buttonSure.BorderColor = System.Drawing.Color.Green;
            this.buttonSure.ControlState = CCWin.SkinClass.ControlState.Normal;
            this.buttonSure.DownBack = null;
            this.buttonSure.DownBaseColor = System.Drawing.Color.Green;
            this.buttonSure.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonSure.ForeColor = System.Drawing.Color.White;
            this.buttonSure.Location = new System.Drawing.Point(30, 623);
            this.buttonSure.MouseBack = null;
            this.buttonSure.MouseBaseColor = System.Drawing.Color.Green;
            this.buttonSure.Name = "buttonSure";
            this.buttonSure.NormlBack = null;
            this.buttonSure.Radius = 4;
            this.buttonSure.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.buttonSure.Size = new System.Drawing.Size(250, 75);
            this.buttonSure.TabIndex = 31;
            this.buttonSure.Text = "打印线框图";
            this.buttonSure.UseVisualStyleBackColor = false;
            this.buttonSure.Click += new System.EventHandler(this.buttonSure_Click);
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
            this.buttonCancel.Location = new System.Drawing.Point(290, 623);
            this.buttonCancel.MouseBack = null;
            this.buttonCancel.MouseBaseColor = System.Drawing.Color.Green;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.NormlBack = null;
            this.buttonCancel.Radius = 4;
            this.buttonCancel.RoundStyle = CCWin.SkinClass.RoundStyle.All;
            this.buttonCancel.Size = new System.Drawing.Size(250, 75);
            this.buttonCancel.TabIndex = 53;
            this.buttonCancel.Text = "关闭窗口";
            this.buttonCancel.UseVisualStyleBackColor = false;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // timerReprint
            // 
            this.timerReprint.Interval = 3000;
            this.timerReprint.Tick += new System.EventHandler(this.timerReprint_Tick);
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.ImageLocation = "";
            this.pictureBox1.Location = new System.Drawing.Point(30, 71);
            this.pictureBox1.Margin = new System.Windows.Forms.Padding(0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(510, 510);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 54;
            this.pictureBox1.TabStop = false;
            // 
            // timerForCloseForm
            // 
            this.timerForCloseForm.Interval = 5000;
            this.timerForCloseForm.Tick += new System.EventHandler(this.timerForCloseForm_Tick);
            // 
            // Wireframe
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.ClientSize = new System.Drawing.Size(570, 720);
            this.ControlBox = false;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSure);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.InnerBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.InternalBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.InternalBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(100)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))), ((int)(((byte)(40)))));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Wireframe";
            this.Radius = 0;
            this.ShadowColor = System.Drawing.Color.Black;
            this.ShadowWidth = 10;
            this.ShowBorder = false;
            this.ShowDrawIcon = false;
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "线框图打印";
            this.TitleColor = System.Drawing.Color.White;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Wireframe_FormClosing);
            this.Load += new System.EventHandler(this.Wireframe_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        private CCWin.SkinControl.SkinButton buttonSure;
        private CCWin.SkinControl.SkinButton buttonCancel;
        private System.Windows.Forms.Timer timerReprint;
        public System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer timerForCloseForm;
    }
}
