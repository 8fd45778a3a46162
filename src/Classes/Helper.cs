using System;
using System.Text.RegularExpressions;

namespace Free_Youtube_Downloader.Classes
{
    public static class Helper
    {

        /// <summary>
        /// Check whether the Youtube URL is valid or not.
        /// </summary>
        /// <param name="link"><string> Youtube URL</param>
        /// <returns>
        /// if the URL is valid, return true. Otherwise, return false
        /// </returns>
        public static bool IsValidYoutubeLink(string link)
        {
            // Optional scheme, optional www or m subdomain, youtube.com or youtu.be, an optional
            // path prefix, then an id made of word characters or dashes.
            String pattern = @"^((?:https?:)?\/\/)?((?:www|m)\.)?((?:youtube\.com|youtu.be))(\/(?:[\w\-]+\?v=|embed\/|v\/)?)([\w\-]+)(\S+)?$";
            // Regex.IsMatch throws ArgumentNullException for a null link.
            return Regex.IsMatch(link, pattern);

        }



    }
}
