/*
 * Runs the splash form's update check against a local HttpListener on a free loopback port. The
 * constructor saves core/youtube-dl.exe, points BasicInformation.YTDL_XML at the server and stores
 * an older version than the one served. Each test sets updateList, the text served for /ytdl.xml,
 * then runs the splash in its own message loop until it closes. Dispose stops the server and
 * writes the saved bytes back.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Free_Youtube_Downloader.Controls;
using Free_Youtube_Downloader.Properties;
using Xunit;

namespace Free_Youtube_Downloader.Tests
{
    /// <summary>
    /// The splash's update check, against an update list served on 127.0.0.1.
    /// </summary>
    public class SplashTests : IDisposable
    {
        private readonly string youtubedl = Path.Combine(Application.StartupPath, "core", "youtube-dl.exe");
        private readonly byte[] original;
        private readonly byte[] update = Encoding.ASCII.GetBytes("youtube-dl 2021.12.17");
        private readonly HttpListener server = new HttpListener();
        private readonly string address;
        private string updateList;

        public SplashTests()
        {
            original = File.ReadAllBytes(youtubedl);
            // Port 0 makes the OS pick a free port. Stopping the TcpListener releases it for the
            // HttpListener prefix.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            server.Prefixes.Add(address);
            server.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            BasicInformation.YTDL_XML = address + "ytdl.xml";
            Settings.Default.youtubedlVersion = "2020.01.01";
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    var context = server.GetContext();
                    // Every other path gets the new executable's bytes, which also covers the
                    // download URL named in updateList.
                    byte[] body = context.Request.Url.AbsolutePath == "/ytdl.xml" ? Encoding.ASCII.GetBytes(updateList) : update;
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException)
            {
                // The listener was closed: the test is over.
            }
        }

        public void Dispose()
        {
            server.Close();
            File.WriteAllBytes(youtubedl, original);
        }

        [Fact]
        public void ANewVersionIsDownloadedOverYoutubeDlAndSaved()
        {
            // Version, download URL and size are separated by pipes, and here the size matches the
            // served bytes.
            updateList = "2021.12.17|" + address + "youtube-dl.exe|" + update.Length;

            Application.Run(new frmSplash());

            Assert.Equal(update, File.ReadAllBytes(youtubedl));
            Assert.Equal("2021.12.17", Settings.Default.youtubedlVersion);
        }

        [Fact]
        public void AnUpdateOfTheWrongSizeLeavesYoutubeDlAlone()
        {
            // The size is one byte more than is served, so the download must be refused and both
            // the file and the stored version kept.
            updateList = "2021.12.17|" + address + "youtube-dl.exe|" + (update.Length + 1);

            Application.Run(new frmSplash());

            Assert.Equal(original, File.ReadAllBytes(youtubedl));
            Assert.Equal("2020.01.01", Settings.Default.youtubedlVersion);
        }

        [Fact]
        public void DraggingTheSplashRaisesNothing()
        {
            using (var splash = new frmSplash())
            {
                // OnMouseMove is protected, so reflection calls it with the left button held. The
                // test passes if no exception escapes.
                typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(splash, new object[] { new MouseEventArgs(MouseButtons.Left, 0, 10, 10, 0) });
            }
        }
    }
}
