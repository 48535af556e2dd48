/*
 * Runs httpsrv.exe as a child process for tests. The constructor copies CNGDATA into a fresh
 * temporary folder, starts the server there on a free port and waits for its startup line. Tests
 * then write files into WebRoot, send raw requests with Send and read standard output through
 * Output. Dispose stops the process and deletes the folder, so each instance must be disposed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Tests
{
    // httpsrv.exe run as a child process in a folder of its own that holds a copy of its CNGDATA.
    public class Httpsrv : IDisposable
    {
        public const string Domain = "www.update-vendor.example";
        /// <summary>
        /// A new GUID per instance keeps servers that run at the same time from sharing a folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "httpsrv-" + Guid.NewGuid().ToString("N"));
        public readonly int Port = FreePort();
        public readonly Process Process;
        readonly StringBuilder output = new StringBuilder();

        // args: the command line, "{0}" standing for a free port; null starts it on that port alone.
        public Httpsrv(string args = null)
        {
            CopyFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CNGDATA"), Path.Combine(Folder, "CNGDATA"));
            // The default "{0}" makes the port the only argument, "" passes no arguments at all,
            // and a string with extra words is passed as written.
            var info = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "httpsrv.exe"), string.Format(args ?? "{0}", Port))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Folder,
            };
            Process = new Process { StartInfo = info };
            // Output lines arrive on a thread-pool thread, so the builder is locked both here and
            // in Output.
            Process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            Process.Start();
            Process.BeginOutputReadLine();
            // Waits at most 200 × 100 ms = 20 s for "Server Start" or for the process to end, and
            // returns either way without an error.
            for (int i = 0; i < 200 && !Output.Contains("Server Start") && !Process.HasExited; i++)
                Thread.Sleep(100);
        }

        public string WebRoot => Path.Combine(Folder, "CNGDATA/SBIN/CalreNor");
        public string Output { get { lock (output) return output.ToString(); } }

        public void WriteFile(string name, string text, bool executable = false)
        {
            string path = Path.Combine(WebRoot, name);
            File.WriteAllText(path, text);
            if (executable)
                Process.Start("chmod", "+x " + path).WaitForExit();
        }

        // Sends one raw request on a new connection and reads the answer until the server closes it.
        public string Send(string request, int port = 0)
        {
            // A port of 0 targets this server. ReadToEnd returns only once the server closes the
            // connection, and the 20 s receive timeout turns a silent server into an error instead
            // of a hang.
            using (var client = new TcpClient("localhost", port == 0 ? Port : port))
            {
                client.ReceiveTimeout = 20000;
                var stream = client.GetStream();
                byte[] bytes = Encoding.ASCII.GetBytes(request);
                stream.Write(bytes, 0, bytes.Length);
                return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
            }
        }

        public void Dispose()
        {
            if (!Process.HasExited)
                Process.Kill();
            // Waiting for exit first lets the process let go of the folder, and an IOException
            // from the delete is ignored.
            Process.WaitForExit();
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        static int FreePort()
        {
            // Binding to port 0 lets the system choose a free port, which is read back and then
            // released for the server to take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
