/*
 * Tests file logging, HTTP reads and SMTP sending against local listeners, so no outside service
 * is needed. FreePort gets an unused loopback port by binding port 0 and releasing it.
 * ReceiveOneMail plays the server side of one SMTP session on a background task while the test
 * sends, and returns the transcript. The failure test points both clients at a free port where
 * nothing listens.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Velveria.Framework.Util;
using Xunit;

namespace Velveria.Framework.Tests
{
    public class IoTests
    {
        private static int FreePort()
        {
            // Port 0 lets the system choose a free port, which is released again by Stop.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// A minimal SMTP receiver: accepts one session and returns what the client sent.
        /// </summary>
        private static string ReceiveOneMail(TcpListener listener)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            using (NetworkStream stream = client.GetStream())
            {
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                // SMTP lines end in CRLF, and AutoFlush sends each reply at once so the client
                // never waits on a buffered response.
                StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                StringBuilder received = new StringBuilder();
                bool inData = false;
                // The client waits for the 220 greeting before it sends anything.
                writer.WriteLine("220 ready");
                for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    received.AppendLine(line);
                    // In data mode every line is recorded without a reply until a lone "." ends
                    // the message.
                    if (inData) { if (line == ".") { inData = false; writer.WriteLine("250 queued"); } }
                    else if (line.StartsWith("DATA")) { inData = true; writer.WriteLine("354 go on"); }
                    else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                    else writer.WriteLine("250 ok");
                }
                return received.ToString();
            }
        }

        [Fact]
        public void WritesADatedLogFile()
        {
            DateTime now = DateTime.Now;
            // The ticks make a fresh log name, so no file from an earlier run adds lines.
            string name = "test" + now.Ticks;
            // Under Mono the whole backslash path is one file name in the working folder.
            string folder = "E:\\LogData\\WebLog\\" + name + "\\" + now.Year + "\\" + now.Month + "\\";

            new LogLib().WriteLog(name, "first");
            new LogLib().WriteLog(name, "second");

            // The file is named after today's date as yyyyMMdd.log.
            string[] lines = File.ReadAllLines(folder + DateTime.Today.ToString("yyyyMMdd") + ".log");
            Assert.Equal(2, lines.Length);
            // Each line is the bracketed timestamp, " : ", then the message.
            Assert.Matches(@"^\[\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}:\d{3}\] : first$", lines[0]);
            Assert.EndsWith("] : second", lines[1]);

            // Requests log at the same time, the first of them before the day's file exists.
            string together = name + "-together";
            Parallel.For(0, 100, i => new LogLib().WriteLog(together, "line " + i));
            // All 100 concurrent writes must land, each on its own line.
            Assert.Equal(100, File.ReadAllLines(folder.Replace(name, together) + DateTime.Today.ToString("yyyyMMdd") + ".log").Length);
        }

        [Fact]
        public void ReadsAWebPage()
        {
            int port = FreePort();
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            // The server answers one request with UTF-8 text that echoes the query string.
            Task serve = Task.Run(() =>
            {
                HttpListenerContext request = http.GetContext();
                byte[] body = Encoding.UTF8.GetBytes("안녕 " + request.Request.Url.Query);
                request.Response.OutputStream.Write(body, 0, body.Length);
                request.Response.Close();
            });

            Assert.Equal("안녕 ?q=1", NetLib.WebReader("http://127.0.0.1:" + port + "/page?q=1"));
            // Waiting for the task surfaces any server-side exception before the listener stops.
            serve.Wait();
            http.Stop();
        }

        [Fact]
        public void SendsMailThroughTheLocalSmtpHost()
        {
            // The listener starts before sending so the client's connection is accepted, and its
            // port is passed to sendLocalSmtp.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task<string> received = Task.Run(() => ReceiveOneMail(listener));

            new MailLib().sendLocalSmtp("user@mail.example", "noreply@mail.example", "Velveria", "Welcome", "<b>hello</b>", port);

            // Result blocks until the session ends at QUIT.
            string session = received.Result;
            listener.Stop();
            Assert.Contains("MAIL FROM:<noreply@mail.example>", session);
            Assert.Contains("RCPT TO:<user@mail.example>", session);
            Assert.Contains("Content-Type: text/html", session);
            Assert.Contains("<b>hello</b>", session);
        }

        [Fact]
        public void NetworkFailuresReachTheCaller()
        {
            int port = FreePort();
            // Nothing listens on the free port, so both clients fail to connect and their
            // exceptions reach the test.
            Assert.Throws<WebException>(() => NetLib.WebReader("http://127.0.0.1:" + port + "/"));
            Assert.Throws<SmtpException>(() => new MailLib().sendLocalSmtp("user@mail.example", "noreply@mail.example", "Velveria", "t", "b", port));
        }
    }
}
