using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// Runs methods on the thread of a window, through the window's dispatcher.
    /// </summary>
    public class CWPFInvokeWrapper : CInvokeWrapper
    {
        private Dispatcher m_dispatcher;

        /// <summary>
        /// Constructor: the methods run on the thread of a_window.
        /// </summary>
        public CWPFInvokeWrapper(Window a_window)
        {
            m_dispatcher = a_window.Dispatcher;
        }

        /// <summary>
        /// A new wrapper for the window.
        /// </summary>
        public static implicit operator CWPFInvokeWrapper(Window a_window)
        {
            return new CWPFInvokeWrapper(a_window);
        }

        /// <summary>
        /// The thread of the window's dispatcher.
        /// </summary>
        protected override Thread targetThread
        {
            get { return m_dispatcher.Thread; }
        }

        /// <summary>
        /// Queues the action in the window's dispatcher.
        /// </summary>
        protected override void post(Action a_action)
        {
            m_dispatcher.BeginInvoke(a_action);
        }
    }
}
