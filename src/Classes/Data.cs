using System;
using System.Collections.Generic;
using System.Threading;


namespace Free_Youtube_Downloader.Classes
{
    /// <summary>
    /// Task Handler
    /// </summary>
    class TaskHandle
    {
        /// <summary>
        /// Set to null, together with Task and Callback, when the task is cancelled while still
        /// queued.
        /// </summary>
        public ClientHandler ClientHandle { get; set; } //Task handler
        public ThreadStart Task { get; set; } //Function delegate
        public Action<ThreadCallbackArgs> Callback { get; set; } //Callback function when task completed
    }

    /// <summary>
    /// Task item for Queue-data
    /// </summary>
    class TaskItem
    {
        /// <summary>
        /// Pool entry that pairs a handle with the thread running it. WorkerThread is replaced on
        /// Retry.
        /// </summary>
        public TaskHandle TaskHandler;
        public Thread WorkerThread;
        public ThreadState TaskStatus = ThreadState.Nostarted;
        /// <summary>
        /// MaxValue until the worker actually starts.
        /// </summary>
        public DateTime StartTime = DateTime.MaxValue;

    }

    /// <summary>
    /// Async-Thread handle
    /// </summary>
    public class ClientHandler
    {
        public Guid ID { get; internal set; } //Thread guid
        public int ThreadID { get; internal set; } //Thread Id
        public ThreadState Status { get; internal set; } //Thread status

        /// <summary>
        /// Guid.Empty and -1 mark a handle that is not yet registered or has no started thread.
        /// </summary>
        public ClientHandler()
        {
            this.ID = Guid.Empty;
            this.ThreadID = -1;
        }

        /// <summary>
        /// Snapshot copy. Later status changes on the pool's handle are not reflected in it.
        /// </summary>
        public ClientHandler Clone()
        {
            return new ClientHandler()
            {
                ID = this.ID,
                ThreadID = this.ThreadID,
                Status = this.Status
            };
        }
    }

    /// <summary>
    /// Callback function returned arguments
    /// </summary>
    public class ThreadCallbackArgs
    {
        public bool HasSuccess { get; internal set; } //Is completed or not
        public int ThreadID { get; internal set; } //Thread id
        public ThreadState ExitStatus { get; internal set; } //Return task status
        public Exception InnerException { get; internal set; } //Exception for error state only

        /// <summary>
        /// The defaults describe a successful completion. The pool overwrites them on failure.
        /// </summary>
        public ThreadCallbackArgs()
        {
            this.HasSuccess = true;
            this.ThreadID = -1;
            this.ExitStatus = ThreadState.Completed;
            this.InnerException = null;
        }
    }
}
