using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Reads and writes the device through the communication server (setting "serverName", "host:port").
    /// One worker thread runs the commands one at a time and keeps the server connection open; the events
    /// for the user interface go through invokeObject.
    /// </summary>
    public class CTV4CommunicationManager
    {
        private const string SERVER_NAME_KEY = "serverName";
        private const int TIMEOUT = 5000;
        private const int ONLINE_CYCLE = 1000;

        /// <summary>
        /// Every Add happens under lock(m_queue) and checks m_bShutDown first. CompleteAdding takes
        /// the same lock, so no job is added after it, where Add would throw.
        /// </summary>
        private readonly BlockingCollection<Action> m_queue = new BlockingCollection<Action>();
        /// <summary>
        /// Held for a whole online cycle, so goOffline can wait for a running cycle to end.
        /// </summary>
        private readonly object m_cycleLock = new object();
        private Thread m_thread;
        private CServerConnection m_connection;
        private volatile bool m_bOnline;
        private volatile bool m_bAbort;
        private volatile bool m_bShutDown;
        private volatile bool m_bBusy;
        /// <summary>
        /// Changed only in updateDeviceOpen, under lock(m_queue).
        /// </summary>
        private bool m_bDeviceOpen;
        /// <summary>
        /// When the next online cycle is due; run derives its wait from it.
        /// </summary>
        private DateTime m_nextCycle;

        /// <summary>The handler of communicationCommandDoneEvent.</summary>
        public delegate void communicationCommandDoneEventHandler(object a_sender, CCommandDoneEventArgs a_args);

        /// <summary>isDeviceConnectionOpen changed.</summary>
        public event EventHandler isDeviceConnectionOpenChangedEvent;

        /// <summary>isOnlineMode changed; raised on the user interface thread.</summary>
        public event EventHandler isOnlineModeChangedEvent;

        /// <summary>Online mode lost the server or a parameter failed; raised on the user interface thread.</summary>
        public event EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent;

        /// <summary>Progress of a complete read or write; raised on the user interface thread.</summary>
        public event EventHandler<CProgressEventArgs> progressChangedEvent;

        /// <summary>A complete read or write starts; raised asynchronously on the user interface thread.</summary>
        public event EventHandler<CCommunicationCommandStartEventArgs> communicationCommandStartEvent;

        /// <summary>A device command has finished; raised on the user interface thread.</summary>
        public event communicationCommandDoneEventHandler communicationCommandDoneEvent;

        /// <summary>The database whose current tree is transferred.</summary>
        public CBaseDatabase database { get; set; }

        /// <summary>Marshals the events to the user interface thread; while null no event is raised.</summary>
        public CInvokeWrapper invokeObject { get; set; }

        /// <summary>A parameter error in online mode ends the online mode.</summary>
        public bool stopOnlineModeOnError { get; set; }

        /// <summary>A device command runs or online mode is on.</summary>
        public bool isDeviceConnectionOpen
        {
            get { return m_bDeviceOpen; }
        }

        /// <summary>The device is read cyclically.</summary>
        public bool isOnlineMode
        {
            get { return m_bOnline; }
        }

        /// <summary>The connection to the communication server is open.</summary>
        public bool isServerConnected
        {
            get { return m_connection != null; }
        }

        /// <summary>The communication server, "host:port".</summary>
        public string serverName
        {
            get { return CSettingsManager.getValue(SERVER_NAME_KEY) ?? ""; }
        }

        /// <summary>The name of the server dialog.</summary>
        public string serverDialogName
        {
            get { return CWPFCommonLanguages.rm.getString("strCommServerDialog"); }
        }

        /// <summary>There is a current protocol whose port can be set.</summary>
        public bool hasConnectionDialog
        {
            get { return currentProtocol != null; }
        }

        /// <summary>The name of the connection dialog.</summary>
        public string connectionDialogName
        {
            get { return CWPFCommonLanguages.rm.getString("strCommConnectionDialog"); }
        }

        /// <summary>The module has a bus address parameter.</summary>
        public bool hasAddressingDialog
        {
            get { return database != null && database.currentMainTable.address != null; }
        }

        /// <summary>
        /// The name of the addressing dialog, in the database's language: Options > Language
        /// switches that language before this library's and then reads the name.
        /// </summary>
        public string addressingDialogName
        {
            get { return CWPFCommonLanguages.rm.getStringInLanguage("strCommAddressingDialog", database.language); }
        }

        private CSdcTable currentProtocol
        {
            get
            {
                CMainTable tmpMain = database == null ? null : database.currentMainTable;
                int nIndex = tmpMain == null ? -1 : tmpMain.sdcCurrentProtocolIndex;
                return nIndex >= 0 && nIndex < tmpMain.sdcProtcolTables.Length ? tmpMain.sdcProtcolTables[nIndex] as CSdcTable : null;
            }
        }

        /// <summary>Reads every readable parameter of the current tree, with progress display.</summary>
        public void beginReadCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag)
        {
            // The tree is walked on the worker thread when the command runs, not when it is
            // queued.
            enqueue(() => runCommand(true, () => parametersOf(new[] { database.currentTreeTable.rootNode }, n => n.isItemReadable), null, true, a_callback, a_tag));
        }

        /// <summary>Writes every writeable parameter of the current tree.</summary>
        /// <param name="a_bShowProgress">Show the progress display.</param>
        public void beginWriteCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag, bool a_bShowProgress)
        {
            enqueue(() => runCommand(false, () => parametersOf(new[] { database.currentTreeTable.rootNode }, n => n.isItemWriteable), null, a_bShowProgress, a_callback, a_tag));
        }

        /// <summary>Writes the writeable parameters of the nodes, directories with everything below them.
        /// The options 1 to 4 have no meaning in the server protocol.</summary>
        /// <param name="a_bNoProgress">True: no progress display (live writes while editing).</param>
        public void beginWriteTreeNodes(IBaseTreeNode[] a_nodes, bool a_bOption1, bool a_bOption2, bool a_bOption3, bool a_bNoProgress, asyncCommunicationDelegate a_callback, bool a_bOption4, object a_tag)
        {
            // Values are taken now on the caller's thread, so edits made before the worker runs do
            // not change what is written.
            Dictionary<CBaseParameter, string> tmpValues = parametersOf(a_nodes, n => n.isItemWriteable).ToDictionary(p => p, p => p.getInvariantValue());
            enqueue(() => runCommand(false, () => tmpValues.Keys, null, !a_bNoProgress, a_callback, a_tag, tmpValues));
        }

        /// <summary>Starts reading the visible readable parameters about every second.</summary>
        public void goOnline()
        {
            if (m_bOnline || m_bShutDown)
            {
                return;
            }
            // Set before the job is queued so run already waits with a timeout. m_nextCycle = now
            // makes the first cycle due at once.
            m_bOnline = true;
            m_nextCycle = DateTime.Now;
            raise(isOnlineModeChangedEvent, this, EventArgs.Empty);
            updateDeviceOpen();
            enqueue(onlineCycle);
        }

        /// <summary>Ends online mode; a running cycle has stopped when this returns.</summary>
        public void goOffline()
        {
            if (!m_bOnline)
            {
                return;
            }
            m_bOnline = false;
            // Waits at most TIMEOUT (5 s); a cycle still running after that is not waited for. A
            // cycle checks m_bOnline before each parameter, so it ends after the current transfer.
            if (Monitor.TryEnter(m_cycleLock, TIMEOUT))
            {
                Monitor.Exit(m_cycleLock);
            }
            raise(isOnlineModeChangedEvent, this, EventArgs.Empty);
            updateDeviceOpen();
        }

        /// <summary>Shows the dialog of the current protocol's device port.</summary>
        public void beginShowConnectionDialog(asyncCommunicationDelegate a_callback, object a_tag)
        {
            CSdcTable tmpProtocol = currentProtocol;
            // The dialog runs synchronously on the user interface thread. Without a protocol it is
            // not shown, and the callback reports a failure not caused by the user.
            bool bOk = tmpProtocol != null && onUi(() => CCommunicationDialogs.showConnectionDialog(tmpProtocol, connectionDialogName));
            // The callback goes through the queue, so it runs on the worker thread after the
            // commands queued before it.
            finish(a_callback, bOk, tmpProtocol != null && !bOk, a_tag);
        }

        /// <summary>Shows the dialog of the server name, stores it and connects to that server.</summary>
        public void beginShowServerDialog(asyncCommunicationDelegate a_callback, object a_tag)
        {
            string strName = onUi(() => CCommunicationDialogs.showServerDialog(serverDialogName, serverName));
            if (strName == null)
            {
                finish(a_callback, false, true, a_tag);
                return;
            }
            // Stored before connecting, so a failed connection still keeps the new name.
            CSettingsManager.setValue(SERVER_NAME_KEY, strName);
            enqueue(() =>
            {
                // The old connection is closed first; connect reads serverName, which now holds
                // the new name.
                closeConnection();
                bool bOk = true;
                try
                {
                    connect();
                }
                catch (IOException)
                {
                    bOk = false;
                }
                if (a_callback != null)
                {
                    a_callback(bOk, false, false, false, a_tag);
                }
            });
        }

        /// <summary>Shows the dialog of the bus address and writes the new address to the device at the old one.</summary>
        public void beginShowAddressingDialog(asyncCommunicationDelegate a_callback, object a_tag)
        {
            CBaseParameter tmpAddress = hasAddressingDialog ? database.currentMainTable.address : null;
            // Taken before the dialog changes the address parameter. bus reads that parameter, so
            // afterwards it would return the new address, but the write must reach the device at
            // the old one.
            string strOldBus = bus;
            TParameterDataSource tmpOldSource = tmpAddress == null ? TParameterDataSource.PARAMETER_DATA_NONE : tmpAddress.parameterSource;
            if (tmpAddress == null || !onUi(() => CCommunicationDialogs.showAddressingDialog(tmpAddress, addressingDialogName)))
            {
                finish(a_callback, false, tmpAddress != null, a_tag);
                return;
            }
            // Decided after the dialog. Without a device address or write flag the list is empty,
            // and the command succeeds without any transfer.
            bool bOnDevice = tmpAddress.deviceAddress >= 0 && tmpAddress.writeFlag;
            asyncCommunicationDelegate tmpDone = (bOk, bConverted, bByUser, bByOther, tag) =>
            {
                if (!bOk)
                {
                    // On a failure or abort the parameter gets back its old value and data source.
                    tmpAddress.setInvariantValue(strOldBus, tmpOldSource);
                }
                if (a_callback != null)
                {
                    a_callback(bOk, bConverted, bByUser, bByOther, tag);
                }
            };
            enqueue(() => runCommand(false, () => bOnDevice ? new[] { tmpAddress } : new CBaseParameter[0], strOldBus, false, tmpDone, a_tag));
        }

        /// <summary>Aborts the running command.</summary>
        public void stopCommunication()
        {
            m_bAbort = true;
        }

        /// <summary>Stops the worker thread and closes the server connection; no events follow.</summary>
        public void shutDownCommunication()
        {
            // Order matters: the flag first makes enqueue reject new jobs and raise drop events.
            // m_bAbort then ends the loop of a running command.
            m_bShutDown = true;
            m_bOnline = false;
            m_bAbort = true;
            lock (m_queue)
            {
                // Once the queue is empty, TryTake returns at once and IsCompleted ends the worker
                // loop.
                m_queue.CompleteAdding();
            }
            if (m_thread != null)
            {
                // Waits at most 5 s; the thread is a background thread, so it does not keep the
                // process alive.
                m_thread.Join(TIMEOUT);
            }
            closeConnection();
        }

        private string bus
        {
            get
            {
                CBaseParameter tmpAddress = database == null ? null : database.currentMainTable.address;
                // "0" when the module has no address parameter.
                return tmpAddress == null ? "0" : tmpAddress.getInvariantValue();
            }
        }

        private void enqueue(Action a_job)
        {
            lock (m_queue)
            {
                if (m_bShutDown)
                {
                    return;
                }
                if (m_thread == null)
                {
                    // Started on the first queued job and never restarted.
                    m_thread = new Thread(run) { IsBackground = true, Name = "Communication" };
                    m_thread.Start();
                }
                m_queue.Add(a_job);
            }
        }

        private void run()
        {
            while (!m_queue.IsCompleted)
            {
                Action tmpJob;
                // Online: the milliseconds until the next cycle, never below 0; offline:
                // unlimited. A cycle runs only when the wait times out, so queued jobs run first
                // and push it back.
                int nWait = m_bOnline ? Math.Max(0, (int)(m_nextCycle - DateTime.Now).TotalMilliseconds) : Timeout.Infinite;
                if (m_queue.TryTake(out tmpJob, nWait))
                {
                    tmpJob();
                }
                else if (m_bOnline)
                {
                    onlineCycle();
                }
            }
        }

        private void runCommand(bool a_bRead, Func<IEnumerable<CBaseParameter>> a_parameters, string a_strBus, bool a_bProgress, asyncCommunicationDelegate a_callback, object a_tag, Dictionary<CBaseParameter, string> a_values = null)
        {
            // Each command clears an abort request made before it started, unless shutting down.
            m_bAbort = m_bShutDown;
            m_bBusy = true;
            updateDeviceOpen();
            string strAction = CWPFCommonLanguages.rm.getString(a_bRead ? "strCommReading" : "strCommWriting");
            if (a_bProgress && invokeObject != null && communicationCommandStartEvent != null)
            {
                CCommunicationCommandStartEventArgs tmpStart = new CCommunicationCommandStartEventArgs(new AutoResetEvent(false));
                raise(communicationCommandStartEvent, this, tmpStart);
                // The start event is raised asynchronously; the command waits up to 5 s for the
                // user interface to signal it is ready.
                tmpStart.signalReady.WaitOne(TIMEOUT);
            }
            List<CBaseParameter> tmpList = a_parameters().ToList();
            bool bOk = true;
            try
            {
                for (int i = 0; i < tmpList.Count && !m_bAbort; i++)
                {
                    // Percent done, e.g. 3 of 8 parameters gives 37. The loop body runs only when
                    // Count > 0, so there is no division by zero.
                    progress(a_bProgress, i * 100 / tmpList.Count, strAction, !bOk);
                    // One failed parameter makes the whole command fail, but the remaining ones
                    // are still transferred.
                    bOk &= transfer(tmpList[i], a_bRead, a_strBus ?? bus, a_values == null ? tmpList[i].getInvariantValue() : a_values[tmpList[i]]);
                }
                progress(a_bProgress, 100, strAction, !bOk);
            }
            catch (IOException e)
            {
                // The server connection is lost: the command ends here, and transfer has already
                // closed the connection.
                bOk = false;
                progress(a_bProgress, 100, CWPFCommonLanguages.rm.getString("strCommServerUnreachable") + ": " + e.Message, true);
            }
            // Read once so the event and the callback report the same abort state.
            bool bAborted = m_bAbort;
            m_bBusy = false;
            updateDeviceOpen();
            raise(communicationCommandDoneEvent, this, new CCommandDoneEventArgs(bOk && !bAborted, bAborted));
            if (a_callback != null)
            {
                a_callback(bOk && !bAborted, false, bAborted, false, a_tag);
            }
        }

        private void onlineCycle()
        {
            lock (m_cycleLock)
            {
                if (!m_bOnline)
                {
                    return;
                }
                // Timed from the cycle's start: a cycle taking longer than 1000 ms makes the next
                // one due at once.
                m_nextCycle = DateTime.Now.AddMilliseconds(ONLINE_CYCLE);
                bool bError = false;
                try
                {
                    foreach (CBaseParameter tmpPar in parametersOf(new[] { database.currentTreeTable.rootNode }, n => n.isItemVisible && n.isItemReadable))
                    {
                        if (!m_bOnline)
                        {
                            // Leaving mid-cycle raises no problem event.
                            return;
                        }
                        bError |= !transfer(tmpPar, true, bus, null);
                    }
                }
                catch (IOException)
                {
                    stopOnline();
                    raise(onlineModeProblemEvent, this, new COnlineProblemEventArgs(COnlineProblemEventArgs.OnlineModeProblemType.connectionLost));
                    return;
                }
                if (bError)
                {
                    raise(onlineModeProblemEvent, this, new COnlineProblemEventArgs(COnlineProblemEventArgs.OnlineModeProblemType.error));
                    // The error event follows every cycle with a failed parameter; online mode
                    // ends only if stopOnlineModeOnError is set.
                    if (stopOnlineModeOnError)
                    {
                        stopOnline();
                    }
                }
            }
        }

        private void stopOnline()
        {
            m_bOnline = false;
            raise(isOnlineModeChangedEvent, this, EventArgs.Empty);
            updateDeviceOpen();
        }

        private bool transfer(CBaseParameter a_parameter, bool a_bRead, string a_strBus, string a_strValue)
        {
            CSdcTable tmpProtocol = currentProtocol;
            string strPort = tmpProtocol == null ? "" : tmpProtocol.port;
            try
            {
                // Connects on demand, so the first transfer after a closed connection reconnects.
                CServerConnection tmpConnection = m_connection ?? connect();
                if (!a_bRead)
                {
                    tmpConnection.write(strPort, a_strBus, a_parameter.deviceAddress, a_strValue);
                }
                else
                {
                    string strValue = tmpConnection.read(strPort, a_strBus, a_parameter.deviceAddress);
                    // The value is set only when the value or its data source differs, so an
                    // unchanged reading does not set the parameter again every cycle.
                    if (strValue != a_parameter.getInvariantValue() || a_parameter.parameterSource != TParameterDataSource.PARAMETER_DATA_DEVICE)
                    {
                        a_parameter.setInvariantValue(strValue, TParameterDataSource.PARAMETER_DATA_DEVICE);
                    }
                }
                a_parameter.errorMessage = null;
                a_parameter.lastDeviceTime = DateTime.Now;
                return true;
            }
            catch (IOException)
            {
                // A server failure drops the connection and ends the whole command or cycle.
                // Device and format errors below only mark this parameter.
                closeConnection();
                throw;
            }
            catch (Exception e) when (e is CDeviceErrorException || e is FormatException)
            {
                a_parameter.errorMessage = e.Message;
                return false;
            }
        }

        private CServerConnection connect()
        {
            m_connection = new CServerConnection(serverName, TIMEOUT);
            return m_connection;
        }

        private void closeConnection()
        {
            // The swap guarantees that concurrent callers dispose the connection only once.
            CServerConnection tmpConnection = Interlocked.Exchange(ref m_connection, null);
            if (tmpConnection != null)
            {
                tmpConnection.Dispose();
            }
        }

        private static IEnumerable<CBaseParameter> parametersOf(IEnumerable<IBaseTreeNode> a_nodes, Func<IBaseTreeNode, bool> a_filter)
        {
            // The filter applies to directories too: one that fails it is skipped with everything
            // below it. Distinct keeps parameters reached through several nodes once.
            return a_nodes.Where(a_filter).SelectMany(n => n is IBaseDirectoryTreeNode ? parametersOf(((IBaseDirectoryTreeNode)n).getAllTreeNodesInDirectory(false), a_filter)
                : new[] { n.treeItemParameter }.OfType<CBaseParameter>()).Distinct();
        }

        private void progress(bool a_bProgress, int a_nProgress, string a_strAction, bool a_bError)
        {
            if (a_bProgress)
            {
                raise(progressChangedEvent, this, new CProgressEventArgs(a_nProgress, a_strAction, a_bError));
            }
        }

        private void updateDeviceOpen()
        {
            bool bChanged;
            lock (m_queue)
            {
                bool bOpen = m_bBusy || m_bOnline;
                // Compared and set under the lock; the event is raised outside it.
                bChanged = bOpen != m_bDeviceOpen;
                m_bDeviceOpen = bOpen;
            }
            if (bChanged)
            {
                raise(isDeviceConnectionOpenChangedEvent, this, EventArgs.Empty);
            }
        }

        private void finish(asyncCommunicationDelegate a_callback, bool a_bSuccessful, bool a_bAbortedByUser, object a_tag)
        {
            enqueue(() =>
            {
                if (a_callback != null)
                {
                    a_callback(a_bSuccessful, false, a_bAbortedByUser, false, a_tag);
                }
            });
        }

        private T onUi<T>(Func<T> a_function)
        {
            // Blocks until the function has run on the user interface thread.
            return invokeObject != null && invokeObject.isInvokeRequired ? (T)invokeObject.invoke(a_function) : a_function();
        }

        private void raise(Delegate a_handler, params object[] a_args)
        {
            CInvokeWrapper tmpInvoker = invokeObject;
            // Without an invokeObject, or after shutdown, events are dropped.
            if (a_handler == null || tmpInvoker == null || m_bShutDown)
            {
                return;
            }
            if (tmpInvoker.isInvokeRequired)
            {
                // From another thread events are queued asynchronously, so the worker does not
                // wait for handlers.
                tmpInvoker.beginInvoke(a_handler, a_args);
            }
            else
            {
                tmpInvoker.invoke(a_handler, a_args);
            }
        }
    }
}
