namespace Free_Youtube_Downloader.Classes
{
    /// <summary>
    /// Deserialization target for the player_response JSON of the video info page.
    /// </summary>
    public class Youtube
    {
        public VideoDetails videoDetails { get; set; }
    }

    public class VideoDetails
    {
        public string title { get; set; }
    }

    /// <summary>
    /// Deserialization target for the downloader's --dump-json output.
    /// </summary>
    public class Video
    {
        public string Title { get; set; }
    }
}
