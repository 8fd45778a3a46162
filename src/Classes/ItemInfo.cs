/*
 * Carries one queued item's settings and live state between the form and Download. Download reads
 * the URL, command, names and flags, and writes the title, file name, size, speed and ETA.
 */
using System;

namespace Free_Youtube_Downloader.Classes
{
    public class ItemInfo
    {
        public string FileName { get; set; }
        public string VideoTitle { get; set; }
        public string VideoDescription { get; set; }
        public string VideoThumbnail { get; set; }
        public string VideoURL { get; set; }
        public string PlaylistURL { get; set; }
        public string VideoQuality { get; set; }
        public string VideoFormat { get; set; }
        public string Type { get; set; }
        public int Index { get; set; }
        public string Converter { get; set; }
        public string Website { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Base name of the temporary file, which Download uses to locate the finished file.
        /// </summary>
        public string TempName { get; set; }
        public string Extension { get; set; }
        /// <summary>
        /// Format template filled with the seven arguments {0} to {6} that Download builds.
        /// </summary>
        public string Command { get; set; }
        public string CRF { get; set; }
        public string Speed { get; set; }
        public string ETA { get; set; }
        public string Format { get; set; }
        public string Size { get; set; }
        public string Resolution { get; set; }
        public int Progress { get; set; }
        public string Duration { get; set; }
        public string Status { get; set; }
        public String ID { get; set; }
        public int ThreadID { get; set; }
        /// <summary>
        /// Download polls this once per downloader output line.
        /// </summary>
        public Boolean Cancelled { get; set; }
        public Boolean ParseTitle { get; set; }
    }
}
