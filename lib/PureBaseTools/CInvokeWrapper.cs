using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace IXRIRIO.PureBaseTools
{
    /// <summary>
    /// Runs methods on the thread that owns the user interface. Calls from other threads are kept
    /// in one queue per target thread, shared by every wrapper of that thread, so a thread that
    /// polls with pumpInvokes also serves the calls made through other wrappers.
    /// </summary>
    public abstract class CInvokeWrapper
    {
        private class CInvokeJob
        {
            internal Delegate m_method;
            internal object[] m_args;
            internal object m_result;
            internal Exception m_exception;
            internal ManualResetEvent m_done;
        }

        private static readonly Dictionary<Thread, Queue<CInvokeJob>> m_queues = new Dictionary<Thread, Queue<CInvokeJob>>();

        /// <summary>
        /// The thread the methods are run on.
        /// </summary>
        protected abstract Thread targetThread { get; }

        /// <summary>
        /// Asks the target thread to run the action soon, through its own message loop.
        /// </summary>
        protected abstract void post(Action a_action);

        /// <summary>
        /// True when the caller is not on the target thread.
        /// </summary>
        public bool isInvokeRequired
        {
            get { return Thread.CurrentThread != targetThread; }
        }

        /// <summary>
        /// Runs the method on the target thread and waits for its result.
        /// </summary>
        public object invoke(Delegate a_method, params object[] a_args)
        {
            if (!isInvokeRequired)
            {
                return call(a_method, a_args);
            }
            CInvokeJob tmpJob = enqueue(a_method, a_args, new ManualResetEvent(false));
            tmpJob.m_done.WaitOne();
            tmpJob.m_done.Close();
            if (tmpJob.m_exception != null)
            {
                ExceptionDispatchInfo.Capture(tmpJob.m_exception).Throw();
            }
            return tmpJob.m_result;
        }

        /// <summary>
        /// Queues the method for the target thread and returns at once.
        /// </summary>
        public void beginInvoke(Delegate a_method, params object[] a_args)
        {
            enqueue(a_method, a_args, null);
        }

        /// <summary>
        /// Runs the queued methods of the calling thread now. A thread that waits in a loop calls
        /// this, so that other threads' invokes do not wait for it.
        /// </summary>
        public void pumpInvokes()
        {
            while (true)
            {
                CInvokeJob tmpJob;
                lock (m_queues)
                {
                    Queue<CInvokeJob> tmpQueue;
                    if (!m_queues.TryGetValue(Thread.CurrentThread, out tmpQueue) || tmpQueue.Count == 0)
                    {
                        return;
                    }
                    tmpJob = tmpQueue.Dequeue();
                }
                try
                {
                    tmpJob.m_result = call(tmpJob.m_method, tmpJob.m_args);
                }
                catch (Exception e)
                {
                    if (tmpJob.m_done == null)
                    {
                        throw;
                    }
                    tmpJob.m_exception = e;
                }
                finally
                {
                    if (tmpJob.m_done != null)
                    {
                        tmpJob.m_done.Set();
                    }
                }
            }
        }

        private CInvokeJob enqueue(Delegate a_method, object[] a_args, ManualResetEvent a_done)
        {
            CInvokeJob tmpJob = new CInvokeJob { m_method = a_method, m_args = a_args, m_done = a_done };
            lock (m_queues)
            {
                Queue<CInvokeJob> tmpQueue;
                if (!m_queues.TryGetValue(targetThread, out tmpQueue))
                {
                    tmpQueue = new Queue<CInvokeJob>();
                    m_queues[targetThread] = tmpQueue;
                }
                tmpQueue.Enqueue(tmpJob);
            }
            post(pumpInvokes);
            return tmpJob;
        }

        private static object call(Delegate a_method, object[] a_args)
        {
            try
            {
                return a_method.DynamicInvoke(a_args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                return null;
            }
        }
    }
}
