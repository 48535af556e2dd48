/*
 * Static colours, image paths in the program folder and appSettings values are read when the class
 * is first used. They sit beside instance helpers that wait with the UI responsive, measure a
 * local file and a file on the server, and drag a form while the left button is held. Both size
 * helpers give 0 when no size can be had, so a missing local file and an unreachable server look
 * alike to a caller comparing them.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;


namespace XKAutoUpdate_C
{
    public class common
    {
        // 窗体配色
        public static Color BackgroundGrey = Color.FromArgb(240, 240, 240);
        public static Color PrimyColor = Color.FromArgb(0, 120, 215);
        public static Color FontColor_White = Color.White;
        public static Color FontColor_Red = Color.FromArgb(220, 0, 0);
        public static Color FontColor_Black = Color.Black;
        public static Color LabSmallBg_MouseOverColor = Color.FromArgb(60, 155, 235);
        public static Color LabCloseBg_MouseOverColor = Color.FromArgb(232, 17, 35);

        // 图片：程序目录下
        public static string LogoSmallPath = Path.Combine(Application.StartupPath, "logo_small.png");
        public static string SmallIconPath = Path.Combine(Application.StartupPath, "small.png");
        public static string CloseIconPath = Path.Combine(Application.StartupPath, "close.png");

        // 设置：App.config 的 appSettings
        public static string DownAddressStr = ConfigurationManager.AppSettings["DownAddress"];
        public static string DownFileNameStr = ConfigurationManager.AppSettings["DownFileName"];
        public static string SubTypeNO = ConfigurationManager.AppSettings["SubTypeNO"];

        // 等待，窗体照常刷新
        public void DelaySleep(int ms)
        {
            // Polls every 10 ms while pumping messages, so other UI events, including handlers
            // that re-enter this code, run during the wait. An ms of 0 or less returns at once,
            // and 500 gives about 50 rounds.
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // 本地文件大小，不存在时为0
        public long GetLocalFileSizeInfo(string file)
        {
            if (!File.Exists(file))
            {
                return 0;
            }
            return new FileInfo(file).Length;
        }

        // 服务器上文件的大小（Content-Length），取不到时为0
        public long GetUrlFileSizeInfo(string url)
        {
            try
            {
                HttpWebRequest myrequest = (HttpWebRequest)WebRequest.Create(url);
                using (HttpWebResponse myresponse = (HttpWebResponse)myrequest.GetResponse())
                {
                    // ContentLength is -1 when the server sends no length, and Math.Max turns that
                    // into 0. HTTP errors and failed connections arrive as WebException and also
                    // give 0.
                    return Math.Max(myresponse.ContentLength, 0);
                }
            }
            catch (WebException)
            {
                return 0;
            }
        }

        // 按住左键时窗体跟随鼠标移动
        public void MoveForm(Form form, Control bar)
        {
            Point start = Cursor.Position;
            Point origin = form.Location;
            while (Control.MouseButtons == MouseButtons.Left)
            {
                // The form moves by the cursor's offset since the press. A cursor going from
                // (100,100) to (130,90) moves a form at (200,200) to (230,190).
                form.Location = new Point(origin.X + Cursor.Position.X - start.X, origin.Y + Cursor.Position.Y - start.Y);
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
