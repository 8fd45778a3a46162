namespace Free_Youtube_Downloader.Classes
{
    /// <summary>
    /// State of a task in CustomThreadPool, as kept on its TaskItem and ClientHandler.
    /// </summary>
    public enum ThreadState
    {
        Nostarted,
        Working,
        Completed,
        Canceled,
        Aborted
    }
}
