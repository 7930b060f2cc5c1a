/*
 * Creates background threads, which do not keep the process alive, and records each one in a
 * static list so that CloseAllThreads can abort those still running.
 */
using System.Threading;
using System.Collections.Generic;

namespace Accelerator
{
    public static class ThreadDispenser
    {
        // Hack to make sure that threads are closed when the application closes
        private static List<Thread> threads = new List<Thread>();

        public static Thread GetThread(ThreadStart target)
        {
            Thread result = new Thread(target);
            result.IsBackground = true;
            threads.Add(result);
            return result;
        }

        public static Thread GetParameterizedThread(ParameterizedThreadStart target)
        {
            Thread t = new Thread(target);
            t.IsBackground = true;
            threads.Add(t);
            return t;
        }

        /// <summary>
        /// Always takes the first entry, aborts it if it is alive, and removes it, until the list
        /// is empty. Finished or never-started threads are simply dropped.
        /// </summary>
        public static void CloseAllThreads()
        {
            int i = 0;
            while (threads.Count > 0)
            {
                Thread t = threads[i];
                if (t.IsAlive)
                    t.Abort();
                threads.Remove(t);
            }
        }

        /// <summary>
        /// Counts every registered thread, finished ones included, until CloseAllThreads empties
        /// the list.
        /// </summary>
        public static int AmountOfThreads
        {
            get { return threads.Count; }
        }
    }
}
