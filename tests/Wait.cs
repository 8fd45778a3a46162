using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// The tests share the pool singleton, the settings and one display: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Free_Youtube_Downloader.Tests
{
    static class Wait
    {
        /// <summary>
        /// Pumps this thread's window messages until condition holds; false after 30 seconds.
        /// </summary>
        public static bool Until(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(30)) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
