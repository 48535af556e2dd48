/*
 * Shows a borderless, always-on-top update window, restyles its controls when it loads, then
 * downloads an installer from common.DownAddressStr into common.DownFileNameStr while reporting
 * progress, starts the saved file and ends the process. The Load handler shows the form and queues
 * CheckAndDownload with BeginInvoke, so the window appears before the download begins. The
 * download runs on the UI thread and pumps messages with Application.DoEvents between chunks so
 * the window keeps responding. The custom title bar drags the window through common.MoveForm, and
 * hover and click handlers on the minimize and close areas manage their highlight colors. A
 * second, event-based download path uses WebClient and marshals its callbacks back to the form
 * with Invoke.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using System.IO;


namespace XKAutoUpdate_C
{
    public partial class FormAutoUpdate : Form
    {

        public FormAutoUpdate()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Replaces the designer's sizes, positions and colors with values from common;
        /// Image.FromFile throws if any of the three icon paths is missing, which aborts this
        /// handler.
        /// </summary>
        void FormAutoUpdate_Load(object sender, EventArgs e)
        {

            this.ShowIcon = true;
            this.ShowInTaskbar = true;

            this.Width = 600;
            this.Height = 200;
            this.BackColor = common.BackgroundGrey;

            this.FrmTitle.BackColor = common.PrimyColor;
            this.FrmTitle.Width = 600;
            this.FrmTitle.Height = 30;
            this.FrmTitle.Location = new System.Drawing.Point(0, 0);

            this.ImgLogo_Small.Width = 16;
            this.ImgLogo_Small.Height = 16;
            this.ImgLogo_Small.Location = new System.Drawing.Point(8, 6);
            this.ImgLogo_Small.BackgroundImage = System.Drawing.Image.FromFile(common.LogoSmallPath);

            this.LabMoveTite.Text = "示例软件自动更新";
            // The title sits 5 px right of the logo: 8 + 16 + 5 = 29.
            this.LabMoveTite.Location = new System.Drawing.Point(this.ImgLogo_Small.Location.X + this.ImgLogo_Small.Width+5, 8);
            this.LabMoveTite.Font = new System.Drawing.Font("宋体", 9.0f);
            this.LabMoveTite.Height = 18;
            this.LabMoveTite.ForeColor = common.FontColor_White;

            this.LabSmall_Bg.AutoSize = false;
            this.LabSmall_Bg.Text = "";
            this.LabSmall_Bg.Width = 26;
            this.LabSmall_Bg.Height = 25;
            // Anchors the minimize area 57 px from the title bar's right edge: 600 - (26 + 31) =
            // 543, so the close area placed after it spans 569 to 595.
            this.LabSmall_Bg.Location = new System.Drawing.Point(this.FrmTitle.Width - (this.LabSmall_Bg.Width + 31), 0);
            this.LabSmall_Bg.BackColor = common.PrimyColor;
            this.LabSmall_Bg.Cursor = Cursors.Hand;

            this.LabClose_Bg.AutoSize = false;
            this.LabClose_Bg.Text = "";
            this.LabClose_Bg.Width = this.LabSmall_Bg.Width;
            this.LabClose_Bg.Height = this.LabSmall_Bg.Height;
            this.LabClose_Bg.Location = new System.Drawing.Point(this.LabSmall_Bg.Location.X + this.LabSmall_Bg.Width, this.LabSmall_Bg.Location.Y);
            this.LabClose_Bg.BackColor = common.PrimyColor;
            this.LabClose_Bg.Cursor = Cursors.Hand;

            this.ImgSmall.Width = 12;
            this.ImgSmall.Height = 12;
            // Insets the 12x12 icon 7 px into its 26x25 hover area, giving (550, 7) for minimize.
            this.ImgSmall.Location = new System.Drawing.Point(this.LabSmall_Bg.Location.X + 7, this.LabSmall_Bg.Location.Y + 7);
            this.ImgSmall.BackgroundImage = System.Drawing.Image.FromFile(common.SmallIconPath);
            this.ImgSmall.Cursor = Cursors.Hand;

            this.ImgClose.Width = this.ImgSmall.Width;
            this.ImgClose.Height = this.ImgSmall.Height;
            this.ImgClose.Location = new System.Drawing.Point(this.LabClose_Bg.Location.X + 7, this.LabClose_Bg.Location.Y + 7);
            this.ImgClose.BackgroundImage = System.Drawing.Image.FromFile(common.CloseIconPath);
            this.ImgClose.Cursor = Cursors.Hand;

            this.LabTip.Text = "正在努力下载更新程序，稍等片刻就好……";
            this.LabTip.Font = new System.Drawing.Font("宋体", 14.0f, FontStyle.Bold);
            this.LabTip.ForeColor = common.FontColor_Red;
            this.LabTip.Location = new System.Drawing.Point(100, 50);

            this.LabExplain.Text = "您也可以去官网上下载最新的软件题库安装包进行更新，更方便快捷。";
            this.LabExplain.Font = new System.Drawing.Font("宋体", 9.0f);
            this.LabExplain.ForeColor =common.FontColor_Red;
            this.LabExplain.Location = new System.Drawing.Point(30, 160);

            this.progressBar1.Location = new System.Drawing.Point(30, 90);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(540, 30);
            this.progressBar1.TabIndex = 0;

            this.labProBar.Text = "";
            this.labProBar.Font = new System.Drawing.Font("宋体", 10.0f);
            this.labProBar.ForeColor = common.FontColor_Black;
            this.labProBar.Location = new System.Drawing.Point(280, 130);

            buttondown.BackColor = common.PrimyColor;
            buttondown.FlatAppearance.BorderColor = common.PrimyColor;
            buttondown.Cursor = Cursors.Hand;

            // Showing first and posting CheckAndDownload with BeginInvoke lets Load return and the
            // window paint before the blocking download starts.
            this.Show();
            this.BeginInvoke(new Action(CheckAndDownload));
        }

        void CheckAndDownload()
        {
            common _common = new common();
            // Waits through common.DelaySleep(200) before comparing sizes.
            _common.DelaySleep(200);
            long localFileSize= _common.GetLocalFileSizeInfo(common.DownFileNameStr);
            long urlFileSize= _common.GetUrlFileSizeInfo(common.DownAddressStr);


            // A remote size of 0 never counts as a match, so the download runs; equal sizes are
            // the only test of an up-to-date file, and contents are not compared.
            if ((urlFileSize!=0) && (localFileSize==urlFileSize))
            {
                System.Diagnostics.Process.Start(common.DownFileNameStr);
                Environment.Exit(0);
                return;
            }


            DownloadFileWebRequest(common.DownAddressStr, common.DownFileNameStr, this.progressBar1, this.labProBar);

        }
        /// <summary>
        /// Streams the response in 20 KB chunks into filename, overwriting any existing file
        /// (FileMode.Create), then starts common.DownFileNameStr and exits the process.
        /// </summary>
        public void DownloadFileWebRequest(string URL, string filename, ProgressBar prog, Label labTmp)
        {
            float percent = 0;
            try
            {
                HttpWebRequest myrequest = (HttpWebRequest)WebRequest.Create(URL);
                HttpWebResponse myresponse = (HttpWebResponse)myrequest.GetResponse();
                long totalBytes = myresponse.ContentLength;
                if (prog != null)
                {
                    // The progress bar counts bytes here, so its Maximum is the response's
                    // ContentLength cast to int.
                    prog.Maximum = (int)totalBytes;
                }
                Stream st = myresponse.GetResponseStream();
                Stream so = new FileStream(filename, FileMode.Create);
                long totalDownloadedByte = 0;
                byte[] by = new byte[1024 * 20];

                int osize = st.Read(by, 0, by.Length);
                int second = 0;
                long downBytes = 0;
                DateTime starttime = DateTime.Now;
                while (osize > 0)
                {
                    totalDownloadedByte = osize + totalDownloadedByte;
                    so.Write(by, 0, osize);
                    // Seconds is the whole-second component of the elapsed span, so the label
                    // updates about once a second and the speed below never divides by zero.
                    second = DateTime.Now.Subtract(starttime).Seconds;

                    downBytes += osize;
                    // Example: 5,120,000 of 10,240,000 bytes gives 50.
                    percent = (float)totalDownloadedByte / totalBytes * 100;//% 
                    if (second >= 1)
                    {
                        // Speed is the bytes received since the last update over the elapsed
                        // seconds, e.g. 2,097,152 bytes in 1 s shows 2 MB/S; both counters then
                        // reset for the next window.
                        labTmp.Text = "下载进度：" + Math.Round(percent, 2).ToString() + "%" + "    下载速度：" + Math.Round((downBytes / (decimal)second / 1024 / 1024), 2).ToString() + " MB/S";
                        downBytes = 0;
                        starttime = DateTime.Now;
                    }
                    if (prog != null)
                    {
                        prog.Value = (int)totalDownloadedByte;
                    }
                    // Lets the label and bar repaint and the title buttons respond between chunks;
                    // clicking close here ends the process mid-download.
                    Application.DoEvents();
                    osize = st.Read(by, 0, by.Length);

                }
                // The file is closed before it is started, so it is no longer held open for
                // writing.
                so.Close();
                st.Close();
                myresponse.Close();
                labTmp.Text = "下载进度：100%";
                Application.DoEvents();
                System.Diagnostics.Process.Start(common.DownFileNameStr);
                Environment.Exit(0);
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Starts an asynchronous WebClient download; Invoke runs each supplied callback on the
        /// form's thread so the callbacks can touch controls.
        /// </summary>
        void DownloadFileWebClient(string url, string savefile, Action<DownloadProgressChangedEventArgs> downloadProgressChanged, Action<AsyncCompletedEventArgs> downloadFileCompleted)
        {
            WebClient webClient = new WebClient();
            if (downloadProgressChanged != null)
            {
                webClient.DownloadProgressChanged += (sender, e) =>
                {
                    this.Invoke(downloadProgressChanged, e);
                };
            }
            if (downloadFileCompleted != null)
            {
                webClient.DownloadFileCompleted += (sender, e) =>
                {
                    this.Invoke(downloadFileCompleted, e);
                };
            }
            webClient.DownloadFileAsync(new Uri(url), savefile);
        }

        void DownloadFileCompleted(AsyncCompletedEventArgs e)
        {
            // Acts only when the download was not cancelled, then starts a fixed executable name
            // resolved against the working directory.
            if (!e.Cancelled)
            {
                MessageBox.Show("下载完成！" + e.GetType().ToString());
                // 打开文件
                System.Diagnostics.Process.Start("PhotoshopCS3.exe");

            }
        }
        void DownloadProgressChanged(DownloadProgressChangedEventArgs e)
        {
            // This path feeds a 0–100 percentage into the bar.
            this.progressBar1.Value = e.ProgressPercentage;
            this.labProBar.Text = e.ProgressPercentage.ToString() + "%" + "  当前大小：" + e.BytesReceived.ToString() + "  总大小：" + e.TotalBytesToReceive.ToString() + "---";
        }
        /// <summary>
        /// Draws a 1 px PrimyColor border around the borderless form; Width - 1 and Height - 1 keep
        /// the right and bottom edges inside the drawing area.
        /// </summary>
        void FormAutoUpdate_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            this.Show();
            System.Drawing.Pen p = new System.Drawing.Pen(common.PrimyColor, 1);
            g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
            p.Dispose();
        }


        void FrmTitle_MouseDown(object sender, MouseEventArgs e)
        {
            // 鼠标可以移动窗体
            common _common = new common();
            // Delegates dragging of this form by the title bar to common.MoveForm.
            _common.MoveForm(this,this.FrmTitle);
        }
        void LabMoveTite_MouseDown(object sender, MouseEventArgs e)
        {
            // Forwarded so pressing on the title text also drags the window.
            FrmTitle_MouseDown(sender, e);
        }
        void ImgLogo_Small_MouseDown(object sender, MouseEventArgs e)
        {
            // Forwarded so pressing on the logo also drags the window.
            FrmTitle_MouseDown(sender, e);
        }
        void FrmTitle_MouseMove(object sender, MouseEventArgs e)
        {
            // Moving over the plain title bar clears any hover highlight left on the minimize or
            // close areas.
            ReSetLabSmallCloseColor();
        }

        /// <summary>
        /// Restores both button areas to the title color and makes their icons transparent so the
        /// area color shows through.
        /// </summary>
        void ReSetLabSmallCloseColor()
        {
            LabSmall_Bg.BackColor = common.PrimyColor;
            LabClose_Bg.BackColor = common.PrimyColor;
            ImgSmall.BackColor = System.Drawing.Color.Transparent;
            ImgClose.BackColor = System.Drawing.Color.Transparent;
        }
        //最小化
        void LabSmall_Bg_MouseMove(object sender, MouseEventArgs e)
        {
            // Resetting first ensures only one of the two areas stays highlighted.
            ReSetLabSmallCloseColor();
            LabSmall_Bg.BackColor = common.LabSmallBg_MouseOverColor;
            ImgSmall.BackColor = common.LabSmallBg_MouseOverColor;
        }
        void ImgSmall_MouseMove(object sender, MouseEventArgs e)
        {
            // The icon covers part of its area, so it forwards to keep the highlight while the
            // pointer is over it.
            LabSmall_Bg_MouseMove(sender, e);
        }
        //关闭
        void LabClose_Bg_MouseMove(object sender, MouseEventArgs e)
        {
            ReSetLabSmallCloseColor();
            LabClose_Bg.BackColor = common.LabCloseBg_MouseOverColor;
            ImgClose.BackColor = common.LabCloseBg_MouseOverColor;
        }

        void ImgClose_MouseMove(object sender, MouseEventArgs e)
        {
            // Forwarded for the same reason as the minimize icon.
            LabClose_Bg_MouseMove(sender, e);
        }

        void LabSmall_Bg_Click(object sender, EventArgs e)
        {
            // Minimizes without stopping any running download.
            this.WindowState = FormWindowState.Minimized;
        }
        void ImgSmall_Click(object sender, EventArgs e)
        {
            LabSmall_Bg_Click(sender, e);
        }

        //关闭
        void LabClose_Bg_Click(object sender, EventArgs e)
        {
            // Ends the process at once, including any download in progress.
            System.Environment.Exit(0);
        }
        void ImgClose_Click(object sender, EventArgs e)
        {
            LabClose_Bg_Click(sender, e);
        }

        //手动下载安装包更新
        void buttondown_Click(object sender, EventArgs e)
        {
            // Chooses the download page from the first two characters of common.SubTypeNO;
            // Substring(0, 2) requires at least two characters.
            if(common.SubTypeNO.Substring(0,2)=="XC" || common.SubTypeNO.Substring(0, 2) == "XH")
            {
                System.Diagnostics.Process.Start("http://www.update-vendor.example/SoftDownloadXXJSCZ.html");//去官网下载
            }
            else if (common.SubTypeNO.Substring(0, 2) == "XG" || common.SubTypeNO.Substring(0, 2) == "XH")
            {
                System.Diagnostics.Process.Start("http://www.update-vendor.example/SoftDownloadXXJSGZ.html");//去官网下载
            }
            else
            {
                System.Diagnostics.Process.Start("http://www.update-vendor.example/SoftDownload.html");//去官网下载
            }
            // Exits after opening the page, so no update continues in this window.
            System.Environment.Exit(0);
        }

    }
}
