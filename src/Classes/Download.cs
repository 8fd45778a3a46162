/*
 * Runs one download job on a pool worker thread. It builds optional cookie, proxy and
 * duration-filter arguments, optionally resolves the video title, then starts the downloader
 * executable with the job's command template and reads its output line by line. Progress, size,
 * speed, ETA and status parsed from that output are pushed to the form through updateRowStatus,
 * addressed by the current managed thread id. When the process ends, the file found under the
 * job's temp name is copied to the final file name. All settings arrive by position in the
 * constructor's object array.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Net;
using System.Web;
using Newtonsoft.Json;

namespace Free_Youtube_Downloader.Classes
{
    public class Download
    {
        ItemInfo info;

        frmMain frm;
        string cookie;
        bool useCookie;
        bool useProxy;
        bool useFilterDuration;
        string filterDurationOperator;
        int filterDurationSeconds;
        string tempFolder;
        string youtubedl;
        string ffmpeg;
        string outputFolder;
        bool parseTitle;

        /// <summary>
        /// vars is read by position: 0 is the form, 1 the cookie file path, 2 to 4 the cookie,
        /// proxy and duration-filter switches, 5 the operator, 6 the seconds, 7 the temp folder, 8
        /// and 9 the downloader and ffmpeg paths, 10 the output folder and 11 the title switch. A
        /// wrong type at any slot throws InvalidCastException here, and a null at slot 1 throws on
        /// ToString.
        /// </summary>
        public Download(ItemInfo info, object[] vars)
        {
            this.info = info;

            this.frm = (frmMain)vars[0];
            this.cookie = vars[1].ToString();
            this.useCookie = (bool)vars[2];
            this.useProxy = (bool)vars[3];
            this.useFilterDuration = (bool)vars[4];
            this.filterDurationOperator = (string)vars[5];
            this.filterDurationSeconds = (int)vars[6];
            this.tempFolder = (string)vars[7];
            this.youtubedl = (string)vars[8];
            this.ffmpeg = (string)vars[9];
            this.outputFolder = (string)vars[10];
            this.parseTitle = (bool)vars[11];
        }

        public void download()
        {
            string cookieArgs = "";
            // Cookies are passed only when enabled and the file exists. Each fragment carries its
            // own surrounding spaces, so empty and filled fragments drop into the command template
            // the same way.
            if (!String.IsNullOrEmpty(cookie) && useCookie && File.Exists(cookie))
            {
                cookieArgs = string.Format(" --cookies=\"{0}\" ", cookie);
            }

            string proxyArgs = "";

            String proxyURI = Properties.Settings.Default.proxy;
            if (this.useProxy)
            {
                // The proxy address comes from saved settings, not from vars.
                proxyArgs = string.Format(" --proxy \"{0}\" ", proxyURI);
            }


            string filterDurationArgs = "";
            if (useFilterDuration)
            {
                // Example: operator "<" and 600 seconds give --match-filter "duration < 600",
                // which asks the downloader to skip videos whose duration fails that test.
                filterDurationArgs = String.Format(" --match-filter \"duration {0} {1}\" ", filterDurationOperator, filterDurationSeconds.ToString());
            }

            #region Parse title

            // Title lookup falls back in three steps: first the web info endpoint, then the
            // downloader's JSON dump, then a random name. An exception in one step moves on to the
            // next.
            if (info.ParseTitle)
            {
                frm.updateRowStatus(Thread.CurrentThread.ManagedThreadId, "status", "Parsing title", 0);
                try
                {
                    string id = frm.GetArgs(info.VideoURL, "v", '?');
                    // The id is the URL's v parameter as returned by the form's GetArgs helper.
                    string url = "http://youtube.com/get_video_info?video_id=" + id;

                    var webClient = new WebClient();
                    var html = webClient.DownloadString(url);

                    var decodedHtml = HttpUtility.UrlDecode(html);
                    // The response is URL-decoded first. Then the player_response part is taken
                    // from the decoded text and parsed as JSON.
                    var response = JsonConvert.DeserializeObject<Youtube>(frm.GetArgs(decodedHtml, "player_response", '&'));

                    info.VideoTitle = frm.safeFileName(response.videoDetails.title);
                }
                catch
                {
                    try
                    {
                        string id = frm.GetArgs(info.VideoURL, "v", '?');

                        string output = "";
                        ProcessStartInfo start = new ProcessStartInfo(youtubedl);
                        start.CreateNoWindow = true;
                        start.UseShellExecute = false;
                        start.RedirectStandardOutput = true;
                        start.RedirectStandardError = true;


                        // Asks the downloader for metadata only: -s and --skip-download fetch no
                        // media, and --dump-json prints the video's JSON on standard output. That
                        // output is read to the end before waiting for exit.
                        start.Arguments = String.Format("-f 22/18/mp4/bestvideo -s -q --skip-download --dump-json --no-call-home {1} \"{0}\"", StripArgumentQuotes(info.VideoURL), cookieArgs);
                        Process process = new Process();
                        process.StartInfo = start;
                        process.Start();
                        process.BeginErrorReadLine();
                        output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();

                        if (output != null)
                        {
                            var video = JsonConvert.DeserializeObject<Video>(output.Trim());
                            info.VideoTitle = frm.safeFileName(video.Title);
                        }
                    }
                    catch
                    {
                        // Last resort: eight characters drawn from A-Z and 0-9, then lowercased,
                        // giving a title such as "Video-k3x9a0qz".
                        const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
                        var random = new Random();
                        string token = new string(Enumerable.Repeat(chars, 8)
                          .Select(s => s[random.Next(s.Length)]).ToArray());
                        info.VideoTitle = "Video-" + token.ToLower();
                    }
                }
                frm.updateRowStatus(Thread.CurrentThread.ManagedThreadId, "title", info.VideoTitle, 0);
                // Plain concatenation, so outputFolder has to end with a path separator already:
                // "C:\Out\" + "Song" + "." + "mp3". Without ParseTitle, FileName keeps whatever
                // the caller set.
                info.FileName = outputFolder + info.VideoTitle + "." + info.Format;


            }
            #endregion


            // %(ext)s is an output template field the downloader replaces with the real extension.
            // That is why the result is later found by TempName alone rather than by a known path.
            string tempFilepath = tempFolder + info.TempName + ".%(ext)s";

            frm.updateRowStatus(Thread.CurrentThread.ManagedThreadId, "status", "Starting", 0);

            ProcessStartInfo start_;
            Process process_;

            start_ = new ProcessStartInfo(youtubedl);
            start_.WindowStyle = ProcessWindowStyle.Normal;
            start_.CreateNoWindow = true;
            start_.UseShellExecute = false;
            start_.RedirectStandardOutput = true;
            start_.RedirectStandardError = true;
            // info.Command is a composite format string: {0} is the URL, {1} the ffmpeg path, {2}
            // the temp path template, {3} always empty, {4} the proxy, {5} the duration filter and
            // {6} the cookies. Unescaped braces or an index above 6 in the template throws
            // FormatException.
            start_.Arguments = String.Format(
                info.Command,new object [] {
                StripArgumentQuotes(info.VideoURL),
                ffmpeg,
                tempFilepath ,
                "",
                proxyArgs,
                filterDurationArgs,
                cookieArgs });


            process_ = new Process();
            process_.StartInfo = start_;
            // Standard error is read as it comes, so the downloader never waits on a full pipe
            // while standard output is parsed line by line until the downloader closes it.
            process_.ErrorDataReceived += (sender, e) =>
            {
                try
                {
                    if (!String.IsNullOrEmpty(e.Data))
                        Debug.WriteLine("Error: " + e.Data);
                }
                catch
                { }
            };
            process_.Start();
            process_.BeginErrorReadLine();

            try
            {
                while (!process_.StandardOutput.EndOfStream)
                {
                    string line;
                    line = process_.StandardOutput.ReadLine();

                    try
                    {
                        // Checked once per output line, so a cancel takes effect at the next line the
                        // downloader prints; the downloader is ended with it.
                        if (info.Cancelled)
                        {
                            if (!process_.HasExited) process_.Kill();
                            return;
                        }
                        if (!String.IsNullOrEmpty(line))
                        {

                            // Example line "[download]  45.3% of 10.5MiB at 1.2MiB/s ETA 00:07":
                            // this match gives "45.3%", the size regex gives "10.5MiB", the speed
                            // regex "1.2MiB/s" and the ETA regex "00:07".
                            Regex ProgressRegex = new Regex(@"(\d{1,3}.\d{1,3})%");
                            Match m = ProgressRegex.Match(line);
                            if (m.Success)
                            {
                                string value = m.Value.Replace("%", "");
                                try
                                {
                                    // Only the whole part counts, so "45.3" gives 45. Zero and
                                    // values above 100 are not reported.
                                    int progress = int.Parse(value.Split('.')[0]);
                                    if (progress > 0 && progress <= 100)
                                    {
                                        frm.updateRowStatus(Thread.CurrentThread.ManagedThreadId, "progress", "", progress);
                                    }
                                }
                                catch
                                {
                                }
                            }

                            // Size is taken from the first line that has one and then kept, so
                            // later lines never rewrite it.
                            if (String.IsNullOrEmpty(info.Size))
                            {
                                Regex SizeRegex = new Regex(@"of (.*) at");
                                m = SizeRegex.Match(line);
                                if (m.Success)
                                {
                                    string size = m.Groups[1].Value.Trim();
                                    try
                                    {
                                        info.Size = size;
                                        frm.updateRowStatus(Thread.CurrentThread.ManagedThreadId, "size", size, 0);
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                            Regex VidSpeedRegex = new Regex(@"at (.*) ETA");
                            m = VidSpeedRegex.Match(line);
                            if (m.Success)
                            {
                                string speed = m.Groups[1].Value.Trim();
                                try
                                {
                                    info.Speed = speed;
                                    frm.updateRowStatus(Thread.CurrentThread.ManagedThreadId, "speed", speed, 0);
                                }
                                catch
                                {
                                }
                            }
                            Regex ETARegex = new Regex(@"ETA (.*)");
                            m = ETARegex.Match(line);
                            if (m.Success)
                            {
                                string eta = m.Groups[1].Value.Trim();
                                info.ETA = eta;
                                frm.updateRowStatus(Thread.CurrentThread.ManagedThreadId, "eta", eta, 0);
                            }
                            // Any line that mentions ffmpeg marks the row as converting. Later
                            // lines can still update progress and the other columns.
                            if (line.Contains("ffmpeg"))
                            {
                                frm.updateRowStatus(Thread.CurrentThread.ManagedThreadId, "status", "Converting", 0);
                            }

                        }
                    }
                    catch
                    { }

                }
            }
            catch (ThreadAbortException)
            {
                // The pool's cancel aborts this thread: the downloader is ended with it.
                if (!process_.HasExited) process_.Kill();
            }
            // Reached once standard output closes. An abort never gets here, because the runtime
            // raises ThreadAbortException again at the end of its catch block.
            process_.WaitForExit();

            // The search uses only the temp folder and TempName, since the extension the
            // downloader picks is not known in advance.
            string foundfile = frm.findFileInDirectory(tempFolder, info.TempName);

            if (File.Exists(foundfile))
            {
                string target_path = info.FileName;
                // The target goes through the form's getNextFileName before copying. The copy
                // overwrites any file already at the returned path, and the temp file stays where
                // it is.
                target_path = frm.getNextFileName(target_path);
                File.Copy(foundfile, target_path, true);
                frm.updateRowStatus(Thread.CurrentThread.ManagedThreadId, "status", "Finished", 0);
                frm.updateRowStatus(Thread.CurrentThread.ManagedThreadId, "info", target_path, 0);
            }
            else
            {
                // Also reached when the process exits without writing a file, for example when the
                // duration filter drops the video.
                frm.updateRowStatus(Thread.CurrentThread.ManagedThreadId, "status", "Failed", 0);
            }

        }

        /// <summary>
        /// Removes every double quote and any trailing backslashes. An inner quote would end the
        /// quoted argument early, and a trailing backslash would escape its closing quote under
        /// Windows argument parsing. Null becomes an empty string.
        /// </summary>
        private static string StripArgumentQuotes(string value)
        {
            return (value ?? "").Replace("\"", "").TrimEnd('\\');
        }


    }


}
