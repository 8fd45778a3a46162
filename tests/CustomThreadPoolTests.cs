/*
 * Checks CustomThreadPool through its one shared instance. Tasks are added with AddThread, and
 * their state is then watched by polling GetThreadList with Wait.Until. A task shows in that list
 * only once the scheduler has started it, so StatusOf gives null while the task waits in the
 * queue. All tests share the pool, so tasks that other tests leave running stay in it. The test
 * that limits Max_Threads calls Clean first and sets the limit back to 32 in finally.
 */
using System;
using System.Linq;
using System.Threading;
using Free_Youtube_Downloader.Classes;
using Xunit;
using ThreadState = Free_Youtube_Downloader.Classes.ThreadState;

namespace Free_Youtube_Downloader.Tests
{
    public class CustomThreadPoolTests
    {
        /// <summary>
        /// Every test gets the same instance; xUnit builds a new class instance per test, so Start
        /// is called before each one.
        /// </summary>
        private readonly CustomThreadPool pool = CustomThreadPool.ThreadPool;

        public CustomThreadPoolTests()
        {
            pool.Start();
        }

        /// <summary>
        /// The status of the task in the pool; null while it is still queued.
        /// </summary>
        private ThreadState? StatusOf(ClientHandler handle)
        {
            // Also null once a task has left the list, as happens to a task cancelled while
            // queued.
            return pool.GetThreadList().FirstOrDefault(listed => listed.ID == handle.ID)?.Status;
        }

        [Fact]
        public void ATaskRunsCallsBackAndRaisesThreadPoolChanged()
        {
            int changes = 0;
            // Uses Interlocked, as the pool raises the event from its own threads.
            EventHandler changed = (sender, e) => Interlocked.Increment(ref changes);
            ThreadCallbackArgs result = null;
            pool.ThreadPoolChanged += changed;
            try
            {
                var handle = pool.AddThread(() => { }, args => result = args);

                // The callback's arguments arriving show that the task has ended.
                Assert.True(Wait.Until(() => result != null));
                Assert.True(result.HasSuccess);
                Assert.Equal(ThreadState.Completed, result.ExitStatus);
                Assert.Equal(ThreadState.Completed, StatusOf(handle));
                Assert.True(changes > 0);
            }
            finally
            {
                pool.ThreadPoolChanged -= changed;
            }
        }

        [Fact]
        public void AQueuedTaskThatIsCancelledNeverRuns()
        {
            bool ran = false;
            // The scheduler starts one task every 10 ms, so the last of these is still queued.
            for (int i = 0; i < 3; i++) pool.AddThread(() => { });
            var handle = pool.AddThread(() => ran = true);
            var next = pool.AddThread(() => ran = true);

            // Both are cancelled before the scheduler reaches them, so neither runs nor ever
            // appears in the list.
            pool.CancelThread(handle);
            pool.CancelThread(next);

            Thread.Sleep(500);
            Assert.False(ran);
            Assert.DoesNotContain(pool.GetThreadList(), listed => listed.ID == handle.ID || listed.ID == next.ID);
        }

        [Fact]
        public void ARunningTaskThatIsCancelledReportsCanceledAndRetryRunsItAgain()
        {
            int runs = 0;
            // The endless sleep keeps the task Working until it is cancelled; the final
            // CancelThread stops the retried run so it doesn't outlive the test.
            var handle = pool.AddThread(() => { Interlocked.Increment(ref runs); Thread.Sleep(Timeout.Infinite); });
            Assert.True(Wait.Until(() => runs == 1));

            pool.CancelThread(handle);
            Assert.True(Wait.Until(() => StatusOf(handle) == ThreadState.Canceled));

            pool.Retry(handle);
            Assert.True(Wait.Until(() => runs == 2));
            Assert.Equal(ThreadState.Working, StatusOf(handle));
            pool.CancelThread(handle);
        }

        [Fact]
        public void ATaskThatThrowsReportsAbortedToItsCallbackAndRetryRunsItAgain()
        {
            int runs = 0;
            ThreadCallbackArgs result = null;
            // Throws only on run 1, so run 1 ends Aborted with the exception as InnerException,
            // and the retried run 2 ends Completed.
            var handle = pool.AddThread(() => { if (Interlocked.Increment(ref runs) == 1) throw new InvalidOperationException(); }, args => result = args);

            Assert.True(Wait.Until(() => result != null));
            Assert.Equal(ThreadState.Aborted, StatusOf(handle));
            Assert.False(result.HasSuccess);
            Assert.IsType<InvalidOperationException>(result.InnerException);

            pool.Retry(handle);
            Assert.True(Wait.Until(() => StatusOf(handle) == ThreadState.Completed));
            Assert.Equal(2, runs);
        }

        [Fact]
        public void NoMoreThanMaxThreadsTasksRunAtOnce()
        {
            // The pool is emptied first so a task left by another test can't hold the single slot.
            pool.Clean();
            var release = new ManualResetEvent(false);
            pool.Max_Threads = 1;
            try
            {
                var first = pool.AddThread(() => release.WaitOne());
                var second = pool.AddThread(() => { });
                Assert.True(Wait.Until(() => StatusOf(first) == ThreadState.Working));

                Thread.Sleep(200);
                // Still queued behind first, since Max_Threads is 1.
                Assert.Null(StatusOf(second));

                release.Set();
                Assert.True(Wait.Until(() => StatusOf(second) == ThreadState.Completed));
            }
            finally
            {
                // The pool is shared, so the limit is put back for the other tests; setting
                // release again frees first if an assert failed before release.
                pool.Max_Threads = 32;
                release.Set();
            }
        }

        [Fact]
        public void CancelAllThreadCancelsEveryRunningTaskAndCleanEmptiesThePool()
        {
            var first = pool.AddThread(() => Thread.Sleep(Timeout.Infinite));
            var second = pool.AddThread(() => Thread.Sleep(Timeout.Infinite));
            Assert.True(Wait.Until(() => StatusOf(first) == ThreadState.Working && StatusOf(second) == ThreadState.Working));

            pool.CancelAllThread();
            Assert.True(Wait.Until(() => StatusOf(first) == ThreadState.Canceled && StatusOf(second) == ThreadState.Canceled));

            // Both tasks are Canceled at this point, and Clean leaves neither of them in the list.
            pool.Clean();
            Assert.Empty(pool.GetThreadList());
        }
    }
}
