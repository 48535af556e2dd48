/*
 * xUnit tests of httpsrv's HTTP behaviour, all run against one shared ServerFixture. Requests are
 * written by hand so the tests control every byte, and most of them compare a body with the
 * server's own index.htm or Error_404.htm. A GET names its file as /<Domain>/<name>.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit creates one fixture for the whole ServerTests class, so these files are written once
    /// and the server lives until every test has run.
    /// </summary>
    public class ServerFixture : Httpsrv
    {
        public ServerFixture()
        {
            WriteFile("data.txt", "0123456789");
            WriteFile("page.php", "<?php echo 1; ?>");
            // Only the two shell scripts are marked executable, but the tests still expect
            // script.pl to run through perl.
            WriteFile("prog", "#!/bin/sh\necho \"prog: $*\"\n", true);
            WriteFile("script.sh", "#!/bin/sh\necho \"script: $*\"\n", true);
            WriteFile("script.pl", "print \"perl: @ARGV\\n\";\n");
        }
    }

    public class ServerTests : IClassFixture<ServerFixture>
    {
        const string D = Httpsrv.Domain;
        readonly ServerFixture server;
        readonly string notFound, index;

        public ServerTests(ServerFixture server)
        {
            this.server = server;
            notFound = File.ReadAllText(Path.Combine(server.WebRoot, "Error_404.htm"));
            index = File.ReadAllText(Path.Combine(server.WebRoot, "index.htm"));
        }

        /// <summary>
        /// Header lines must each end in \r\n, and a blank line closes the request. For example,
        /// Get("/x") sends "GET /x HTTP/1.1\r\n\r\n".
        /// </summary>
        string Get(string path, string headers = "") => server.Send("GET " + path + " HTTP/1.1\r\n" + headers + "\r\n");

        /// <summary>
        /// Takes everything after the first blank line, so the headers are dropped and only the
        /// body remains.
        /// </summary>
        static string Body(string response) => response.Substring(response.IndexOf("\r\n\r\n") + 4);

        [Fact]
        public void StartsOnTheDefaultAddressAndOnAGivenIpAndPort()
        {
            // With no arguments the server is expected on port 9292, so this request goes there
            // rather than to the free port.
            using (var onDefault = new Httpsrv(""))
                Assert.StartsWith("HTTP/1.1 200 OK", onDefault.Send("GET /" + D + "/ HTTP/1.1\r\n\r\n", 9292));
            using (var onIp = new Httpsrv("127.0.0.1 {0}"))
                Assert.Equal(index, Body(onIp.Send("GET /" + D + "/ HTTP/1.1\r\n\r\n")));
        }

        [Fact]
        public void ThreeArgumentsEndWithoutListening()
        {
            using (var wrong = new Httpsrv("127.0.0.1 {0} more"))
            {
                Assert.True(wrong.Process.WaitForExit(20000));
                Assert.DoesNotContain("Server Start", wrong.Output);
                Assert.Throws<SocketException>(() => wrong.Send("GET / HTTP/1.1\r\n\r\n"));
            }
        }

        [Fact]
        public void GetServesAFileWithItsMimeTypeAndTheRootWithIndex()
        {
            string response = Get("/" + D + "/data.txt");
            Assert.StartsWith("HTTP/1.1 200 OK\r\n", response);
            Assert.Contains("\r\nContent-Type: text/plain\r\n", response);
            Assert.Contains("\r\nContent-Length: 10\r\n", response);
            Assert.Equal("0123456789", Body(response));
            Assert.Equal(index, Body(Get("/" + D + "/")));
            // On Linux /proc/<pid>/fd lists the server's open descriptors. Twenty more requests
            // may add at most 5, which shows that files and connections get closed.
            string fds = "/proc/" + server.Process.Id + "/fd";
            int openFiles = Directory.GetFileSystemEntries(fds).Length;
            for (int i = 0; i < 20; i++)
                Get("/" + D + "/data.txt");
            Assert.InRange(Directory.GetFileSystemEntries(fds).Length, 0, openFiles + 5);
        }

        [Fact]
        public void RangeGivesPartialContent()
        {
            // Ranges are inclusive: bytes 2-5 of "0123456789" are the 4 bytes "2345". An end past
            // the file is cut to 9, giving 8 bytes, and a start of 20 gives an empty body. A
            // suffix range such as -3 is ignored, and the whole file comes back with 200.
            string response = Get("/" + D + "/data.txt", "Range: bytes=2-5\r\n");
            Assert.StartsWith("HTTP/1.1 206 Partial Content\r\n", response);
            Assert.Contains("\r\nContent-Range: Bytes 2-5/10\r\n", response);
            Assert.Equal("2345", Body(response));
            response = Get("/" + D + "/data.txt", "Range: bytes=2-100\r\n");
            Assert.Contains("\r\nContent-Range: Bytes 2-9/10\r\nContent-Length: 8\r\n", response);
            Assert.Equal("23456789", Body(response));
            Assert.Contains("\r\nContent-Length: 0\r\n\r\n", Get("/" + D + "/data.txt", "Range: bytes=20-\r\n"));
            response = Get("/" + D + "/data.txt", "Range: bytes=-3\r\n");
            Assert.StartsWith("HTTP/1.1 200 OK\r\n", response);
            Assert.Equal("0123456789", Body(response));
        }

        [Fact]
        public void MissingFilesAndWrongRequestsGetTheErrorPage()
        {
            Assert.Equal(notFound, Body(Get("/" + D + "/nothere.htm")));
            // A path climbing out with "..", a path without the domain segment and a request line
            // with no path all get the 404 page body.
            Assert.Equal(notFound, Body(Get("/" + D + "/../data.txt")));
            Assert.Equal(notFound, Body(Get("/data.txt")));
            Assert.Equal(notFound, Body(server.Send("GET\r\n\r\n")));
        }

        [Fact]
        public void CgiRunsTheProgramWithTheQuery()
        {
            // The query is split at '+' into separate arguments, so "a=1+b" reaches the program as
            // "a=1" and "b".
            Assert.Equal("prog: a=1 b\n", Body(Get("/" + D + "/prog?a=1+b")));
        }

        [Fact]
        public void ServerPagesRunThroughTheirRegisteredHandler()
        {
            Assert.Equal("script: x=2 3\n", Body(Get("/" + D + "/script.sh?x=2+3")));
            Assert.Equal("script: \n", Body(Get("/" + D + "/script.sh")));
            Assert.Equal("perl: y\n", Body(Get("/" + D + "/script.pl?y")));
            // The PHP page is expected back as its unchanged source text.
            Assert.Equal("<?php echo 1; ?>", Body(Get("/" + D + "/page.php")));
        }

        [Fact]
        public void MissingCgiProgramIsRedirected()
        {
            string response = Get("/" + D + "/noprog?a=1");
            Assert.StartsWith("HTTP/1.1 302 Found\r\nLocation: http://", response);
            Assert.Contains("/Error_404.htm\r\n", response);
        }

        [Fact]
        public void HeadGivesHeadersWithoutBody()
        {
            // A HEAD with no path gets no bytes at all. HEAD /data.txt, even without the domain
            // segment, gets headers with Content-Length and nothing after the blank line.
            Assert.Equal("", server.Send("HEAD\r\n\r\n"));
            string response = server.Send("HEAD /data.txt HTTP/1.1\r\n\r\n");
            Assert.StartsWith("HTTP/1.1 200 OK\r\n", response);
            Assert.Contains("\r\nContent-Length: 10\r\n", response);
            Assert.EndsWith("\r\n\r\n", response);
        }

        [Fact]
        public void KeepAliveServesASecondRequestOnTheSameConnection()
        {
            using (var client = new TcpClient("localhost", server.Port))
            {
                var stream = client.GetStream();
                byte[] first = Encoding.ASCII.GetBytes("GET /" + D + "/data.txt HTTP/1.1\r\nConnection: Keep-Alive\r\n\r\n");
                stream.Write(first, 0, first.Length);
                string response = "";
                // Reading one byte at a time stops exactly at the end of the first body. The
                // second request has no Keep-Alive header, so the server closes afterwards and
                // ReadToEnd can return.
                while (!response.EndsWith("0123456789"))
                    response += Encoding.ASCII.GetString(new byte[] { (byte)stream.ReadByte() });
                byte[] second = Encoding.ASCII.GetBytes("GET /" + D + "/ HTTP/1.1\r\n\r\n");
                stream.Write(second, 0, second.Length);
                Assert.Equal(index, Body(new StreamReader(stream).ReadToEnd()));
            }
        }

        [Fact]
        public void EveryRequestIsLoggedWithBeijingTime()
        {
            Get("/" + D + "/logged.htm");
            // Output is read asynchronously, so the pause gives the log line time to arrive. Dots
            // in the domain are escaped so that the pattern matches them literally.
            Thread.Sleep(500);
            Assert.Matches(@"\d+/\d+/\d+ \d+:\d+:\d+ Beijing Time Request ID=\[\d+\] .*:GET /" + D.Replace(".", @"\.") + @"/logged\.htm HTTP/1\.1", server.Output);
        }
    }
}
