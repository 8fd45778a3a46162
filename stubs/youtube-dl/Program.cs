// Stand-in for the youtube-dl program and the video site behind it, which can't be reached here.
// Its site is the folder "videos" beside it: video X (the v= value of a link, else the link's
// last path part, as in youtu.be/X) is X.json ({"id","title","duration"}) and its media X.mp4.
// It takes the options the downloader passes and answers in youtube-dl's own output lines.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

static class Program
{
    /// <summary>
    /// --proxy, --cookies and -f are read but never used: every download copies X.mp4, where
    /// youtube-dl would pick the format and fetch through the proxy with the cookies.
    /// </summary>
    static readonly string[] ValueOptions = { "-o", "-f", "--proxy", "--cookies", "--match-filter", "--audio-format", "--ffmpeg-location" };

    static int Main(string[] args)
    {
        var options = new Dictionary<string, string>();
        string url = null;
        for (int i = 0; i < args.Length; i++)
        {
            string[] pair = args[i].Split(new[] { '=' }, 2);
            if (Array.IndexOf(ValueOptions, pair[0]) >= 0)
                options[pair[0]] = pair.Length == 2 ? pair[1] : args[++i];
            else if (args[i].StartsWith("-"))
                options[args[i]] = "";
            else
                url = args[i];
        }

        // The program starts it as core\youtube-dl.exe, a backslash that only Windows reads as a folder.
        string self = typeof(Program).Assembly.Location.Replace('\\', Path.DirectorySeparatorChar);
        string videos = Path.Combine(Path.GetDirectoryName(self), "videos");
        if (options.ContainsKey("--rm-cache-dir"))
        {
            // Only prints youtube-dl's message and removes no folder, unlike youtube-dl, which
            // deletes its cache.
            Console.WriteLine("Removing cache dir " + Path.Combine(Path.GetTempPath(), "youtube-dl") + " .");
            return 0;
        }

        Match v = Regex.Match(url ?? "", @"[?&]v=([\w\-]+)");
        string id = v.Success ? v.Groups[1].Value : Regex.Match(url ?? "", @"([\w\-]+)/?$").Groups[1].Value;
        string json = Path.Combine(videos, id + ".json");
        string media = Path.Combine(videos, id + ".mp4");
        if (id == "" || !File.Exists(json) || !File.Exists(media))
        {
            Console.Error.WriteLine("ERROR: " + id + ": Video unavailable");
            return 1;
        }
        string text = File.ReadAllText(json);
        if (options.ContainsKey("--dump-json"))
        {
            Console.WriteLine(text);
            return 0;
        }

        var video = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(text);
        Console.WriteLine("[youtube] " + id + ": Downloading webpage");
        string filter;
        if (options.TryGetValue("--match-filter", out filter) && !PassesFilter(filter, Convert.ToDouble(video["duration"])))
        {
            Console.WriteLine("[download] " + video["title"] + " does not pass filter " + filter + ", skipping ..");
            return 0;
        }

        string target = (options.ContainsKey("-o") ? options["-o"] : "%(title)s-%(id)s.%(ext)s")
            .Replace("%(ext)s", "mp4").Replace("%(id)s", id).Replace("%(title)s", video["title"].ToString());
        Console.WriteLine("[download] Destination: " + target);
        CopyInPieces(media, target);

        if (options.ContainsKey("-x"))
        {
            // Without --audio-format this gives mp3, where youtube-dl defaults to best; the file
            // is only copied under the new extension, not converted by ffmpeg.
            string audio = Path.ChangeExtension(target, options.ContainsKey("--audio-format") ? options["--audio-format"] : "mp3");
            Console.WriteLine("[ffmpeg] Destination: " + audio);
            File.Copy(target, audio, true);
            File.Delete(target);
            Console.WriteLine("Deleting original file " + target + " (pass -k to keep)");
        }
        return 0;
    }

    static bool PassesFilter(string filter, double duration)
    {
        Match m = Regex.Match(filter, @"duration\s*(<=|>=|!=|<|>|=)\s*(\d+)");
        // A filter with no duration comparison passes, and other conditions are ignored, whereas
        // youtube-dl checks every condition.
        if (!m.Success) return true;
        double limit = double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
        switch (m.Groups[1].Value)
        {
            case "<": return duration < limit;
            case "<=": return duration <= limit;
            case ">": return duration > limit;
            case ">=": return duration >= limit;
            case "=": return duration == limit;
            default: return duration != limit;
        }
    }

    static void CopyInPieces(string source, string target)
    {
        const int pieces = 20;
        var watch = Stopwatch.StartNew();
        using (FileStream input = File.OpenRead(source))
        using (FileStream output = File.Create(target))
        {
            long total = input.Length;
            var buffer = new byte[Math.Max(1, (total + pieces - 1) / pieces)];
            int read;
            while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
                output.Flush();
                Thread.Sleep(100);
                double speed = output.Position / Math.Max(watch.Elapsed.TotalSeconds, 0.001);
                var eta = TimeSpan.FromSeconds((total - output.Position) / speed);
                Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[download] {0,5:0.0}% of {1} at {2}/s ETA {3:mm\\:ss}",
                    100.0 * output.Position / total, Bytes(total), Bytes(speed), eta));
            }
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[download] 100% of {0} in {1:mm\\:ss}", Bytes(total), watch.Elapsed));
        }
    }

    static string Bytes(double count)
    {
        string[] units = { "B", "KiB", "MiB", "GiB" };
        int unit = 0;
        for (; count >= 1024 && unit < units.Length - 1; unit++) count /= 1024;
        return count.ToString("0.00", CultureInfo.InvariantCulture) + units[unit];
    }
}
