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
            return pool.GetThreadList().FirstOrDefault(listed => listed.ID == handle.ID)?.Status;
        }

        [Fact]
        public void ATaskRunsCallsBackAndRaisesThreadPoolChanged()
        {
            int changes = 0;
            EventHandler changed = (sender, e) => Interlocked.Increment(ref changes);
            ThreadCallbackArgs result = null;
            pool.ThreadPoolChanged += changed;
            try
            {
                var handle = pool.AddThread(() => { }, args => result = args);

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

            pool.CancelThread(handle);

            Thread.Sleep(500);
            Assert.False(ran);
            Assert.DoesNotContain(pool.GetThreadList(), listed => listed.ID == handle.ID);
        }

        [Fact]
        public void ARunningTaskThatIsCancelledReportsCanceledAndRetryRunsItAgain()
        {
            int runs = 0;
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
        public void ATaskThatThrowsReportsAbortedAndDoesNotCallBack()
        {
            bool calledBack = false;
            var handle = pool.AddThread(() => throw new InvalidOperationException(), args => calledBack = true);

            Assert.True(Wait.Until(() => StatusOf(handle) == ThreadState.Aborted));
            Assert.False(calledBack);
        }

        [Fact]
        public void CancelAllThreadCancelsEveryRunningTaskAndCleanEmptiesThePool()
        {
            var first = pool.AddThread(() => Thread.Sleep(Timeout.Infinite));
            var second = pool.AddThread(() => Thread.Sleep(Timeout.Infinite));
            Assert.True(Wait.Until(() => StatusOf(first) == ThreadState.Working && StatusOf(second) == ThreadState.Working));

            pool.CancelAllThread();
            Assert.True(Wait.Until(() => StatusOf(first) == ThreadState.Canceled && StatusOf(second) == ThreadState.Canceled));

            pool.Clean();
            Assert.Empty(pool.GetThreadList());
        }
    }
}
