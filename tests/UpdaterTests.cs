/*
 * Tests of the updater program. RunUpdater serves a package from a test server, sets up the
 * updater in a folder of its own, optionally seeds a local Setup.exe, and runs the real program
 * until it exits. The download tests compare the resulting Setup.exe with the expected bytes,
 * while the title-button test calls FormAutoUpdate's private handlers by reflection without
 * showing the form.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using XKAutoUpdate_C;
using Xunit;

namespace Tests
{
    public class UpdaterTests
    {
        static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        // The package: a .NET program that ends at once where it finds no CNGDATA.
        static readonly byte[] Program = File.ReadAllBytes(Path.Combine(Bin, "httpsrv.exe"));

        // Runs XKAutoUpdate_C.exe on the display in a folder of its own, its App.config pointed at the server.
        static string RunUpdater(Httpsrv server, byte[] package, byte[] localFile)
        {
            Directory.CreateDirectory(Path.Combine(server.WebRoot, "update"));
            File.WriteAllBytes(Path.Combine(server.WebRoot, "update/setup.bin"), package);
            string folder = Path.Combine(server.Folder, "updater");
            Directory.CreateDirectory(folder);
            // The updater loads its images from its own folder, so the .png files are copied along
            // with it.
            foreach (string pattern in new[] { "XKAutoUpdate_C.exe", "System.*.dll", "*.png" })
                foreach (string file in Directory.GetFiles(Bin, pattern))
                    File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            string config = File.ReadAllText(Path.Combine(Bin, "XKAutoUpdate_C.exe.config"));
            // Only the address is rewritten: localhost:9292 in the shipped config becomes this
            // server's free port.
            File.WriteAllText(Path.Combine(folder, "XKAutoUpdate_C.exe.config"), config.Replace("localhost:9292", "localhost:" + server.Port));
            if (localFile != null)
                File.WriteAllBytes(Path.Combine(folder, "Setup.exe"), localFile);

            var info = new ProcessStartInfo(Path.Combine(folder, "XKAutoUpdate_C.exe")) { UseShellExecute = false, WorkingDirectory = folder };
            using (var updater = Process.Start(info))
            {
                // A stuck updater is killed after 60 s so the test fails rather than hangs, and a
                // clean run must end with exit code 0.
                bool ended = updater.WaitForExit(60000);
                if (!ended)
                    updater.Kill();
                Assert.True(ended);
                Assert.Equal(0, updater.ExitCode);
            }
            // Whether downloaded or kept, the package is expected to end up as Setup.exe in the
            // updater's folder.
            return Path.Combine(folder, "Setup.exe");
        }

        [Fact]
        public void DownloadsThePackageAndStartsIt()
        {
            using (var server = new Httpsrv())
                Assert.Equal(Program, File.ReadAllBytes(RunUpdater(server, Program, null)));
        }

        [Fact]
        public void SkipsTheDownloadWhenTheLocalFileHasTheServersSize()
        {
            // The server gets random bytes of exactly the package's length. Because the local
            // Setup.exe already has that size, the file must still equal Program afterwards. Seed
            // 1 makes the bytes the same on every run.
            var other = new byte[Program.Length];
            new Random(1).NextBytes(other);
            using (var server = new Httpsrv())
                Assert.Equal(Program, File.ReadAllBytes(RunUpdater(server, other, Program)));
        }

        [Fact]
        public void TitleButtonsLightUpUnderTheMouseAndMinimiseMinimises()
        {
            using (var form = new FormAutoUpdate())
            {
                Label small = (Label)Field(form, "LabSmall_Bg"), close = (Label)Field(form, "LabClose_Bg");
                Handle(form, "ImgSmall_MouseMove");
                Assert.Equal(common.LabSmallBg_MouseOverColor, small.BackColor);
                Handle(form, "LabClose_Bg_MouseMove");
                Assert.Equal(common.LabCloseBg_MouseOverColor, close.BackColor);
                // Hovering over the close button also resets the minimise button's background.
                Assert.Equal(common.PrimyColor, small.BackColor);
                Handle(form, "FrmTitle_MouseMove");
                Assert.Equal(common.PrimyColor, close.BackColor);
                Handle(form, "LabSmall_Bg_Click");
                Assert.Equal(FormWindowState.Minimized, form.WindowState);
            }
        }

        /// <summary>
        /// GetField returns null for an unknown or renamed field, and GetValue then throws.
        /// </summary>
        static object Field(Form form, string name) =>
            typeof(FormAutoUpdate).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// Each handler gets the form as sender and an empty MouseEventArgs, which also fits
        /// handlers taking plain EventArgs, such as the Click one.
        /// </summary>
        static void Handle(Form form, string handler) =>
            typeof(FormAutoUpdate).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(form, new object[] { form, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0) });
    }
}
