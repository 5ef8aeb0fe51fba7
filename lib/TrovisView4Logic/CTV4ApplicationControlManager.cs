using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;
using IXRIRIO.TurboDataSet;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// Controls the program: the current directory, the project file, versions and the device.
    /// Events the window must see on its thread are queued and raised by fireEvents, which runs
    /// only once invokeObject and the current directory are set.
    /// </summary>
    public class CTV4ApplicationControlManager
    {
        /// <summary>Prints a WPF element.</summary>
        public delegate void printFrameworkElementDelegate(FrameworkElement a_element);

        /// <summary>Drags tree nodes from a source element.</summary>
        public delegate void doDragNDropDelete(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation);

        /// <summary>The screen rectangle (a boxed Rect) of a named GUI element, or null.</summary>
        public delegate object getGUIElementRectDelegate(string a_strGUIElementName);

        private static readonly CTV4ApplicationControlManager m_manager = new CTV4ApplicationControlManager();
        private readonly object m_lock = new object();
        private readonly Queue<Action> m_events = new Queue<Action>();
        private readonly Dictionary<string, Delegate> m_commands = new Dictionary<string, Delegate>();
        private CTV4BaseDatabase m_database;
        private CInvokeWrapper m_invokeObject;
        private bool m_bModified;
        private bool m_bLoading;
        private bool m_bAllChangedPending;
        private bool m_bRebuildPending;
        private string m_strLastWrittenPath;

        private CTV4ApplicationControlManager()
        {
            communicationManager = new CTV4CommunicationManager();
            projectData = new CTroProjectData();
            filenameManager = new CFilenameManager(this);
            addOns = new List<ITV4AddOn>();
            addOnUserLevelFilterDict = new Dictionary<ITV4AddOn, List<int>>();
            addOnVersionFilterDict = new Dictionary<ITV4AddOn, List<int>>();
        }

        /// <summary>The single manager; exists before any window.</summary>
        public static CTV4ApplicationControlManager applicationControlManager
        {
            get { return m_manager; }
        }

        /// <summary>Raised after the current directory changed.</summary>
        public event EventHandler currentDirectoryChangedEvent;

        /// <summary>Raised when a directory is opened, before the change is shown.</summary>
        public event EventHandler previewCurrentDirectoryChangedEvent;

        /// <summary>Raised after fileName changed.</summary>
        public event EventHandler fileNameChangedEvent;

        /// <summary>Raised before the tree is replaced by another version's.</summary>
        public event EventHandler versionChangingEvent;

        /// <summary>Raised after the tree was replaced by another version's.</summary>
        public event EventHandler versionChangedEvent;

        /// <summary>Raised when a version change announced by versionChangingEvent did not happen.</summary>
        public event EventHandler versionNotChangedEvent;

        /// <summary>Raised by appClosing; a handler may cancel the closing.</summary>
        public event EventHandler<CAppClosingEventArgs> appClosingEvent;

        /// <summary>Asks the window to highlight GUI elements.</summary>
        public event EventHandler<CFlashGUIElementsEventArgs> flashGUIElementsEvent;

        /// <summary>Raised by resetLayout.</summary>
        public event EventHandler resetLayoutEvent;

        /// <summary>Everything shown must be built again.</summary>
        public event EventHandler<CRebuildAllEventArgs> allChangedEvent;

        /// <summary>Parameter values or tree flags changed.</summary>
        public event EventHandler parametersRebuildAndTreeVisualsEvent;

        /// <summary>Raised when a device connection opens or closes.</summary>
        public event EventHandler isDeviceConnectionOpenChangedEvent
        {
            add { communicationManager.isDeviceConnectionOpenChangedEvent += value; }
            remove { communicationManager.isDeviceConnectionOpenChangedEvent -= value; }
        }

        /// <summary>Raised when the online mode starts or stops.</summary>
        public event EventHandler isOnlineModeChangedEvent
        {
            add { communicationManager.isOnlineModeChangedEvent += value; }
            remove { communicationManager.isOnlineModeChangedEvent -= value; }
        }

        /// <summary>Raised when the online mode has a problem.</summary>
        public event EventHandler<COnlineProblemEventArgs> onlineModeProblemEvent
        {
            add { communicationManager.onlineModeProblemEvent += value; }
            remove { communicationManager.onlineModeProblemEvent -= value; }
        }

        /// <summary>The module database; the program's start sets it.</summary>
        public CTV4BaseDatabase database
        {
            get { return m_database; }
            set
            {
                if (m_database != null)
                {
                    hookParameters(m_database.currentTreeTable, false);
                    m_database.userLevelChangedEvent -= new EventHandler(database_userLevelChangedEvent);
                }
                m_database = value;
                communicationManager.database = value;
                if (value != null)
                {
                    hookParameters(value.currentTreeTable, true);
                    value.userLevelChangedEvent += new EventHandler(database_userLevelChangedEvent);
                    loadAddOns();
                }
            }
        }

        /// <summary>Runs methods on the window's thread; null until the window is loaded.</summary>
        public CInvokeWrapper invokeObject
        {
            get { return m_invokeObject; }
            set
            {
                m_invokeObject = value;
                communicationManager.invokeObject = value;
            }
        }

        /// <summary>The communication with the devices.</summary>
        public CTV4CommunicationManager communicationManager { get; private set; }

        /// <summary>Online mode stops when a parameter fails.</summary>
        public bool stopOnlineModeOnError
        {
            get { return communicationManager.stopOnlineModeOnError; }
            set { communicationManager.stopOnlineModeOnError = value; }
        }

        /// <summary>A device connection is open.</summary>
        public bool isDeviceConnectionOpen
        {
            get { return communicationManager.isDeviceConnectionOpen; }
        }

        /// <summary>The online mode is running.</summary>
        public bool isOnlineMode
        {
            get { return communicationManager.isOnlineMode; }
        }

        /// <summary>The directory shown; null before setCurrentDirectory.</summary>
        public ITV4DirectoryTreeNode currentDirectory { get; private set; }

        /// <summary>The project file; null or relative before it was saved or loaded.</summary>
        public string fileName { get; private set; }

        /// <summary>The project data saved with the file.</summary>
        public CTroProjectData projectData { get; private set; }

        /// <summary>The automatic file name.</summary>
        public CFilenameManager filenameManager { get; private set; }

        /// <summary>The loaded add-ons.</summary>
        public List<ITV4AddOn> addOns { get; private set; }

        /// <summary>The user level ids an add-on is shown at; an add-on not listed is shown at all.</summary>
        public Dictionary<ITV4AddOn, List<int>> addOnUserLevelFilterDict { get; private set; }

        /// <summary>The version numbers an add-on is shown in; an add-on not listed is shown in all.</summary>
        public Dictionary<ITV4AddOn, List<int>> addOnVersionFilterDict { get; private set; }

        /// <summary>Prints a WPF element (set by the window).</summary>
        public printFrameworkElementDelegate printFrameworkElementCallback { get; set; }

        /// <summary>Drags tree nodes (set by the window).</summary>
        public doDragNDropDelete doDragNDropCallback { get; set; }

        /// <summary>The screen rectangle of a named GUI element (set by the window).</summary>
        public getGUIElementRectDelegate getGUIElementRectCallback { get; set; }

        /// <summary>Asks for a file and loads it; true when loaded.</summary>
        public Func<bool> loadFileAskUserCallback { get; set; }

        /// <summary>Saves under the project's name, or asks for one; false when cancelled.</summary>
        public Func<IBaseDirectoryTreeNode, bool> saveFileAskUserCallback { get; set; }

        /// <summary>Asks for a name and saves; false when cancelled.</summary>
        public Func<IBaseDirectoryTreeNode, bool> saveFileAsAskUserCallback { get; set; }

        /// <summary>Starts a new project.</summary>
        public Action newFileCallback { get; set; }

        /// <summary>Asks for the export file; null when cancelled.</summary>
        public Func<string> showExportCallback { get; set; }

        /// <summary>Prints a directory with the project data.</summary>
        public Action<IBaseDirectoryTreeNode, CTroProjectData> printDirectoryCallback { get; set; }

        /// <summary>Prints the view of a directory.</summary>
        public Action<IBaseDirectoryTreeNode> printViewContentCallback { get; set; }

        /// <summary>Keeps a command under a name.</summary>
        public void registerCommand(string a_strName, Delegate a_command)
        {
            lock (m_lock)
            {
                m_commands[a_strName] = a_command;
            }
        }

        /// <summary>Runs a registered command; false when none has that name.</summary>
        public bool executeCommand(string a_strName)
        {
            Delegate tmpCommand;
            lock (m_lock)
            {
                m_commands.TryGetValue(a_strName, out tmpCommand);
            }
            if (tmpCommand == null)
            {
                return false;
            }
            tmpCommand.DynamicInvoke();
            return true;
        }

        /// <summary>Prints an element through printFrameworkElementCallback.</summary>
        public void printFrameworkElement(FrameworkElement a_element)
        {
            if (printFrameworkElementCallback != null)
            {
                printFrameworkElementCallback(a_element);
            }
        }

        /// <summary>The screen rectangle (a boxed Rect) of a named GUI element; null when no window knows the name.</summary>
        public object getGUIElementRect(string a_strGUIElementName)
        {
            return getGUIElementRectCallback == null ? null : getGUIElementRectCallback(a_strGUIElementName);
        }

        /// <summary>Has the named GUI elements highlighted; an empty list clears the highlights.</summary>
        public void flashGUIElements(IList<string> a_elements)
        {
            CFlashGUIElementsEventArgs tmpArgs = new CFlashGUIElementsEventArgs(a_elements);
            queueEvent(() =>
            {
                if (flashGUIElementsEvent != null)
                {
                    flashGUIElementsEvent(this, tmpArgs);
                }
            });
            fireEvents();
        }

        /// <summary>Starts a drag of tree nodes from a source element through doDragNDropCallback.</summary>
        public void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation)
        {
            if (doDragNDropCallback != null)
            {
                doDragNDropCallback(a_source, a_nodes, a_operation);
            }
        }

        /// <summary>
        /// Loads the add-ons the module names (table AddOn: assembly in the program folder, user
        /// levels and versions it shows in, empty for all).
        /// </summary>
        private void loadAddOns()
        {
            CTurboDataTable tmpTable = m_database.getModuleTable("AddOn");
            for (int i = 0; tmpTable != null && i < tmpTable.rowCount; i++)
            {
                System.Reflection.Assembly tmpAssembly = System.Reflection.Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, tmpTable.getItem("assembly", i)));
                foreach (Type tmpType in tmpAssembly.GetExportedTypes().Where(t => typeof(ITV4AddOn).IsAssignableFrom(t) && !t.IsAbstract))
                {
                    ITV4AddOn tmpAddOn = (ITV4AddOn)Activator.CreateInstance(tmpType);
                    addOns.Add(tmpAddOn);
                    addFilter(addOnUserLevelFilterDict, tmpAddOn, tmpTable.getItem("levels", i));
                    addFilter(addOnVersionFilterDict, tmpAddOn, tmpTable.getItem("versions", i));
                }
            }
        }

        private static void addFilter(Dictionary<ITV4AddOn, List<int>> a_filter, ITV4AddOn a_addOn, string a_strList)
        {
            if (a_strList.Trim() != "")
            {
                a_filter[a_addOn] = a_strList.Split(';').Select(s => int.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToList();
            }
        }

        /// <summary>Sets the current directory; its event is raised by the next fireEvents.</summary>
        public void setCurrentDirectory(CTV4DirectoryTreeNode a_directory)
        {
            currentDirectory = a_directory;
            queueEvent(() => raise(currentDirectoryChangedEvent));
        }

        /// <summary>Opens a visible directory of the current tree; false when it cannot be opened.</summary>
        public bool openDirectory(ITV4DirectoryTreeNode a_directory)
        {
            CTV4DirectoryTreeNode tmpDirectory = a_directory as CTV4DirectoryTreeNode;
            if (tmpDirectory == null || m_database == null || m_database.currentTreeTable.getNode(tmpDirectory.id) != tmpDirectory || !tmpDirectory.isItemVisible)
            {
                return false;
            }
            queueEvent(() => raise(previewCurrentDirectoryChangedEvent));
            currentDirectory = tmpDirectory;
            queueEvent(() => raise(currentDirectoryChangedEvent));
            fireEvents();
            return true;
        }

        /// <summary>
        /// A directory hidden at the new user level is left for its nearest visible parent.
        /// </summary>
        private void database_userLevelChangedEvent(object sender, EventArgs e)
        {
            ITV4DirectoryTreeNode tmpDirectory = currentDirectory;
            while (tmpDirectory != null && !tmpDirectory.isItemVisible)
            {
                tmpDirectory = tmpDirectory.parentTreeNode;
            }
            if (tmpDirectory != null && tmpDirectory != currentDirectory)
            {
                openDirectory(tmpDirectory);
            }
        }

        /// <summary>Raises the queued and pending events on the window's thread.</summary>
        public void fireEvents()
        {
            CInvokeWrapper tmpInvoke = m_invokeObject;
            if (tmpInvoke == null || currentDirectory == null)
            {
                return;
            }
            if (tmpInvoke.isInvokeRequired)
            {
                tmpInvoke.beginInvoke(new MethodInvoker(fireEvents));
                return;
            }
            List<Action> lstEvents;
            bool bAllChanged, bRebuild;
            lock (m_lock)
            {
                lstEvents = m_events.ToList();
                m_events.Clear();
                bAllChanged = m_bAllChangedPending;
                bRebuild = m_bRebuildPending && !bAllChanged;
                m_bAllChangedPending = m_bRebuildPending = false;
            }
            foreach (Action tmpEvent in lstEvents)
            {
                tmpEvent();
            }
            EventHandler<CRebuildAllEventArgs> tmpAllChanged = allChangedEvent;
            if (bAllChanged && tmpAllChanged != null)
            {
                tmpAllChanged(this, new CRebuildAllEventArgs());
            }
            if (bRebuild)
            {
                raise(parametersRebuildAndTreeVisualsEvent);
            }
        }

        /// <summary>The window's timer calls this to raise the pending events.</summary>
        public void fireEventsTick(object sender, EventArgs e)
        {
            fireEvents();
        }

        /// <summary>The window is ready: raises what was queued while it was built.</summary>
        public void appStarted()
        {
            fireEvents();
        }

        /// <summary>Raises appClosingEvent; false when a handler cancels the closing.</summary>
        public bool appClosing()
        {
            CAppClosingEventArgs tmpArgs = new CAppClosingEventArgs();
            EventHandler<CAppClosingEventArgs> tmpHandler = appClosingEvent;
            if (tmpHandler != null)
            {
                tmpHandler(this, tmpArgs);
            }
            return !tmpArgs.cancelClosing;
        }

        /// <summary>Raises resetLayoutEvent.</summary>
        public void resetLayout()
        {
            queueEvent(() => raise(resetLayoutEvent));
            fireEvents();
        }

        /// <summary>There are unsaved changes.</summary>
        public bool isModified()
        {
            return m_bModified;
        }

        /// <summary>Marks the project as changed.</summary>
        public void setModified()
        {
            lock (m_lock)
            {
                m_bModified = true;
            }
        }

        /// <summary>True when the data may be discarded: not modified, saved, or the user chose not to save.</summary>
        public bool checkSaveRequired()
        {
            if (!m_bModified)
            {
                return true;
            }
            MessageBoxResultEx tmpResult = CMessageBox.Show(CWPFCommonLanguages.rm.getString("strSaveChanges"), CWPFCommonLanguages.rm.getString("strSaveChangesDesc"),
                m_database.applicationTitle, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
            try
            {
                return tmpResult == MessageBoxResultEx.Yes ? saveFile(m_database.currentTreeTable.rootNode) : tmpResult == MessageBoxResultEx.No;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Security.SecurityException)
            {
                CMessageBox.Show(e.Message, m_database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>Starts a new project through newFileCallback.</summary>
        public void newFile()
        {
            if (newFileCallback != null)
            {
                newFileCallback();
            }
        }

        /// <summary>Asks the user for a file through loadFileAskUserCallback; true when one was loaded.</summary>
        public bool loadFile()
        {
            return loadFileAskUserCallback != null && loadFileAskUserCallback();
        }

        /// <summary>
        /// Loads a parameter file, switching to its version first; false when the user kept the
        /// unsaved data. A file of another module or a damaged file throws and changes nothing.
        /// </summary>
        public bool loadFile(string a_strPath)
        {
            if (!checkSaveRequired())
            {
                return false;
            }
            string strKey;
            int nVersionNr;
            CTroFile.readHeader(a_strPath, out strKey, out nVersionNr);
            // throws, before anything is changed, for a file of another module or with a damaged value
            CTroFile.read(a_strPath, m_database, true);
            bool bLoaded = false;
            lock (m_lock)
            {
                m_bLoading = true;
            }
            try
            {
                if (nVersionNr != m_database.versionTable.currentVersionNr)
                {
                    switchVersion(() => m_database.setVersion(nVersionNr));
                }
                m_database.loadDefaults();
                projectData = CTroFile.read(a_strPath, m_database);
                bLoaded = true;
            }
            finally
            {
                lock (m_lock)
                {
                    m_bLoading = false;
                    m_bModified = !bLoaded;
                    m_bAllChangedPending = true;
                }
                fireEvents();
            }
            setFileName(Path.GetFullPath(a_strPath));
            return true;
        }

        /// <summary>Saves through saveFileAskUserCallback; true when saved.</summary>
        public bool saveFile(IBaseDirectoryTreeNode a_node)
        {
            return saveWith(saveFileAskUserCallback, a_node);
        }

        /// <summary>Saves under a name the user chooses through saveFileAsAskUserCallback; true when saved.</summary>
        public bool saveFileAs(IBaseDirectoryTreeNode a_node)
        {
            return saveWith(saveFileAsAskUserCallback, a_node);
        }

        /// <summary>Writes the parameters below the node and the project data to the file; changes nothing else.</summary>
        public void saveFileAs(string a_strPath, IBaseDirectoryTreeNode a_node)
        {
            CTroFile.write(a_strPath, m_database, a_node, projectData);
            m_strLastWrittenPath = Path.GetFullPath(a_strPath);
        }

        /// <summary>Asks for the export file through showExportCallback and writes the XML export.</summary>
        public void exportFileDialog(IBaseDirectoryTreeNode a_node)
        {
            string strPath = showExportCallback == null ? null : showExportCallback();
            if (strPath != null)
            {
                CTroFile.exportXml(strPath, m_database, a_node);
            }
        }

        /// <summary>Prints the directory with the project data through printDirectoryCallback.</summary>
        public void printDirectory(IBaseDirectoryTreeNode a_node)
        {
            if (printDirectoryCallback != null)
            {
                printDirectoryCallback(a_node, projectData);
            }
        }

        /// <summary>Prints the view of the directory through printViewContentCallback.</summary>
        public void printViewContent(IBaseDirectoryTreeNode a_node)
        {
            if (printViewContentCallback != null)
            {
                printViewContentCallback(a_node);
            }
        }

        /// <summary>Sets every parameter back to its default.</summary>
        public void loadDefaults()
        {
            m_database.loadDefaults();
            lock (m_lock)
            {
                m_bModified = true;
                m_bAllChangedPending = true;
            }
            fireEvents();
        }

        /// <summary>Converts the data to another version through the database's convertVersion, which gives the flags.</summary>
        public void convertVersion(int a_nVersionNr, out bool a_bHardReset, out bool a_bConfigUpdated, out bool a_bConfigChanged)
        {
            bool bReset = false, bUpdated = false, bChanged = false;
            switchVersion(() =>
            {
                m_database.convertVersion(a_nVersionNr, out bReset, out bUpdated, out bChanged);
                setModified();
                projectData.consistentDataSet = false;
            });
            a_bHardReset = bReset;
            a_bConfigUpdated = bUpdated;
            a_bConfigChanged = bChanged;
        }

        /// <summary>Runs the database's function of the menu entry with that row index.</summary>
        public void executeMENUEntryFunction(int a_nIndex)
        {
            m_database.executeMenuFunction(a_nIndex);
        }

        /// <summary>The versions of the program and the module.</summary>
        public CTV4VersionInfo getVersionInfo()
        {
            return new CTV4VersionInfo(m_database);
        }

        /// <summary>Starts online mode.</summary>
        public void goOnline()
        {
            communicationManager.goOnline();
        }

        /// <summary>Stops online mode.</summary>
        public void goOffline()
        {
            communicationManager.goOffline();
        }

        /// <summary>Reads every readable parameter from the device; success makes the data set consistent.</summary>
        public void beginReadCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag)
        {
            communicationManager.beginReadCompleteDevice(wrapComplete(a_callback), a_tag);
        }

        /// <summary>Writes every writeable parameter to the device; success makes the data set consistent.</summary>
        public void beginWriteCompleteDevice(asyncCommunicationDelegate a_callback, object a_tag, bool a_bShowProgress)
        {
            communicationManager.beginWriteCompleteDevice(wrapComplete(a_callback), a_tag, a_bShowProgress);
        }

        /// <summary>Writes the nodes to the device.</summary>
        public void beginWriteTreeNodes(IBaseTreeNode[] a_nodes, bool a_bOption1, bool a_bOption2, bool a_bOption3, bool a_bNoProgress, asyncCommunicationDelegate a_callback, bool a_bOption4, object a_tag)
        {
            communicationManager.beginWriteTreeNodes(a_nodes, a_bOption1, a_bOption2, a_bOption3, a_bNoProgress, a_callback, a_bOption4, a_tag);
        }

        /// <summary>Shows the device connection dialog.</summary>
        public void beginShowConnectionDialog(asyncCommunicationDelegate a_callback, object a_tag)
        {
            communicationManager.beginShowConnectionDialog(a_callback, a_tag);
        }

        /// <summary>Shows the communication server dialog.</summary>
        public void beginShowServerDialog(asyncCommunicationDelegate a_callback, object a_tag)
        {
            communicationManager.beginShowServerDialog(a_callback, a_tag);
        }

        /// <summary>Shows the device addressing dialog.</summary>
        public void beginShowAddressingDialog(asyncCommunicationDelegate a_callback, object a_tag)
        {
            communicationManager.beginShowAddressingDialog(a_callback, a_tag);
        }

        /// <summary>Names the project (null: unnamed) and raises fileNameChangedEvent.</summary>
        public void setFileName(string a_strFileName)
        {
            fileName = a_strFileName;
            queueEvent(() => raise(fileNameChangedEvent));
            fireEvents();
        }

        private bool saveWith(Func<IBaseDirectoryTreeNode, bool> a_callback, IBaseDirectoryTreeNode a_node)
        {
            if (a_callback == null)
            {
                return false;
            }
            if (m_bModified)
            {
                projectData.lastModifiedTime = DateTime.Now;
            }
            m_strLastWrittenPath = null;
            if (!Path.IsPathRooted(fileName))
            {
                // a project not yet saved or loaded is offered the automatic name, made now from the current values
                filenameManager.updateFilename();
            }
            if (!a_callback(a_node) || m_strLastWrittenPath == null)
            {
                return false;
            }
            lock (m_lock)
            {
                m_bModified = false;
            }
            setFileName(m_strLastWrittenPath);
            return true;
        }

        private void switchVersion(Action a_switch)
        {
            CTreeTable tmpOld = m_database.currentTreeTable;
            queueEvent(() => raise(versionChangingEvent));
            fireEvents();
            try
            {
                a_switch();
            }
            finally
            {
                CTreeTable tmpNew = m_database.currentTreeTable;
                if (tmpNew == tmpOld)
                {
                    queueEvent(() => raise(versionNotChangedEvent));
                }
                else
                {
                    hookParameters(tmpOld, false);
                    hookParameters(tmpNew, true);
                    queueEvent(() => raise(versionChangedEvent));
                    if (currentDirectory != null)
                    {
                        currentDirectory = tmpNew.getNode(currentDirectory.id) as CTV4DirectoryTreeNode ?? (ITV4DirectoryTreeNode)tmpNew.rootNode;
                        queueEvent(() => raise(currentDirectoryChangedEvent));
                    }
                    lock (m_lock)
                    {
                        m_bAllChangedPending = true;
                    }
                }
                fireEvents();
            }
        }

        private asyncCommunicationDelegate wrapComplete(asyncCommunicationDelegate a_callback)
        {
            return (bSuccessful, bVersionConverted, bAbortedByUser, bAbortedByOther, tag) =>
            {
                if (bSuccessful)
                {
                    projectData.consistentDataSet = true;
                }
                lock (m_lock)
                {
                    m_bRebuildPending = true;
                }
                if (a_callback != null)
                {
                    a_callback(bSuccessful, bVersionConverted, bAbortedByUser, bAbortedByOther, tag);
                }
            };
        }

        private void hookParameters(CTreeTable a_tree, bool a_bHook)
        {
            foreach (CBaseParameter tmpParameter in a_tree.parameters)
            {
                tmpParameter.parameterValueChangedEvent -= parameter_parameterValueChangedEvent;
                if (a_bHook)
                {
                    tmpParameter.parameterValueChangedEvent += parameter_parameterValueChangedEvent;
                }
            }
        }

        private void parameter_parameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            lock (m_lock)
            {
                m_bModified |= !m_bLoading;
                m_bRebuildPending = true;
                projectData.consistentDataSet &= m_bLoading || a_sender.parameterSource == TParameterDataSource.PARAMETER_DATA_DEVICE;
            }
        }

        private void queueEvent(Action a_raise)
        {
            lock (m_lock)
            {
                m_events.Enqueue(a_raise);
            }
        }

        private void raise(EventHandler a_handler)
        {
            if (a_handler != null)
            {
                a_handler(this, EventArgs.Empty);
            }
        }
    }
}
