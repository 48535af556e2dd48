namespace XKAutoUpdate_C
{
    partial class FormAutoUpdate
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel FrmTitle;
        private System.Windows.Forms.PictureBox ImgLogo_Small;
        private System.Windows.Forms.Label LabMoveTite;
        private System.Windows.Forms.PictureBox ImgClose;
        private System.Windows.Forms.PictureBox ImgSmall;
        private System.Windows.Forms.Label LabSmall_Bg;
        private System.Windows.Forms.Label LabClose_Bg;
        private System.Windows.Forms.Label LabTip;
        private System.Windows.Forms.Label LabExplain;
        private System.Windows.Forms.Button buttondown;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Label labProBar;
        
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAutoUpdate));
            this.FrmTitle = new System.Windows.Forms.Panel();
            this.ImgClose = new System.Windows.Forms.PictureBox();
            this.ImgSmall = new System.Windows.Forms.PictureBox();
            this.LabClose_Bg = new System.Windows.Forms.Label();
            this.LabSmall_Bg = new System.Windows.Forms.Label();
            this.LabMoveTite = new System.Windows.Forms.Label();
            this.ImgLogo_Small = new System.Windows.Forms.PictureBox();
            this.LabTip = new System.Windows.Forms.Label();
            this.LabExplain = new System.Windows.Forms.Label();
            this.buttondown = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labProBar = new System.Windows.Forms.Label();
            this.FrmTitle.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImgClose)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImgSmall)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImgLogo_Small)).BeginInit();
            this.SuspendLayout();
            // 
            // FrmTitle
            // 
            this.FrmTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.FrmTitle.Controls.Add(this.ImgClose);
            this.FrmTitle.Controls.Add(this.ImgSmall);
            this.FrmTitle.Controls.Add(this.LabClose_Bg);
            this.FrmTitle.Controls.Add(this.LabSmall_Bg);
            this.FrmTitle.Controls.Add(this.LabMoveTite);
            this.FrmTitle.Controls.Add(this.ImgLogo_Small);
            this.FrmTitle.Location = new System.Drawing.Point(0, 0);
            this.FrmTitle.Name = "FrmTitle";
            this.FrmTitle.Size = new System.Drawing.Size(600, 36);
            this.FrmTitle.TabIndex = 1;
            this.FrmTitle.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrmTitle_MouseDown);
            this.FrmTitle.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FrmTitle_MouseMove);
            // 
            // ImgClose
            // 
            this.ImgClose.BackColor = System.Drawing.Color.Transparent;
            this.ImgClose.Location = new System.Drawing.Point(568, 10);
            this.ImgClose.Name = "ImgClose";
            this.ImgClose.Size = new System.Drawing.Size(21, 18);
            this.ImgClose.TabIndex = 3;
            this.ImgClose.TabStop = false;
            this.ImgClose.Click += new System.EventHandler(this.ImgClose_Click);
            this.ImgClose.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ImgClose_MouseMove);
            // 
            // ImgSmall
            // 
            this.ImgSmall.BackColor = System.Drawing.Color.Transparent;
            this.ImgSmall.Location = new System.Drawing.Point(536, 11);
            this.ImgSmall.Name = "ImgSmall";
            this.ImgSmall.Size = new System.Drawing.Size(23, 16);
            this.ImgSmall.TabIndex = 2;
            this.ImgSmall.TabStop = false;
            this.ImgSmall.Click += new System.EventHandler(this.ImgSmall_Click);
            this.ImgSmall.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ImgSmall_MouseMove);
            // 
            // LabClose_Bg
            // 
            this.LabClose_Bg.BackColor = System.Drawing.Color.Lime;
            this.LabClose_Bg.Location = new System.Drawing.Point(500, 8);
            this.LabClose_Bg.Name = "LabClose_Bg";
            this.LabClose_Bg.Size = new System.Drawing.Size(41, 12);
            this.LabClose_Bg.TabIndex = 5;
            this.LabClose_Bg.Text = "LabClose_Bg";
            this.LabClose_Bg.Click += new System.EventHandler(this.LabClose_Bg_Click);
            this.LabClose_Bg.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LabClose_Bg_MouseMove);
            // 
            // LabSmall_Bg
            // 
            this.LabSmall_Bg.BackColor = System.Drawing.Color.Lime;
            this.LabSmall_Bg.Location = new System.Drawing.Point(423, 8);
            this.LabSmall_Bg.Name = "LabSmall_Bg";
            this.LabSmall_Bg.Size = new System.Drawing.Size(42, 19);
            this.LabSmall_Bg.TabIndex = 4;
            this.LabSmall_Bg.Text = "LabSmall_Bg";
            this.LabSmall_Bg.Click += new System.EventHandler(this.LabSmall_Bg_Click);
            this.LabSmall_Bg.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LabSmall_Bg_MouseMove);
            // 
            // LabMoveTite
            // 
            this.LabMoveTite.AutoSize = true;
            this.LabMoveTite.Location = new System.Drawing.Point(36, 13);
            this.LabMoveTite.Name = "LabMoveTite";
            this.LabMoveTite.Size = new System.Drawing.Size(71, 12);
            this.LabMoveTite.TabIndex = 1;
            this.LabMoveTite.Text = "LabMoveTite";
            this.LabMoveTite.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LabMoveTite_MouseDown);
            // 
            // ImgLogo_Small
            // 
            this.ImgLogo_Small.Location = new System.Drawing.Point(4, 8);
            this.ImgLogo_Small.Name = "ImgLogo_Small";
            this.ImgLogo_Small.Size = new System.Drawing.Size(22, 21);
            this.ImgLogo_Small.TabIndex = 0;
            this.ImgLogo_Small.TabStop = false;
            this.ImgLogo_Small.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ImgLogo_Small_MouseDown);
            // 
            // LabTip
            // 
            this.LabTip.AutoSize = true;
            this.LabTip.Location = new System.Drawing.Point(171, 65);
            this.LabTip.Name = "LabTip";
            this.LabTip.Size = new System.Drawing.Size(233, 12);
            this.LabTip.TabIndex = 2;
            this.LabTip.Text = "正在努力下载更新程序，稍等片刻就好……";
            // 
            // LabExplain
            // 
            this.LabExplain.AutoSize = true;
            this.LabExplain.Location = new System.Drawing.Point(27, 168);
            this.LabExplain.Name = "LabExplain";
            this.LabExplain.Size = new System.Drawing.Size(377, 12);
            this.LabExplain.TabIndex = 3;
            this.LabExplain.Text = "您也可以去官网上下载最新的软件题库安装包进行更新，更方便快捷。";
            // 
            // buttondown
            // 
            this.buttondown.Location = new System.Drawing.Point(444, 153);
            this.buttondown.Name = "buttondown";
            this.buttondown.Size = new System.Drawing.Size(127, 35);
            this.buttondown.TabIndex = 4;
            this.buttondown.Text = "手动下载安装包更新";
            this.buttondown.UseVisualStyleBackColor = true;
            this.buttondown.Click += new System.EventHandler(this.buttondown_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(30, 100);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(540, 30);
            this.progressBar1.TabIndex = 5;
            // 
            // labProBar
            // 
            this.labProBar.AutoSize = true;
            this.labProBar.Location = new System.Drawing.Point(250, 143);
            this.labProBar.Name = "labProBar";
            this.labProBar.Size = new System.Drawing.Size(59, 12);
            this.labProBar.TabIndex = 6;
            this.labProBar.Text = "labProBar";
            // 
            // FormAutoUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Lime;
            this.ClientSize = new System.Drawing.Size(600, 200);
            this.Controls.Add(this.labProBar);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.buttondown);
            this.Controls.Add(this.LabExplain);
            this.Controls.Add(this.LabTip);
            this.Controls.Add(this.FrmTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FormAutoUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FormAutoUpdate";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FormAutoUpdate_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FormAutoUpdate_Paint);
            this.FrmTitle.ResumeLayout(false);
            this.FrmTitle.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImgClose)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImgSmall)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImgLogo_Small)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
