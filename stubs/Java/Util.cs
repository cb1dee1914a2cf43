// Stand-in for the Android host: the Java.Util and Java.Util.Concurrent types the app calls.
// The fixed thread pool runs its tasks on real threads.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Java.Lang;

namespace Java.Util
{
    public interface IEnumeration
    {
        bool HasMoreElements { get; }

        Java.Lang.Object NextElement();
    }

    public class Collections : Java.Lang.Object
    {
        /// <summary>The enumeration's remaining elements, in order.</summary>
        public static IList List(IEnumeration e)
        {
            var list = new ArrayList();
            while (e.HasMoreElements) list.Add(e.NextElement());
            return list;
        }
    }
}

namespace Java.Util.Concurrent
{
    public interface IExecutorService
    {
        void Execute(IRunnable command);

        void Shutdown();
    }

    public class Executors : Java.Lang.Object
    {
        public static IExecutorService NewFixedThreadPool(int nThreads)
        {
            if (nThreads <= 0) throw new IllegalArgumentException();
            return new FixedThreadPool(nThreads);
        }

        /// <summary>
        /// Up to nThreads worker threads, started as tasks arrive, take tasks from one queue in order.
        /// After Shutdown the queued tasks still run, then the workers end.
        /// </summary>
        sealed class FixedThreadPool : Java.Lang.Object, IExecutorService
        {
            static int poolCount;
            readonly int size;
            readonly int poolNo;
            readonly BlockingCollection<IRunnable> queue = new BlockingCollection<IRunnable>();
            readonly List<Thread> workers = new List<Thread>();

            public FixedThreadPool(int size)
            {
                this.size = size;
                poolNo = Interlocked.Increment(ref poolCount);
            }

            public void Execute(IRunnable command)
            {
                if (command == null) throw new ArgumentNullException("command");
                lock (workers)
                {
                    if (queue.IsAddingCompleted) throw new InvalidOperationException("the pool is shut down");
                    queue.Add(command);
                    if (workers.Count < size)
                    {
                        var t = new Thread(Work) { IsBackground = true, Name = "pool-" + poolNo + "-thread-" + (workers.Count + 1) };
                        workers.Add(t);
                        t.Start();
                    }
                }
            }

            void Work()
            {
                foreach (IRunnable task in queue.GetConsumingEnumerable())
                {
                    try { task.Run(); }
                    catch (System.Exception e)
                    {
                        // As in Java, a task's uncaught exception is printed and the pool goes on.
                        Console.Error.WriteLine("Exception in thread \"" + Thread.CurrentThread.Name + "\" " + e);
                    }
                }
            }

            public void Shutdown()
            {
                lock (workers) queue.CompleteAdding();
            }
        }
    }
}
