using System;
using System.Threading;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// The outcome of an asynchronous communication command; called once, off the user interface thread.
    /// </summary>
    public delegate void asyncCommunicationDelegate(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, object a_tag);

    /// <summary>
    /// The progress of a running command.
    /// </summary>
    public class CProgressEventArgs : EventArgs
    {
        /// <summary>Constructor.</summary>
        public CProgressEventArgs(int a_nProgress, string a_strAction, bool a_bError)
        {
            progress = a_nProgress;
            action = a_strAction;
            error = a_bError;
        }

        /// <summary>The progress in percent, 0 to 100.</summary>
        public int progress { get; private set; }

        /// <summary>What the command does now.</summary>
        public string action { get; private set; }

        /// <summary>A parameter or the server has failed so far.</summary>
        public bool error { get; private set; }
    }

    /// <summary>
    /// A command has finished.
    /// </summary>
    public class CCommandDoneEventArgs : EventArgs
    {
        /// <summary>Constructor.</summary>
        public CCommandDoneEventArgs(bool a_bSuccessful, bool a_bAbortedByUser)
        {
            successful = a_bSuccessful;
            abortedByUser = a_bAbortedByUser;
        }

        /// <summary>Every parameter was transferred.</summary>
        public bool successful { get; private set; }

        /// <summary>The user stopped the command.</summary>
        public bool abortedByUser { get; private set; }
    }

    /// <summary>
    /// A command with progress display starts; it waits until signalReady is set.
    /// </summary>
    public class CCommunicationCommandStartEventArgs : EventArgs
    {
        /// <summary>Constructor.</summary>
        public CCommunicationCommandStartEventArgs(AutoResetEvent a_signalReady)
        {
            signalReady = a_signalReady;
        }

        /// <summary>Set by the progress display when it is ready.</summary>
        public AutoResetEvent signalReady { get; private set; }
    }
}
