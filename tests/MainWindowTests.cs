/*
 * Drives the real main window end to end: each test types a link into txtURL, picks a format,
 * clicks Download and waits for the new grid row's status. The constructor starts the shared
 * thread pool and points the output folder at a fresh temp directory. It also writes a JSON
 * description and a 64 KiB file for the id abc123 into core/videos under the app folder. Dispose
 * closes the window, turns the duration filter off and deletes the output folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Free_Youtube_Downloader.Classes;
using Free_Youtube_Downloader.Properties;
using Xunit;

namespace Free_Youtube_Downloader.Tests
{
    /// <summary>
    /// Downloads through the real window, from the youtube-dl stand-in's videos folder.
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so one test's files never appear in another
        /// test's Directory.GetFiles check.
        /// </summary>
        private readonly string output = Path.Combine(Path.GetTempPath(), "evd-tests-" + Guid.NewGuid().ToString("N"));
        private readonly frmMain window = new frmMain();
        private readonly DataGridView grid;

        public MainWindowTests()
        {
            CustomThreadPool.ThreadPool.Start();
            Settings.Default.outputFolder = output;
            Directory.CreateDirectory(output);
            string videos = Path.Combine(Application.StartupPath, "core", "videos");
            Directory.CreateDirectory(videos);
            File.WriteAllText(Path.Combine(videos, "abc123.json"), "{\"id\":\"abc123\",\"title\":\"My first video\",\"duration\":125}");
            // The 65536 bytes make the expected 64.00KiB size and the length check exact.
            File.WriteAllBytes(Path.Combine(videos, "abc123.mp4"), Enumerable.Range(0, 65536).Select(i => (byte)i).ToArray());
            window.Show();
            grid = (DataGridView)window.Controls["dgvDownloads"];
        }

        public void Dispose()
        {
            window.Dispose();
            Settings.Default.useFilterDuration = false;
            Directory.Delete(output, true);
        }

        private DataGridViewRow Download(string url, int format = 0)
        {
            window.Controls["txtURL"].Text = url;
            ((ComboBox)window.Controls["cmbFormat"]).SelectedIndex = format;
            ((Button)window.Controls["btnDownload"]).PerformClick();
            // The row this click added is taken to be the last one. LastOrDefault gives null when
            // the grid is empty, as it is after a refused link.
            return grid.Rows.Cast<DataGridViewRow>().LastOrDefault();
        }

        private static string StatusWhenDone(DataGridViewRow row)
        {
            // Only Finished, Failed and Aborted count as done here. Canceled is not one of them,
            // so the cancel test waits for it separately.
            Assert.True(Wait.Until(() => row.Cells["status"].Value is "Finished" or "Failed" or "Aborted"));
            return (string)row.Cells["status"].Value;
        }

        [Fact]
        public void AValidLinkEndsFinishedWithTheFileUnderTheVideosTitle()
        {
            var row = Download("https://www.youtube.com/watch?v=abc123");

            Assert.Equal("Finished", StatusWhenDone(row));
            string file = Path.Combine(output, "My first video.mp4");
            Assert.Equal("My first video", row.Cells["title"].Value);
            Assert.Equal(file, row.Cells["info"].Value);
            Assert.Equal(65536, new FileInfo(file).Length);
            Assert.Equal(100, row.Cells["progress"].Value);
            Assert.Equal("64.00KiB", row.Cells["size"].Value);
        }

        [Fact]
        public void Mp3EndsInAnMp3File()
        {
            var row = Download("https://youtu.be/abc123", 1);

            Assert.Equal("Finished", StatusWhenDone(row));
            Assert.True(File.Exists(Path.Combine(output, "My first video.mp3")));
        }

        [Fact]
        public void ATakenTitleGetsTheNextFreeName()
        {
            // The title's plain name is taken first, so the download must land under the " (1)"
            // name and leave this file's text untouched.
            File.WriteAllText(Path.Combine(output, "My first video.mp4"), "taken");

            var row = Download("https://www.youtube.com/watch?v=abc123");

            Assert.Equal("Finished", StatusWhenDone(row));
            Assert.Equal(Path.Combine(output, "My first video (1).mp4"), row.Cells["info"].Value);
            Assert.Equal("taken", File.ReadAllText(Path.Combine(output, "My first video.mp4")));
        }

        [Fact]
        public void AnUnknownIdEndsFailedUnderARandomName()
        {
            var row = Download("https://youtu.be/unknown1");

            Assert.Equal("Failed", StatusWhenDone(row));
            // unknown1 has no entry in the videos folder. The row's title must then be Video-
            // followed by eight lowercase letters or digits, and the output folder must stay
            // empty.
            Assert.Matches("^Video-[a-z0-9]{8}$", (string)row.Cells["title"].Value);
            Assert.Empty(Directory.GetFiles(output));
        }

        [Fact]
        public void AVideoOutsideTheDurationFilterEndsFailed()
        {
            // The filter keeps only videos shorter than 60 seconds, so the 125-second video fails
            // it.
            Settings.Default.useFilterDuration = true;
            Settings.Default.filterDurationOperator = "<";
            Settings.Default.filterDurationSeconds = 60;

            var row = Download("https://www.youtube.com/watch?v=abc123");

            Assert.Equal("Failed", StatusWhenDone(row));
            Assert.Empty(Directory.GetFiles(output));
        }

        [Fact]
        public void AnEmptyLinkShowsTheMessageAndAddsNoRow()
        {
            string shown = null;
            // The click may not return while the message is open. This WinForms timer ticks every
            // 50 ms inside any running message loop, records the message text and closes the form.
            var closer = new Timer { Interval = 50 };
            closer.Tick += (sender, e) =>
            {
                foreach (var message in Application.OpenForms.OfType<frmMessage>().ToList())
                {
                    shown = message.Controls["lblMessage"].Text;
                    message.Close();
                }
            };
            closer.Start();

            Download("");

            closer.Dispose();
            Assert.Equal("Please enter a valid Youtube link.", shown);
            Assert.Empty(grid.Rows);
        }

        [Fact]
        public void ACancelledDownloadShowsCanceledAndRetryFinishesIt()
        {
            var row = Download("https://www.youtube.com/watch?v=abc123");
            // Cancelling only after some progress guarantees a partial temp file to measure.
            Assert.True(Wait.Until(() => row.Cells["progress"].Value is int progress && progress > 0));

            grid.CurrentCell = row.Cells["title"];
            ((Button)window.Controls["btnCancel"]).PerformClick();
            Assert.True(Wait.Until(() => "Canceled".Equals(row.Cells["status"].Value)));
            // The stand-in would have written the whole file within two seconds had it gone on.
            var items = (List<ItemInfo>)typeof(frmMain).GetField("items", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
            // Waiting longer than a full write would take means a file still under 64 KiB shows
            // that writing stopped. The TempName comes from the private items list through
            // reflection.
            System.Threading.Thread.Sleep(3000);
            Assert.True(new FileInfo(Path.Combine(Path.GetTempPath(), items[0].TempName + ".mp4")).Length < 65536);

            ((Button)window.Controls["btnRetry"]).PerformClick();
            Assert.Equal("Finished", StatusWhenDone(row));
            Assert.True(File.Exists(Path.Combine(output, "My first video.mp4")));
        }
    }
}
