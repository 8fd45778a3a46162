using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;


namespace Free_Youtube_Downloader.Classes
{
    /// <summary>
    /// CustomThreadPool, easy usage -> Avoid UI update crush
    /// </summary>
    public class CustomThreadPool
    {
        #region -- Singleton Instance --
        /// <summary>
        /// One process-wide pool reached through ThreadPool. The private constructor keeps this the
        /// only instance.
        /// </summary>
        private static readonly CustomThreadPool _threadPool = new CustomThreadPool(); //Singleton

        private CustomThreadPool()
        {
            this.Max_Threads = 32; //Set default Num of Threads
        }
        #endregion

        /// <summary>
        /// The scheduler sleeps this long between passes, so at most one queued task starts about
        /// every 10 ms, roughly 100 per second.
        /// </summary>
        private const int Scheduling_Interval = 10; //Spawn thread every 10 ms

        #region -- Properties --
        public int Max_Threads { get; set; }
        public static CustomThreadPool ThreadPool { get { return _threadPool; } }
        #endregion


        #region -- Core Section --

        #region --declaration--

        /// <summary>
        /// Tasks from AddThread wait here until the scheduler moves them into the pool. Guarded by
        /// syncLock.
        /// </summary>
        private Queue<TaskHandle> waitList; //Task Queue
        /// <summary>
        /// Every started task stays here, including finished and cancelled ones, until Clean.
        /// Guarded by criticalLock.
        /// </summary>
        private List<TaskItem> pool; //Thread Pool

        /// <summary>
        /// Both the scheduler and CancelThread take syncLock before criticalLock, which keeps the
        /// lock order consistent.
        /// </summary>
        private object syncLock = new object();
        private object criticalLock = new object();

        private Thread taskScheduler;
        #endregion

        /// <summary>
        /// Initialize the ThreadPool
        /// </summary>
        private void InitializeThreadPool()
        {
            // The early return makes Start a no-op while the scheduler lives. Running past it
            // replaces waitList and pool, dropping their contents.
            if (taskScheduler != null && taskScheduler.IsAlive) return; //The Thread Scheduler must be initialized for only once

            waitList = new Queue<TaskHandle>();
            pool = new List<TaskItem>();

            taskScheduler = new Thread(() =>
            {
                while (true)
                {
                    var isListChanged = false;

                    lock (syncLock)
                    {
                        // CancelThread empties a queued handle instead of removing it from the
                        // Queue, so such entries are discarded here.
                        while (waitList.Count > 0 && waitList.Peek().Task == null)
                        {
                            waitList.Dequeue();

                            isListChanged = true;
                        }

                        int running;
                        lock (criticalLock) { running = pool.Count(ti => ti.TaskStatus == ThreadState.Working || ti.TaskStatus == ThreadState.Nostarted); }

                        // A task waits in the queue while Max_Threads tasks are running.
                        if (waitList.Count > 0 && running < Max_Threads) //Execute one task at a time (Avoid data conflict & low efficiency)
                        {
                            var taskHandle = waitList.Peek();

                            lock (criticalLock)
                            {
                                var taskItem = new TaskItem();
                                taskItem.TaskStatus = ThreadState.Nostarted; //Haven't start yet
                                taskItem.TaskHandler = taskHandle;

                                // The worker is added to the pool and the handle dequeued while
                                // syncLock is held. CancelThread, which also takes syncLock,
                                // therefore always finds the task in one of the two lists.
                                AddThreadToPool(taskItem, true);

                                waitList.Dequeue();

                                isListChanged = true;
                            }
                        }
                    }

                    Thread.Yield();
                    Thread.Sleep(Scheduling_Interval); //Make thread-scheduler enter wait state

                    // The locks are released before observers are notified, so a handler does not
                    // run while the queue is held.
                    if (isListChanged) { CallbackListChanged(); Application.DoEvents(); } //For thread-safe
                }
            })
            { //var thread
                Priority = ThreadPriority.AboveNormal, //Thread Scheduling priority
                IsBackground = true //Work as background
            };

            taskScheduler.Start();
        }

        /// <summary>
        /// Notify External Observer
        /// </summary>
        private void CallbackListChanged()
        {
            // A control target (ISynchronizeInvoke) gets the event through BeginInvoke on its UI
            // thread without blocking this thread. Any other target runs synchronously on the
            // calling thread.
            if (ThreadPoolChanged != null)
            {
                var syncInvoke = ThreadPoolChanged.Target as ISynchronizeInvoke;

                if (syncInvoke == null)
                {
                    ThreadPoolChanged.DynamicInvoke(this, EventArgs.Empty);
                }
                else
                {
                    syncInvoke.BeginInvoke(ThreadPoolChanged, new object[] { this, EventArgs.Empty });
                }
            }
        }

        /// <summary>
        /// Add the task item to thread pool
        /// </summary>
        /// <param name="taskItem"></param>
        /// <param name="isNewTask"></param>
        private void AddThreadToPool(TaskItem taskItem, bool isNewTask = true)
        {
            //Add to pool
            taskItem.WorkerThread = new Thread(() =>
            {
                var isTaskStart = false;

                lock (taskItem)
                {
                    // Canceled and Aborted are accepted so that Retry can rerun the same TaskItem on a
                    // fresh thread.
                    if (taskItem.TaskStatus == ThreadState.Nostarted || taskItem.TaskStatus == ThreadState.Canceled || taskItem.TaskStatus == ThreadState.Aborted)
                    {
                        taskItem.TaskStatus = ThreadState.Working;
                        taskItem.TaskHandler.ClientHandle.Status = ThreadState.Working;
                        taskItem.StartTime = DateTime.Now; //Update start time
                        CallbackListChanged();
                        isTaskStart = true;
                    }
                }

                if (isTaskStart)
                {
                    var callbackArgs = new ThreadCallbackArgs();
                    callbackArgs.ThreadID = taskItem.WorkerThread.ManagedThreadId;

                    //Invoke task function
                    try
                    {
                        //Execute task function
                        taskItem.TaskHandler.Task();

                        // On abort only the client handle's status is updated here: CancelThread
                        // has already set TaskStatus to Canceled.
                        taskItem.TaskStatus = ThreadState.Completed; //End as completed
                        taskItem.TaskHandler.ClientHandle.Status = ThreadState.Completed;

                        callbackArgs.HasSuccess = true;
                        callbackArgs.ExitStatus = ThreadState.Completed;

                        CallbackListChanged();
                    }
                    catch (ThreadAbortException) //Task has been aborted
                    {
                        taskItem.TaskHandler.ClientHandle.Status = ThreadState.Canceled;

                        callbackArgs.HasSuccess = false;
                        callbackArgs.ExitStatus = ThreadState.Canceled;
                        CallbackListChanged();
                    }
                    catch (Exception ex) //Task error (Exception)
                    {
                        taskItem.TaskStatus = ThreadState.Aborted;
                        taskItem.TaskHandler.ClientHandle.Status = ThreadState.Aborted;

                        callbackArgs.HasSuccess = false;
                        callbackArgs.ExitStatus = ThreadState.Aborted;
                        callbackArgs.InnerException = ex;
                        CallbackListChanged();
                    }

                    lock (taskItem)
                    {
                        // The callback gets the completion or the failure, and CancelThread clears
                        // it, so a cancelled task never calls back. Callback exceptions are
                        // swallowed so they cannot end the worker.
                        if (taskItem.TaskHandler.Callback != null && taskItem.TaskStatus != ThreadState.Canceled)
                        {
                            try
                            {
                                taskItem.TaskHandler.Callback(callbackArgs);
                            }
                            catch { /* This catch only for call back used only */ }
                        }
                    }
                }

            })
            { //The thread context
                // The worker thread is named after the handle's Guid.
                Name = taskItem.TaskHandler.ClientHandle.ID.ToString(),
                IsBackground = true
            };

            taskItem.WorkerThread.Start();

            // Download reports row updates by Thread.CurrentThread.ManagedThreadId, so this ID
            // ties a grid row to its worker. A retry runs on a new thread and gets a new ID.
            taskItem.TaskHandler.ClientHandle.ThreadID = taskItem.WorkerThread.ManagedThreadId;

            // Retry passes false, so the existing TaskItem is reused and not added a second time.
            if (isNewTask) { lock (criticalLock) { pool.Add(taskItem); } }
        }
        #endregion

        #region -- Public Method --
        /// <summary>
        /// Start thread pool
        /// </summary>
        public void Start()
        {
            InitializeThreadPool();
        }

        /// <summary>
        /// Get the list of thread
        /// </summary>
        /// <returns></returns>
        public ClientHandler[] GetThreadList()
        {
            var list = new List<ClientHandler>();

            lock (criticalLock)
            {
                foreach (var task in this.pool)
                {
                    list.Add(task.TaskHandler.ClientHandle.Clone());
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Create a task (Thread) and add to execute-queue
        /// </summary>
        /// <param name="threadStart">Function delegate</param>
        /// <param name="callback">Callback function -> Handle thread exit info</param>
        /// <returns>Thread instance</returns>
        public ClientHandler AddThread(ThreadStart threadStart, Action<ThreadCallbackArgs> callback = null)
        {
            // A null delegate returns null instead of a handle, so callers must check the result.
            if (threadStart == null) return null; //Function instance cannot be null

            var taskHandle = new TaskHandle()
            {
                Task = threadStart, //Task function
                ClientHandle = new ClientHandler() { ID = Guid.NewGuid(), Status = ThreadState.Nostarted }, //Thread handler
                Callback = callback //Callback object
            };

            // waitList exists only after Start, so Start must run before the first AddThread.
            // Queued tasks run only once the scheduler picks them up.
            lock (syncLock) { waitList.Enqueue(taskHandle); } //Thread-safe

            return taskHandle.ClientHandle;
        }

        /// <summary>
        /// Cancel a task (thread)
        /// </summary>
        /// <param name="clientHandler"></param>
        public void CancelThread(ClientHandler clientHandler)
        {
            var isChanged = false;

            // The lock is held for the whole cancel, so the scheduler cannot move the task from
            // the queue into the pool halfway through.
            lock (_threadPool.syncLock) //Thread-safe
            {
                var taskHandle = _threadPool.waitList.FirstOrDefault(handler => handler.ClientHandle != null && handler.ClientHandle.ID == clientHandler.ID);

                if (taskHandle != null) //Remove from wait-list
                {
                    // Clearing the handle in place keeps the queue order. The scheduler drops the
                    // emptied entry once it reaches the head of the queue.
                    taskHandle.Task = null;
                    taskHandle.Callback = null;
                    taskHandle.ClientHandle = null;

                    isChanged = true;
                }
                else //Abort thread
                {
                    TaskItem item = null;

                    lock (_threadPool.criticalLock)
                    {
                        item = _threadPool.pool.FirstOrDefault(task => task.TaskHandler.ClientHandle.ID == clientHandler.ID);
                    }

                    if (item != null)
                    {
                        lock (item) //Thread-safe
                        {
                            // A completed task is left alone. Anything else is marked Canceled and
                            // loses its callback before the abort.
                            if (item.TaskStatus != ThreadState.Completed)
                            {
                                item.TaskHandler.Callback = null; //Ignore the callback invoking
                                item.TaskStatus = ThreadState.Canceled;
                                item.TaskHandler.ClientHandle.Status = ThreadState.Canceled;
                                isChanged = true;
                            }

                            if (item.TaskStatus == ThreadState.Canceled)
                            {
                                try
                                {
                                    item.TaskHandler.ClientHandle.Status = ThreadState.Canceled;
                                    // Abort raises ThreadAbortException in the worker, which
                                    // reports it as Canceled. Failures such as a thread that is
                                    // already finished are swallowed. The priority is set before
                                    // the abort: Mono ends the process when it is set on a thread
                                    // that the abort has already finished.
                                    item.WorkerThread.Priority = ThreadPriority.BelowNormal;
                                    item.WorkerThread.IsBackground = true;
                                    item.WorkerThread.Abort(); //Actual Operation
                                    isChanged = true;
                                }
                                catch //Resource process occupation or thread deny, you can log it
                                {
                                }
                            }
                        }
                    }
                }

                if (isChanged) CallbackListChanged();
            }
        }

        /// <summary>
        /// Cancel all tasks
        /// </summary>
        public void CancelAllThread()
        {
            // Queued tasks are cancelled first, so that none of them starts afterwards.
            List<ClientHandler> queued = null;
            lock (syncLock) { queued = waitList.Where(handle => handle.ClientHandle != null).Select(handle => handle.ClientHandle).ToList(); }

            foreach (var handle in queued)
            {
                CancelThread(handle);
            }

            List<TaskItem> temp = null;

            lock (criticalLock)
            {
                // The snapshot is taken under criticalLock, so CancelThread, which takes the same
                // lock, works from a copy and not the live list.
                temp = pool.Where(ti => ti.TaskStatus == ThreadState.Working || ti.TaskStatus == ThreadState.Nostarted).ToList();
            }

            foreach (var task in temp)
            {
                CancelThread(task.TaskHandler.ClientHandle);
            }
        }

        /// <summary>
        /// Re-download task
        /// </summary>
        /// <param name="clientHandler"></param>
        public void Retry(ClientHandler clientHandler)
        {
            TaskItem taskItem = null;

            lock (criticalLock)
            {
                taskItem = pool.Where(item => item.TaskHandler.ClientHandle.ID == clientHandler.ID).FirstOrDefault();
            }


            // Only Canceled or Aborted tasks are restarted. Working or Completed ones are ignored.
            if (taskItem == null || (taskItem.TaskStatus != ThreadState.Canceled && taskItem.TaskStatus != ThreadState.Aborted)) return;

            AddThreadToPool(taskItem, false);
        }

        /// <summary>
        /// Cancel all thread & clean the running-data
        /// </summary>
        public void Clean()
        {
            // Queued tasks are dropped first, so the scheduler cannot start new ones while the
            // running ones are being cancelled.
            lock (syncLock) { waitList.Clear(); }

            List<TaskItem> temp = null;

            lock (criticalLock)
            {
                temp = pool.Where(ti => ti.TaskStatus == ThreadState.Working || ti.TaskStatus == ThreadState.Nostarted).ToList();
            }

            foreach (var task in temp)
            {
                CancelThread(task.TaskHandler.ClientHandle);
            }

            lock (criticalLock) { pool.Clear(); }

            CallbackListChanged();
        }
        #endregion


        #region -- Event-Driven --
        /// <summary>
        /// Callback function -> Receive thread state updated info
        /// </summary>
        public event EventHandler ThreadPoolChanged;
        #endregion

    }
}
