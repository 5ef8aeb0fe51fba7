namespace IXRIRIO.View4 {
    using Divelements.SandDock;
    using IXRIRIO.BaseResourceManager;
    using IXRIRIO.CoreDatabaseLogic;
    using IXRIRIO.CoreObjects;
    using IXRIRIO.CommonWPF4Controls;
    using IXRIRIO.CommonWPFControls;
    using IXRIRIO.PureBaseTools;
    using IXRIRIO.TrovisView4Logic;
    using IXRIRIO.TrovisView4SettingsManager;
    using IXRIRIO.TV4DatabasePrinter;
    using IXRIRIO.TV4Interfaces;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    
    
    /// <summary>
    /// The main window of this application
    /// </summary>
    public partial class CMainWindow : System.Windows.Window {
        
        #pragma warning disable 1591
        
        /// <summary>
        /// Dependency property indicating whether the view content is maximized.
        /// </summary>
        public static readonly System.Windows.DependencyProperty isViewContentMaximizedProperty = System.Windows.DependencyProperty.Register("isViewContentMaximized", typeof(bool), typeof(CMainWindow), new System.Windows.FrameworkPropertyMetadata(false, System.Windows.FrameworkPropertyMetadataOptions.None, new System.Windows.PropertyChangedCallback(isViewContentMaximizedChanged)));
        
        /// <summary>
        /// Command instances shared by the whole process and created once when the class is first
        /// used; the window's markup and command bindings refer to these static fields rather than
        /// creating their own.
        /// </summary>
        public static readonly IXRIRIO.View4.Commands.CDummyCommand dummyCommand = new IXRIRIO.View4.Commands.CDummyCommand();
        
        public static readonly IXRIRIO.View4.Commands.CZoomDialogCommand zoomDialogCommand = new IXRIRIO.View4.Commands.CZoomDialogCommand();
        
        public static readonly IXRIRIO.View4.Commands.CAboutInfoDialogCommand aboutInfoCommand = new IXRIRIO.View4.Commands.CAboutInfoDialogCommand();
        
        public static readonly IXRIRIO.View4.Commands.CSaveFileAsCommand saveFileAsCommand = new IXRIRIO.View4.Commands.CSaveFileAsCommand();
        
        public static readonly IXRIRIO.View4.Commands.CSaveFileCommand saveFileCommand = new IXRIRIO.View4.Commands.CSaveFileCommand();
        
        public static readonly IXRIRIO.View4.Commands.CLoadFileCommand loadFileCommand = new IXRIRIO.View4.Commands.CLoadFileCommand();
        
        public static readonly IXRIRIO.View4.Commands.CConvertVersionCommand convertVersionCommand = new IXRIRIO.View4.Commands.CConvertVersionCommand();
        
        public static readonly IXRIRIO.View4.Commands.CFolderUpCommand folderUpCommand = new IXRIRIO.View4.Commands.CFolderUpCommand();
        
        public static readonly IXRIRIO.View4.Commands.CCustomerDataCommand customerDataCommand = new IXRIRIO.View4.Commands.CCustomerDataCommand();
        
        public static readonly IXRIRIO.View4.Commands.CFilenameDialogCommand filenameDialogCommand = new IXRIRIO.View4.Commands.CFilenameDialogCommand();
        
        public static readonly IXRIRIO.View4.Commands.CNewFileCommand newFileCommand = new IXRIRIO.View4.Commands.CNewFileCommand();
        
        public static readonly IXRIRIO.View4.Commands.CCommunicationOptionsDialogCommand communicationOptionsDialogCommand = new IXRIRIO.View4.Commands.CCommunicationOptionsDialogCommand();
        
        public static readonly IXRIRIO.View4.Commands.CReadCompleteDeviceCommand readCompleteDeviceCommand = new IXRIRIO.View4.Commands.CReadCompleteDeviceCommand();
        
        public static readonly IXRIRIO.View4.Commands.CWriteCompleteDeviceCommand writeCompleteDeviceCommand = new IXRIRIO.View4.Commands.CWriteCompleteDeviceCommand();
        
        public static readonly IXRIRIO.View4.Commands.CLoadDefaultsCommand loadDefaultsCommand = new IXRIRIO.View4.Commands.CLoadDefaultsCommand();
        
        public static readonly IXRIRIO.View4.Commands.CUserLevelDialogCommand userLevelDialogCommand = new IXRIRIO.View4.Commands.CUserLevelDialogCommand();
        
        public static readonly IXRIRIO.View4.Commands.CSwitchOnlineModeCommand switchOnlineModeCommand = new IXRIRIO.View4.Commands.CSwitchOnlineModeCommand();
        
        public static readonly IXRIRIO.View4.Commands.CAnswerMessageBoxDialogCommand answerMessageBoxDialogCommand = new IXRIRIO.View4.Commands.CAnswerMessageBoxDialogCommand();
        
        public static readonly IXRIRIO.View4.Commands.CPrintCommand printCommand = new IXRIRIO.View4.Commands.CPrintCommand();
        
        public static readonly IXRIRIO.View4.Commands.CPrintViewContentCommand printViewContentCommand = new IXRIRIO.View4.Commands.CPrintViewContentCommand();
        
        public static readonly IXRIRIO.View4.Commands.CExportDialogCommand exportDialogCommand = new IXRIRIO.View4.Commands.CExportDialogCommand();
        
        public static readonly IXRIRIO.View4.Commands.CSendEMailCommand sendEMailCommand = new IXRIRIO.View4.Commands.CSendEMailCommand();
        
        public static readonly IXRIRIO.View4.Commands.CResetLayoutCommand resetLayoutCommand = new IXRIRIO.View4.Commands.CResetLayoutCommand();
        
        public static readonly IXRIRIO.View4.Commands.CAddressingCommand addressingCommand = new IXRIRIO.View4.Commands.CAddressingCommand();
        
        /// <summary>
        /// The two help commands come from the same class and differ only by the constructor
        /// argument, 0 here and 1 below; what that argument selects is decided inside the command
        /// class.
        /// </summary>
        public static readonly IXRIRIO.View4.Commands.CHelpCommand helpCommand = new IXRIRIO.View4.Commands.CHelpCommand(0);
        
        public static readonly IXRIRIO.View4.Commands.CHelpCommand helpCommand2 = new IXRIRIO.View4.Commands.CHelpCommand(1);
        #pragma warning restore 1591

        /// <summary>
        /// Called when [is view content maximied changed].
        /// </summary>
        /// <param name="d">The d.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void isViewContentMaximizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((CMainWindow)(d)).onIsViewContentMaximiedChanged();
        }
        
        /// <summary>
        /// Gets or sets the is view content maximized.
        /// </summary>
        /// <value>The is view content maximized.</value>
        public bool isViewContentMaximized {
            get {
                return ((bool)(this.GetValue(isViewContentMaximizedProperty)));
            }
            set {
                // Setting the value through the dependency property system runs
                // isViewContentMaximizedChanged only when the value really changes, which in turn
                // resizes the grid rows and saves or restores the pin state of docked windows.
                this.SetValue(isViewContentMaximizedProperty, value);
            }
        }
        
        /// <summary>
        /// Gets or sets the drag and drop adorner.
        /// </summary>
        /// <value>The drag and drop adorner.</value>
        internal CDragAndDropAdorner dragAndDropAdorner {
            get {
                // Backing field for the adorner that shows drag information; the window itself
                // only stores and hands out the reference.
                return this.m_dragAndDropAdorner;
            }
            set {
                this.m_dragAndDropAdorner = value;
            }
        }
        
        /// <summary>
        /// The add on windows dict.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Guid, Divelements.SandDock.DockableWindow> m_AddOnWindowsDict = new System.Collections.Generic.Dictionary<System.Guid, Divelements.SandDock.DockableWindow>();
        
        /// <summary>
        /// The add on windows view menu items dict.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Guid, System.Windows.Controls.MenuItem> m_AddOnWindowsViewMenuItemsDict = new System.Collections.Generic.Dictionary<System.Guid, System.Windows.Controls.MenuItem>();
        
        /// <summary>
        /// The add on menu items dict.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Windows.FrameworkElement> m_AddOnMenuItemsDict = new System.Collections.Generic.Dictionary<string, System.Windows.FrameworkElement>();
        
        /// <summary>
        /// The add on tool bar items dict.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Windows.FrameworkElement> m_AddOnToolBarItemsDict = new System.Collections.Generic.Dictionary<string, System.Windows.FrameworkElement>();
        
        /// <summary>
        /// The add on toolbars view menu items dict.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, System.Windows.Controls.MenuItem> m_AddOnToolbarsViewMenuItemsDict = new System.Collections.Generic.Dictionary<string, System.Windows.Controls.MenuItem>();
        
        /// <summary>
        /// The view area sizes dict.
        /// </summary>
        private System.Collections.Generic.Dictionary<IXRIRIO.CoreObjects.IBaseDirectoryTreeNode, System.Windows.GridLength> m_viewAreaSizesDict = new System.Collections.Generic.Dictionary<IXRIRIO.CoreObjects.IBaseDirectoryTreeNode, System.Windows.GridLength>();
        
        /// <summary>
        /// The parameter area sizes dict.
        /// </summary>
        private System.Collections.Generic.Dictionary<IXRIRIO.CoreObjects.IBaseDirectoryTreeNode, System.Windows.GridLength> m_parameterAreaSizesDict = new System.Collections.Generic.Dictionary<IXRIRIO.CoreObjects.IBaseDirectoryTreeNode, System.Windows.GridLength>();
        
        /// <summary>
        /// The maximize pin dict.
        /// </summary>
        private System.Collections.Generic.Dictionary<Divelements.SandDock.DockableWindow, bool> m_maximizePinDict = new System.Collections.Generic.Dictionary<Divelements.SandDock.DockableWindow, bool>();
        
        /// <summary>
        /// The database menu items.
        /// </summary>
        private System.Collections.Generic.List<System.Windows.FrameworkElement> m_DatabaseMenuItems = new System.Collections.Generic.List<System.Windows.FrameworkElement>();
        
        /// <summary>
        /// The database menu tool bar buttons.
        /// </summary>
        private System.Collections.Generic.List<System.Windows.Controls.Button> m_DatabaseMenuToolBarButtons = new System.Collections.Generic.List<System.Windows.Controls.Button>();
        
        /// <summary>
        /// The default layout settings.
        /// </summary>
        private CUserLayoutSettings m_defaultLayoutSettings = new CUserLayoutSettings();
        
        /// <summary>
        /// The max tool bar band index.
        /// </summary>
        private int m_nMaxToolBarBandIndex = 1;
        
        /// <summary>
        /// The flashed GUI elements.
        /// </summary>
        private string[] m_strFlashedGUIElements = new string[0];
        
        /// <summary>
        /// The flash adorner dict.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Windows.UIElement, System.Windows.Documents.Adorner> m_flashAdornerDict = new System.Collections.Generic.Dictionary<System.Windows.UIElement, System.Windows.Documents.Adorner>();
        
        /// <summary>
        /// Flag showing if an online mode animation is currently running
        /// </summary>
        private bool m_bOnlineAnimationRunning;
        
        /// <summary>
        /// Language resource manager for main menu entries loaded from the database
        /// </summary>
        private CWPFLanguageResourceManager m_MENU_rm;
        
        /// <summary>
        /// field of the adorner showing the drag info.
        /// </summary>
        private CDragAndDropAdorner m_dragAndDropAdorner;
        
        /// <summary>
        /// Timer for the delayed update check.
        /// </summary>
        private Timer m_updatecheckTimer;
        
        /// <summary>
        /// True while the user level toolbar entries are being updated.
        /// </summary>
        private bool m_bInUpdateUserLevelToolbarEntries;
        
        /// <summary>
        /// The window group currently holding the main document window.
        /// </summary>
        private WindowGroup m_ctrlMainWindowGroup;
        
        /// <summary>
        /// True while the window is closing.
        /// </summary>
        private bool m_bInClosing;
        
        /// <summary>
        /// Timer firing the events of the application control manager.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer m_fireEventsTimer;
        
        /// <summary>
        /// True once the window has been loaded.
        /// </summary>
        private bool m_bLoaded;
        
        /// <summary>
        /// True while the XML file changed handler is running.
        /// </summary>
        private bool m_bInXMLFileChangedHandler;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CMainWindow"/> class.
        /// </summary>
        public CMainWindow() {
            // Must run first: every named control used below and in init, such as the dock side
            // and the toolbar trays, exists only after the markup has been loaded.
            this.InitializeComponent();
            // Registers this window, through its conversion to CWPFInvokeWrapper, as the
            // database's invoke object; init registers the same kind of wrapper with the
            // application control manager.
            CProgramm.database.invokeObject = (CWPFInvokeWrapper)this;
            // Has an effect only when the configuration forbids a real maximized state; otherwise
            // the window keeps the state given in its markup.
            this.pseudoMaximize();
            // The folder images are taken from this window's resources and put on the shared
            // directory type singleton, so every directory node drawn later uses them;
            // FindResource throws if a key is missing, and the as cast yields null if the resource
            // is not an ImageSource.
            CNormalDirectoryType.singelton.closedFolderImage = this.FindResource("closedFolderImage") as ImageSource;
            CNormalDirectoryType.singelton.openFolderImage = this.FindResource("openFolderImage") as ImageSource;
        }
        
        /// <summary>
        /// Pseudo maximize window (Sometime maximize leads to problems with resolution changes, and programs
        /// with maximized window size can not be closed by the user anymore.
        /// </summary>
        private void pseudoMaximize() {
            // With noMaximize set, the window is forced back to Normal and then positioned and
            // sized to the client rectangle from CScreenSizeHelper, so it fills that area without
            // entering the Maximized state; Window_StateChanged calls this again whenever the user
            // maximizes.
            if (CApplicationConfig.noMaximize) {
                this.WindowState = WindowState.Normal;
                Rect myRect = CScreenSizeHelper.getClientRect(this);
                this.Left = myRect.Left;
                this.Top = myRect.Top;
                this.Width = myRect.Width;
                this.Height = myRect.Height;
            }
        }
        
        /// <summary>
        /// Initializes and starts this application.
        /// </summary>
        private void init() {
            // Called once from Window_Loaded. The invoke wrapper is set on the manager before any
            // of its events are subscribed below.
            CTV4ApplicationControlManager.applicationControlManager.invokeObject = (CWPFInvokeWrapper)this;
            CTV4ApplicationControlManager.applicationControlManager.currentDirectoryChangedEvent += new System.EventHandler(this.applicationRemoteControlManager_currentDirectoryChangedEvent);
            CTV4ApplicationControlManager.applicationControlManager.fileNameChangedEvent += new System.EventHandler(this.applicationControlManager_fileNameChanged);
            CTV4ApplicationControlManager.applicationControlManager.versionChangedEvent += new System.EventHandler(this.versionTable_versionChangedEvent);
            CTV4ApplicationControlManager.applicationControlManager.printFrameworkElementCallback = new CTV4ApplicationControlManager.printFrameworkElementDelegate(this.printFrameworkElement);
            // Registers a named command on the manager, so other components can ask for the main
            // document window to be reopened; openMainWindow queues the actual work on this
            // window's dispatcher.
            CTV4ApplicationControlManager.applicationControlManager.registerCommand("View4.OpenMainWindow", new CMainWindow.MethodInvoker(this.openMainWindow));
            CTV4ApplicationControlManager.applicationControlManager.appClosingEvent += new System.EventHandler<CAppClosingEventArgs>(this.applicationControlManager_appClosingEvent);
            // The title is built from the database's application title and the manager's current
            // file name, see updateWindowTitle.
            this.updateWindowTitle();
            CProgramm.database.xmlFileChangedEvent += new System.EventHandler(this.database_xmlFileChangedEvent);
            // Language dictionaries are merged into the window resources first, because
            // updateLanguagesMenuItems looks up each language's image by its three-letter code and
            // skips languages whose image is not found.
            this.loadLanguageImages();
            this.updateLanguage();
            this.updateLanguagesMenuItems();
            // Fills the user level combo box before the info bar and the root directory are set
            // up.
            this.updateUserLevelToolbarEntries();
            this.m_ctrlInfoBar.updateInfoBar();
            // Starts on the root node of the current tree table; the as cast passes null if the
            // root is not a CTV4DirectoryTreeNode.
            CTV4ApplicationControlManager.applicationControlManager.setCurrentDirectory((CProgramm.database.currentTreeTable.rootNode as CTV4DirectoryTreeNode));
            // Static edit hooks: the parameter classes call these delegates to edit a value, so
            // each edit dialog is opened with this window as its owner.
            CTV4StringParameter.editDelegate = new CTV4StringParameter.doEditDelegate(this.editStringParameter);
            CTV4ValueParameter.editDelegate = new CTV4ValueParameter.doEditDelegate(this.editValueParameter);
            CTV4ComboParameter.editDelegate = new CTV4ComboParameter.doEditDelegate(this.editComboParameter);
            CProgramm.database.userLevelChangedEvent += new System.EventHandler(this.database_userLevelChangedEvent);
            CTV4ApplicationControlManager.applicationControlManager.isOnlineModeChangedEvent += new System.EventHandler(this.applicationControlManager_isOnlineModeChangedEvent);
            CTV4ApplicationControlManager.applicationControlManager.onlineModeProblemEvent += new System.EventHandler<COnlineProblemEventArgs>(this.communicationThread_onlineModeProblemEvent);
            // Fired after all the handlers above are attached, so they receive what the manager
            // raises here.
            CTV4ApplicationControlManager.applicationControlManager.fireEvents();
            // The drag and drop manager works on the dock panel found by name in the visual tree;
            // if none is found it receives null.
            CDragNDropManager.dragNDropManager.init((CVisualExtention.getVisualChildByName(this, "m_ctrlMainDockPanel") as UIElement));
            CTV4ApplicationControlManager.applicationControlManager.doDragNDropCallback = new CTV4ApplicationControlManager.doDragNDropDelete(this.doDragNDrop);
            CTV4ApplicationControlManager.applicationControlManager.flashGUIElementsEvent += new EventHandler<CFlashGUIElementsEventArgs>(this.applicationControlManager_flashGUIElementsEvent);
            CTV4ApplicationControlManager.applicationControlManager.getGUIElementRectCallback = new CTV4ApplicationControlManager.getGUIElementRectDelegate(this.getGUIElementRect);
            // Add-ons are built after the database state, languages and user level are set up,
            // because filterAddOns at the end of initAddOns depends on the current user level and
            // version.
            this.initAddOns();
            this.updateDatabaseMenuAndToolbarEntries();
            this.updateDatabaseHelpMenuEntries();
            this.updateAddressingMenuItem();
            // The recent file list fills the given menu item itself and routes clicks to
            // recentFileMenu_Click, which reads the path from the clicked item's Tag.
            CRecentFileList.setUpdateMenu(this.m_ctrlRecentFileListFileMenuItem, new RoutedEventHandler(this.recentFileMenu_Click));
            CTV4ApplicationControlManager.applicationControlManager.resetLayoutEvent += new EventHandler(this.applicationControlManager_resetLayoutEvent);
            // One-shot timer: due after 30000 ms with an infinite period, so checkForUpdates runs
            // exactly once on a thread-pool thread about thirty seconds after start-up.
            this.m_updatecheckTimer = new Timer(this.checkForUpdates, null, 30000, Timeout.Infinite);
        }

        /// <summary>
        /// Checks for updates.
        /// </summary>
        /// <param name="state">The state.</param>
        private void checkForUpdates(object state) {
            // Runs on a thread-pool thread. The timer fires once, so it is disposed at the start
            // and the field cleared.
            m_updatecheckTimer.Dispose();
            m_updatecheckTimer = null;
            try
            {
                // The optional update assembly is looked for under the common program files
                // folder.
                string sitExDllPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\SIT\SITEx.dll";
                // Only a 64-bit process on a 64-bit system switches to the x86 common program
                // files folder; every other combination keeps the path above.
                if (Environment.Is64BitOperatingSystem && Environment.Is64BitProcess)
                {
                    sitExDllPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86) + @"\SIT\SITEx.dll";
                }
                // Without the file the method does nothing; with it, the assembly is loaded by
                // path, the manager type is found by full name and created through its
                // parameterless constructor.
                if (File.Exists(sitExDllPath))
                {
                    Assembly sitExAssembly = Assembly.LoadFrom(sitExDllPath);
                    Type managerType = sitExAssembly.GetType("IXRIRIO.SIT.COnlineUpdateManager");
                    object managerObject = Activator.CreateInstance(managerType);
                    // The first argument joins a fixed prefix with the first backslash-separated
                    // segment of the module key; for a key "A\B\C" the segment is "A". The second
                    // argument is the current database language.
                    managerType.InvokeMember("checkForUpdates", BindingFlags.InvokeMethod, null, managerObject, new object[] { "TROVIS-VIEW 4 " + CProgramm.database.moduleFullKey.Split('\\')[0], CProgramm.database.language });
                }
            }
            catch { }
        }
        #region Addons
        /// <summary>
        /// Inits the add ons.
        /// </summary>
        private void initAddOns() {
            // Order matters: windows, menu items, toolbar items and list view columns are created
            // first and stored in the dictionaries, then filterAddOns hides what the current user
            // level or version does not allow; the filters index those dictionaries by guid or
            // name.
            this.initAddOnWindows();
            this.initAddOnMenuEntries();
            this.initAddOnToolBarItems();
            this.initAddOnListViewColumns();
            this.filterAddOns();
        }

        /// <summary>
        /// Starts the add ons.
        /// </summary>
        private void startAddOns() {
            // First pass starts every add-on. An add-on that throws is reported and removed, and i
            // is stepped back so the add-on that slides into its place is not skipped; with [A, B,
            // C] and B failing at i = 1, B is removed, i becomes 0 and the loop continues at 1
            // with C.
            for (int i = 0; i < CTV4ApplicationControlManager.applicationControlManager.addOns.Count; i += 1) {
                ITV4AddOn addOn = CTV4ApplicationControlManager.applicationControlManager.addOns[i];
                try {
                    addOn.startAddOn();
                }
                catch (Exception e) {
                    CHandledExceptionDlg.show(e);
                    CTV4ApplicationControlManager.applicationControlManager.addOns.RemoveAt(i);
                    i -= 1;
                }
            }
            // Second pass tells the remaining add-ons that all starts are done; it runs only after
            // the first pass has finished, so failures there are already removed.
            for (int i = 0; i < CTV4ApplicationControlManager.applicationControlManager.addOns.Count; i += 1) {
                ITV4AddOn addOn = CTV4ApplicationControlManager.applicationControlManager.addOns[i];
                try {
                    addOn.startAddOnsCompleted();
                }
                catch (Exception e) {
                    CHandledExceptionDlg.show(e);
                    CTV4ApplicationControlManager.applicationControlManager.addOns.RemoveAt(i);
                    i -= 1;
                }
            }
        }

        /// <summary>
        /// Inits the add on tool bar items.
        /// </summary>
        private void initAddOnToolBarItems() {
            // Rebuilt from scratch: the name dictionary is cleared, then all items of all add-ons
            // are gathered in a SortedList keyed by their order value.
            this.m_AddOnToolBarItemsDict.Clear();
            SortedList<int, IAddOnToolBarItem> addOnToolBarItems = new SortedList<int, IAddOnToolBarItem>();
            for (int i = 0; i < CTV4ApplicationControlManager.applicationControlManager.addOns.Count; i += 1) {
                ITV4AddOn addOn = CTV4ApplicationControlManager.applicationControlManager.addOns[i];
                try {
                    if ((addOn.addOnToolBarItems == null)) {
                        continue;
                    }
                    foreach (IAddOnToolBarItem addOnToolBarItem in addOn.addOnToolBarItems) {
                        // Equal order values are moved to the next free key, so collisions keep
                        // their arrival order; orders 5, 5, 6 end up under keys 5, 6 and 7.
                        int index = addOnToolBarItem.order;
                        while (addOnToolBarItems.ContainsKey(index)) {
                            index += 1;
                        }
                        addOnToolBarItems.Add(index, addOnToolBarItem);
                    }
                }
                catch (Exception e) {
                    CHandledExceptionDlg.show(e);
                    CTV4ApplicationControlManager.applicationControlManager.addOns.RemoveAt(i);
                    i -= 1;
                }
            }
            // Second pass places the items in ascending key order; a failure here is reported and
            // skips only that item, the add-on stays.
            foreach (IAddOnToolBarItem addOnToolBarItem in addOnToolBarItems.Values) {
                try {
                    // The name is required because it is the key of m_AddOnToolBarItemsDict; a
                    // duplicate name makes Add throw and the item is skipped.
                    if (String.IsNullOrEmpty(addOnToolBarItem.toolBarItem.Name)) {
                        throw new Exception("AddOn Toolbars must have a Name!");
                    }
                    this.m_AddOnToolBarItemsDict.Add(addOnToolBarItem.toolBarItem.Name, addOnToolBarItem.toolBarItem);
                    // The target toolbar is searched in the main tray and then in the device tray;
                    // if none has that name, a new toolbar is created in the main tray.
                    ToolBar toolbar = this.findToolbarByName(addOnToolBarItem.toolBarName);
                    if ((toolbar == null)) {
                        toolbar = new ToolBar();
                        // New toolbars get increasing band indices starting at 1, so the first
                        // add-on toolbar gets index 1, the next 2, and so on.
                        toolbar.BandIndex = this.m_nMaxToolBarBandIndex;
                        this.m_nMaxToolBarBandIndex += 1;
                        toolbar.Name = addOnToolBarItem.toolBarName;
                        toolbar.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Continue);
                        this.m_ctrlMainToolBarTray.ToolBars.Add(toolbar);
                        // Each new toolbar gets a checkable View menu entry whose header is bound
                        // to the add-on's toolBarTitle; the Tag holds the toolbar so the Checked
                        // and Unchecked handlers can show or collapse it.
                        MenuItem viewToolBarMenuItem = new MenuItem();
                        Binding binding = new Binding();
                        binding.Source = addOnToolBarItem;
                        binding.Path = new PropertyPath("toolBarTitle");
                        viewToolBarMenuItem.SetBinding(MenuItem.HeaderProperty, binding);
                        viewToolBarMenuItem.Tag = toolbar;
                        viewToolBarMenuItem.IsChecked = true;
                        viewToolBarMenuItem.IsCheckable = true;
                        viewToolBarMenuItem.Checked += new RoutedEventHandler(this.addOnToolBarViewMenuItem_Checked);
                        viewToolBarMenuItem.Unchecked += new RoutedEventHandler(this.addOnToolBarViewMenuItem_Unchecked);
                        // The fixed name is the key under which getViewMenuLayout and
                        // applyViewMenuItemLayout store and restore the checked state of the
                        // entries they reach.
                        viewToolBarMenuItem.Name = addOnToolBarItem.toolBarName + "VisiblityMenuItem";
                        this.m_ctrlToolBarMenuItemsMenuItem.Items.Add(viewToolBarMenuItem);
                        // Only toolbars created here are recorded, so filterAddOnToolbarItems can
                        // later show or hide their View entries by toolbar name.
                        this.m_AddOnToolbarsViewMenuItemsDict.Add(toolbar.Name, viewToolBarMenuItem);
                    }
                    // The item is placed relative to the element named nextName inside the
                    // toolbar: its index plus nextOffset, limited to 0 .. Count. With the element
                    // at 3 and an offset of -1 the item goes to 2; an offset of 10 on a five-item
                    // toolbar gives 5, the end.
                    FrameworkElement nextElement = findToolBarElementByName(toolbar, addOnToolBarItem.nextName);
                    if ((nextElement != null)) {
                        int index = toolbar.Items.IndexOf(nextElement) + addOnToolBarItem.nextOffset;
                        if ((index < 0)) {
                            index = 0;
                        }
                        if ((index > toolbar.Items.Count)) {
                            index = toolbar.Items.Count;
                        }
                        toolbar.Items.Insert(index, addOnToolBarItem.toolBarItem);
                    }
                    else {
                        // If nextName is not found in the toolbar the item is simply appended.
                        toolbar.Items.Add(addOnToolBarItem.toolBarItem);
                    }
                    // Buttons that bring no style of their own get the gray button style from the
                    // toolbar dock panel's resources.
                    if ((addOnToolBarItem.toolBarItem is Button) && (addOnToolBarItem.toolBarItem.Style == null))
                    {
                        addOnToolBarItem.toolBarItem.Style = (Style)this.m_ctrlToolBarDockPanel.FindResource("grayButtonStyle");
                    }
                }
                catch (Exception e) {
                    CHandledExceptionDlg.show(e);
                }
            }
        }

        /// <summary>
        /// Initializes the add on menu entries.
        /// </summary>
        private void initAddOnMenuEntries() {
            // Same two-pass scheme as the toolbar items, with one difference: the name check
            // happens while gathering, so one unnamed menu item removes the whole add-on.
            this.m_AddOnMenuItemsDict.Clear();
            SortedList<int, IAddOnMenuItem> addOnMenuItems = new SortedList<int, IAddOnMenuItem>();
            for (int i = 0; i < CTV4ApplicationControlManager.applicationControlManager.addOns.Count; i += 1) {
                ITV4AddOn addOn = CTV4ApplicationControlManager.applicationControlManager.addOns[i];
                try {
                    if ((addOn.addOnMenuItems == null)) {
                        continue;
                    }
                    foreach (IAddOnMenuItem addOnMenuItem in addOn.addOnMenuItems) {
                        if (String.IsNullOrEmpty(addOnMenuItem.menuItem.Name)) {
                            throw new Exception("AddOn MenuItems must have a Name!");
                        }
                        // Colliding order values move to the next free key, so 3, 3, 3 become 3, 4
                        // and 5.
                        int index = addOnMenuItem.order;
                        while (addOnMenuItems.ContainsKey(index)) {
                            index += 1;
                        }
                        addOnMenuItems.Add(index, addOnMenuItem);
                    }
                }
                catch (Exception e) {
                    CHandledExceptionDlg.show(e);
                    CTV4ApplicationControlManager.applicationControlManager.addOns.RemoveAt(i);
                    i -= 1;
                }
            }
            foreach (IAddOnMenuItem addOnMenuItem in addOnMenuItems.Values) {
                try {
                    // The menu item is recorded by name before it is placed; if no parent is found
                    // below, it stays in the dictionary but is never inserted.
                    this.m_AddOnMenuItemsDict.Add(addOnMenuItem.menuItem.Name, addOnMenuItem.menuItem);
                    // The parent is searched depth-first through the whole main menu, the menu
                    // itself included.
                    ItemsControl parent = this.findMenuItemByName(this.m_ctrlMainMenu, addOnMenuItem.parentMenuItemName);
                    if ((parent != null)) {
                        // The reference item is searched below the parent as well; if it is nested
                        // deeper than a direct child, IndexOf gives -1, so the index becomes
                        // nextOffset - 1 and is then limited to 0 .. Count.
                        ItemsControl next = this.findMenuItemByName(parent, addOnMenuItem.nextName);
                        if ((next != null)) {
                            int index = parent.Items.IndexOf(next) + addOnMenuItem.nextOffset;
                            if ((index < 0)) {
                                index = 0;
                            }
                            if ((index > parent.Items.Count)) {
                                index = parent.Items.Count;
                            }
                            parent.Items.Insert(index, addOnMenuItem.menuItem);
                        }
                        else {
                            parent.Items.Add(addOnMenuItem.menuItem);
                        }
                    }
                }
                catch (Exception e) {
                    CHandledExceptionDlg.show(e);
                }
            }
        }

        /// <summary>
        /// Inits the add on list view columns.
        /// </summary>
        private void initAddOnListViewColumns() {
            // Columns are gathered in order like the other add-on parts; unlike them, they are
            // inserted into the parameter list view instead of being tracked in a dictionary, and
            // filterAddOnListViewColumns later inserts or removes them by asking the list view.
            SortedList<int, IAddOnListViewColumn> addOnListViewColumns = new SortedList<int, IAddOnListViewColumn>();
            for (int i = 0; i < CTV4ApplicationControlManager.applicationControlManager.addOns.Count; i += 1) {
                ITV4AddOn addOn = CTV4ApplicationControlManager.applicationControlManager.addOns[i];
                try {
                    if ((addOn.addOnListViewColumns == null)) {
                        continue;
                    }
                    foreach (IAddOnListViewColumn addOnListViewColumn in addOn.addOnListViewColumns) {
                        // Equal order values are moved to the next free key, so no column replaces
                        // another one.
                        int index = addOnListViewColumn.order;
                        while (addOnListViewColumns.ContainsKey(index)) {
                            index += 1;
                        }
                        addOnListViewColumns.Add(index, addOnListViewColumn);
                    }
                }
                catch (Exception e) {
                    CHandledExceptionDlg.show(e);
                    CTV4ApplicationControlManager.applicationControlManager.addOns.RemoveAt(i);
                    i -= 1;
                }
            }
            foreach (IAddOnListViewColumn addOnListViewColumn in addOnListViewColumns.Values) {
                try {
                    // A column the list view refuses is reported and skipped; the add-on is not
                    // removed for it.
                    this.m_ctrlParameterListView.insertListViewColumn(addOnListViewColumn);
                }
                catch (Exception e) {
                    CHandledExceptionDlg.show(e);
                }
            }
        }

        /// <summary>
        /// Initializes the add on windows.
        /// </summary>
        private void initAddOnWindows() {
            // View menu entries for add-on windows are inserted right after the info bar entry and
            // one after another; if the info bar entry is missing, IndexOf gives -1 and insertion
            // starts at position 0.
            int viewMenuInsertIndex = (this.m_ctrlViewMenuItem.Items.IndexOf(this.m_ctrlInfoBarViewMenuItem) + 1);
            this.m_AddOnWindowsDict.Clear();
            // The main document window is registered under its guid, so an add-on window can name
            // it in mergeWithWindow and be grouped with it.
            this.m_AddOnWindowsDict.Add(this.m_ctrlMainDocumentWindow.Guid, this.m_ctrlMainDocumentWindow);
            List<WindowGroup> openInPinModeWindowsGroups = new List<WindowGroup>();
            SortedList<int, IAddOnWindow> addOnWindows = new SortedList<int, IAddOnWindow>();
            for (int i = 0; i < CTV4ApplicationControlManager.applicationControlManager.addOns.Count; i += 1) {
                ITV4AddOn addOn = CTV4ApplicationControlManager.applicationControlManager.addOns[i];
                try {
                    if ((addOn.addOnWindows == null)) {
                        continue;
                    }
                    foreach (IAddOnWindow addOnWindow in addOn.addOnWindows) {
                        int index = addOnWindow.order;
                        while (addOnWindows.ContainsKey(index)) {
                            index += 1;
                        }
                        addOnWindows.Add(index, addOnWindow);
                    }
                }
                catch (Exception e) {
                    CHandledExceptionDlg.show(e);
                    CTV4ApplicationControlManager.applicationControlManager.addOns.RemoveAt(i);
                    i -= 1;
                }
            }
            foreach (IAddOnWindow addOnWindow in addOnWindows.Values) {
                try {
                    DockableWindow addOnDockableWindow = new DockableWindow();
                    // The add-on's allowed docking flags are turned into SandDock rules: floating
                    // grouped and floating single from the constructor, each docking side from its
                    // own flag bit.
                    DockingRules rules = new DockingRules(true, ((addOnWindow.allowedDocking & TDockSituations.FloatingGrouped) == TDockSituations.FloatingGrouped), ((addOnWindow.allowedDocking & TDockSituations.FloatingSingle) == TDockSituations.FloatingSingle));
                    rules.AllowDockTop = ((addOnWindow.allowedDocking & TDockSituations.DockedTop) == TDockSituations.DockedTop);
                    rules.AllowDockLeft = ((addOnWindow.allowedDocking & TDockSituations.DockedLeft) == TDockSituations.DockedLeft);
                    rules.AllowDockBottom = ((addOnWindow.allowedDocking & TDockSituations.DockedBottom) == TDockSituations.DockedBottom);
                    rules.AllowDockRight = ((addOnWindow.allowedDocking & TDockSituations.DockedRight) == TDockSituations.DockedRight);
                    addOnDockableWindow.DockingRules = rules;
                    addOnDockableWindow.SetValue(KeyboardNavigation.TabNavigationProperty, KeyboardNavigationMode.Continue);
                    // The add-on supplies the content, and the window title is bound to its
                    // windowTitle with underscores removed by the converter.
                    addOnDockableWindow.Child = addOnWindow.frameworkElement;
                    Binding windowTitleBinding = new Binding();
                    windowTitleBinding.Source = addOnWindow;
                    windowTitleBinding.Path = new PropertyPath("windowTitle");
                    windowTitleBinding.Converter = new CRemoveUnderscoreConverter();
                    addOnDockableWindow.SetBinding(DockableWindow.TitleProperty, windowTitleBinding);
                    addOnDockableWindow.Tag = addOnWindow;
                    // An empty guid is rejected because the guid keys both dictionaries and the
                    // View menu entry name; the exception is reported and this window is skipped.
                    if ((addOnWindow.guid == Guid.Empty)) {
                        throw new Exception("The guid of an AddOn window must not be empty!");
                    }
                    addOnDockableWindow.Guid = addOnWindow.guid;
                    // A second window with the same guid makes Add throw, which is reported and
                    // skips the window.
                    this.m_AddOnWindowsDict.Add(addOnWindow.guid, addOnDockableWindow);
                    addOnDockableWindow.DockSituationChanged += new EventHandler(this.dockWindow_DockSituationChanged);
                    addOnDockableWindow.Closed += new EventHandler(this.dockWindow_Closed);
                    Size size = addOnWindow.requestedSize;
                    addOnDockableWindow.FloatingSize = size;
                    // Only the placement bits of defaultDock are kept; showInPinMode is read
                    // separately and makes the group float after the loop.
                    TDockSituations initDockSituation = (addOnWindow.defaultDock & (TDockSituations.DockedLeft | TDockSituations.DockedTop | TDockSituations.DockedBottom | TDockSituations.DockedRight | TDockSituations.FloatingGrouped));
                    bool bOpenInPinMode = ((addOnWindow.defaultDock & TDockSituations.showInPinMode) == TDockSituations.showInPinMode);
                    // A window can join the group of an already registered window, which is the
                    // main document window or an add-on window with a lower order key; a target
                    // placed later is not yet registered, so the window gets its own group
                    // instead.
                    if (this.m_AddOnWindowsDict.ContainsKey(addOnWindow.mergeWithWindow)) {
                        // The target's parent is expected to be a WindowGroup; if it is not, the
                        // null group makes the next line throw and the window is skipped.
                        WindowGroup groupWindow = this.m_AddOnWindowsDict[addOnWindow.mergeWithWindow].Parent as WindowGroup;
                        groupWindow.Windows.Add(addOnDockableWindow);
                        applyTooltipsToWindowGroup(groupWindow);
                        SplitContainer spc = groupWindow.Parent as SplitContainer;
                        // When the shared group sits in one of the four side containers, that
                        // container's content size grows to the requested height (top and bottom)
                        // or width (left and right) if it is larger; it never shrinks here.
                        if (spc == m_ctrlBottomSplitContainer
                            && size.Height > (double)m_ctrlBottomSplitContainer.GetValue(DockSite.ContentSizeProperty)) {
                            m_ctrlBottomSplitContainer.SetValue(DockSite.ContentSizeProperty, size.Height);
                        }
                        if (spc == m_ctrlTopSplitContainer
                            && size.Height > (double)m_ctrlTopSplitContainer.GetValue(DockSite.ContentSizeProperty)) {
                            m_ctrlTopSplitContainer.SetValue(DockSite.ContentSizeProperty, size.Height);
                        }
                        if (spc == m_ctrlLeftSplitContainer
                            && size.Width > (double)m_ctrlLeftSplitContainer.GetValue(DockSite.ContentSizeProperty)) {
                            m_ctrlLeftSplitContainer.SetValue(DockSite.ContentSizeProperty, size.Width);
                        }
                        if (spc == m_ctrlRightSplitContainer
                            && size.Width > (double)m_ctrlRightSplitContainer.GetValue(DockSite.ContentSizeProperty)) {
                            m_ctrlRightSplitContainer.SetValue(DockSite.ContentSizeProperty, size.Width);
                        }
                    }
                    else {
                        WindowGroup group = new WindowGroup();
                        group.Windows.Add(addOnDockableWindow);
                        applyTooltipsToWindowGroup(group);
                        // A new group goes to the container for its placement; None is treated
                        // like DockedLeft. The side container only grows to the requested size
                        // when the window does not open in pin mode.
                        switch (initDockSituation) {
                            case TDockSituations.None:
                            case TDockSituations.DockedLeft:
                                if (size.Width > (double)this.m_ctrlLeftSplitContainer.GetValue(DockSite.ContentSizeProperty) && !bOpenInPinMode) {
                                    this.m_ctrlLeftSplitContainer.SetValue(DockSite.ContentSizeProperty, size.Width);
                                }
                                this.m_ctrlLeftSplitContainer.Children.Add(group);
                                break;
                            case TDockSituations.DockedTop:
                                if (size.Height > (double)this.m_ctrlTopSplitContainer.GetValue(DockSite.ContentSizeProperty) && !bOpenInPinMode) {
                                    this.m_ctrlTopSplitContainer.SetValue(DockSite.ContentSizeProperty, size.Height);
                                }
                                this.m_ctrlTopSplitContainer.Children.Add(group);
                                break;
                            case TDockSituations.DockedBottom:
                                if (size.Height > (double)this.m_ctrlBottomSplitContainer.GetValue(DockSite.ContentSizeProperty) && !bOpenInPinMode) {
                                    this.m_ctrlBottomSplitContainer.SetValue(DockSite.ContentSizeProperty, size.Height);
                                }
                                this.m_ctrlBottomSplitContainer.Children.Add(group);
                                break;
                            case TDockSituations.DockedRight:
                                if (size.Width > (double)this.m_ctrlRightSplitContainer.GetValue(DockSite.ContentSizeProperty) && !bOpenInPinMode) {
                                    this.m_ctrlRightSplitContainer.SetValue(DockSite.ContentSizeProperty, size.Width);
                                }
                                this.m_ctrlRightSplitContainer.Children.Add(group);
                                break;
                            // Floating-grouped windows are added to the main split container.
                            case TDockSituations.FloatingGrouped:
                                this.m_ctrlMainSplitContainer.Children.Add(group);
                                break;
                            // Any combination of several placement bits matches no case and
                            // throws; the window stays in the guid dictionary but gets no View
                            // menu entry.
                            default:
                                throw new Exception("Invalid Value for defaultDock");
                        }
                        if (bOpenInPinMode) {
                            openInPinModeWindowsGroups.Add(group);
                        }
                    }
                    // Each window gets a checked, checkable View entry with its title bound to the
                    // add-on, and the add-on window in its Tag for the Checked and Unchecked
                    // handlers.
                    MenuItem viewWindowMenuItem = new MenuItem();
                    Binding binding = new Binding();
                    binding.Source = addOnWindow;
                    binding.Path = new PropertyPath("windowTitle");
                    viewWindowMenuItem.SetBinding(MenuItem.HeaderProperty, binding);
                    // The name embeds the guid in "N" format, 32 hex digits without hyphens, so
                    // the stored checked state in the layout settings is tied to that window's
                    // guid.
                    viewWindowMenuItem.Name = "m_ctrlWindow_" + addOnWindow.guid.ToString("N") + "_MenuItem";
                    viewWindowMenuItem.Tag = addOnWindow;
                    viewWindowMenuItem.IsCheckable = true;
                    viewWindowMenuItem.IsChecked = true;
                    viewWindowMenuItem.Checked+=this.addOnWindowViewMenuItem_Checked;
                    viewWindowMenuItem.Unchecked+=this.addOnWindowViewMenuItem_Unchecked;
                    this.m_ctrlViewMenuItem.Items.Insert(viewMenuInsertIndex, viewWindowMenuItem);
                    this.m_AddOnWindowsViewMenuItemsDict.Add(addOnWindow.guid, viewWindowMenuItem);
                    // Next entry goes below this one, keeping the View menu in ascending order
                    // key.
                    viewMenuInsertIndex++;
                    // Lets the add-on ask for its window to be shown; see
                    // addOnWindow_visiblityRequestedEvent.
                    addOnWindow.visiblityRequestedEvent += addOnWindow_visiblityRequestedEvent;
                }
                catch (Exception e) {
                    CHandledExceptionDlg.show(e);
                }
            }
            // Pin-mode groups are floated in a cascade: the first at (250, 250), each next 50
            // pixels further right and down.
            double seriesPlacementX = 200.0;
            double seriesPlacementY = 200.0;
            foreach (WindowGroup group in openInPinModeWindowsGroups) {
                seriesPlacementX += 50.0;
                seriesPlacementY += 50.0;
                // The floating size is the group size plus 16 in width and 34 in height.
                group.Float(new Rect(new Point(seriesPlacementX, seriesPlacementY)
                    , new Size(group.Width + 16.0, group.Height + 34.0)), WindowOpenMethod.OnScreenSelect);
            }
        }

		/// <summary>
		/// Applies the tooltips to window group.
		/// </summary>
		/// <param name="a_windowGroup">The window group.</param>
        private void applyTooltipsToWindowGroup(WindowGroup a_windowGroup) {
            // The template must be applied so the named template parts exist before they are
            // searched.
            a_windowGroup.ApplyTemplate();
            // Tooltips are set in a chain: the pin button is only looked at when the close button
            // was found, and the options button only when the pin button was found.
            FrameworkElement closeButton = (CVisualExtention.getVisualChildByName(a_windowGroup, "PART_CloseButton") as FrameworkElement);
            if ((closeButton != null)) {
                closeButton.ToolTip = CGUIResourceManager.resourceManager.getString("strGroupWindowCloseToolTip");
                FrameworkElement pinButton = (CVisualExtention.getVisualChildByName(a_windowGroup, "PART_PinButton") as FrameworkElement);
                if ((pinButton != null)) {
                    pinButton.ToolTip = CGUIResourceManager.resourceManager.getString("strGroupWindowPinToolTip");
                    FrameworkElement optionsButton = (CVisualExtention.getVisualChildByName(a_windowGroup, "PART_OptionsButton") as FrameworkElement);
                    if ((optionsButton != null)) {
                        optionsButton.ToolTip = CGUIResourceManager.resourceManager.getString("strGroupWindowOptionsToolTip");
                    }
                }
            }
        }

        /// <summary>
        /// Updates the addressing menu item.
        /// </summary>
        private void updateAddressingMenuItem() {
            // The addressing entry is shown only when the main table has an address and the
            // communication manager offers an addressing dialog; its header is the dialog name
            // followed by "...".
            if (((CProgramm.database.currentMainTable.address != null) 
                        && CTV4ApplicationControlManager.applicationControlManager.communicationManager.hasAddressingDialog)) {
                this.m_ctrlAddressingMenuItem.Visibility = Visibility.Visible;
                this.m_ctrlAddressingMenuItem.Header = (CTV4ApplicationControlManager.applicationControlManager.communicationManager.addressingDialogName + "...");
            }
            else {
                this.m_ctrlAddressingMenuItem.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Updates the database menu and toolbar entries.
        /// </summary>
        private void updateDatabaseMenuAndToolbarEntries() {
            // Previous database entries are taken out of the device menu and the database toolbar
            // first, so each call rebuilds them from the current menu table without duplicates.
            foreach (FrameworkElement menuItem in this.m_DatabaseMenuItems) {
                this.m_ctrlDeviceMenuItem.Items.Remove(menuItem);
            }
            this.m_DatabaseMenuItems.Clear();
			foreach (Button button in this.m_DatabaseMenuToolBarButtons) {
				this.m_ctrlDatabaseMenuEntriesToolBar.Items.Remove(button);
			}
			this.m_DatabaseMenuToolBarButtons.Clear();
			// Counts every visible entry, separators included; when it stays 0 the fixed separator
			// is hidden at the end.
			int nVisibleEntries = 0;
            if ((CProgramm.database.currentMenuTable != null)) {
                // An existing language resource manager is switched to the current GUI language on
                // every call, so texts follow a language change.
                if ((this.m_MENU_rm != null)) {
                    this.m_MENU_rm.setLanguage(CGUIResourceManager.language);
                }
                // Menu table entries are walked by index; hidden entries are skipped.
                for (int nCount = 0; (nCount < CProgramm.database.currentMenuTable.names.Length); nCount++) {
                    if (CProgramm.database.currentMenuTable.isVisible(nCount)) {
                        ImageSource entryImage = null;
                        // The resource manager is created lazily from the module's
                        // "<moduleName>_Menu.xml" in the module directory, only once a visible
                        // entry exists.
                        if ((this.m_MENU_rm == null)) {
                            this.m_MENU_rm = new CWPFLanguageResourceManager(Path.Combine(CSettingsManager.getModuleDirectory(CProgramm.database.moduleFullKey, true), CProgramm.database.moduleName + "_Menu.xml"));
                            this.m_MENU_rm.setLanguage(CGUIResourceManager.language);
                        }
                        // Separators get no image; other entries take their icon by entry name.
                        if (!CProgramm.database.currentMenuTable.isSeparator(nCount)) {
                            entryImage = this.getMENUImage(nCount);
                        }
                        // One command instance carries the entry index and serves both the toolbar
                        // button and the menu item of that entry.
                        ICommand command = new IXRIRIO.View4.Commands.CMENUEntryExecuteCommand(nCount);
                        // Entries marked as buttons also get a 32 by 32 toolbar button, with a
                        // tooltip looked up under the entry name plus "_Tooltip".
                        if (CProgramm.database.currentMenuTable.isButton(nCount)) {
                            Button button = new Button();
                            button.Height = 32.0;
                            button.Width = 32.0;
                            button.ToolTip = this.m_MENU_rm.getString(CProgramm.database.currentMenuTable.names[nCount] + "_Tooltip");
							button.Content = new Image {
								Source = entryImage,
							};
							button.Command = command;
							this.m_ctrlDatabaseMenuEntriesToolBar.Items.Add(button);
							this.m_DatabaseMenuToolBarButtons.Add(button);
                        }
						nVisibleEntries++;
                        // Separator entries become menu separators; the rest become menu items
                        // headed by the translated entry name, with a 16 by 16 icon when an image
                        // exists.
                        if (CProgramm.database.currentMenuTable.isSeparator(nCount)) {
                            FrameworkElement sep = new Separator();
                            this.m_DatabaseMenuItems.Add(sep);
                            this.m_ctrlDeviceMenuItem.Items.Add(sep);
                        }
                        else {
                            MenuItem entry = new MenuItem();
                            entry.Header = this.m_MENU_rm.getString(CProgramm.database.currentMenuTable.names[nCount]);
                            entry.Command = command;
                            if ((entryImage != null)) {
                                entry.Icon = new Image {
									Source = entryImage,
									Width = 16.0,
									Height = 16.0
                                };
                            }
                            this.m_DatabaseMenuItems.Add(entry);
                            this.m_ctrlDeviceMenuItem.Items.Add(entry);
                        }
                    }
                }
            }
            // The fixed separator is taken out and reinserted right above the first database
            // entry; it is removed first so that the index computed by IndexOf already accounts
            // for the removal.
            if ((nVisibleEntries > 0)) {
                this.m_ctrlMENUDeviceMenuSeparator.Visibility = Visibility.Visible;
                this.m_ctrlDeviceMenuItem.Items.Remove(this.m_ctrlMENUDeviceMenuSeparator);
                this.m_ctrlDeviceMenuItem.Items.Insert(this.m_ctrlDeviceMenuItem.Items.IndexOf(this.m_DatabaseMenuItems[0]), this.m_ctrlMENUDeviceMenuSeparator);
            }
            else {
                this.m_ctrlMENUDeviceMenuSeparator.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Updates the database help menu entries.
        /// </summary>
        private void updateDatabaseHelpMenuEntries() {
            // Help documents are rebuilt from the help file manager each time; a language or
            // version change can give a different list.
            this.m_ctrlDocumentationHelpMenuItem.Items.Clear();
            CHelpFileManager helpFileManager = new CHelpFileManager(CProgramm.database);
            List<CHelpEntry> helpEntries = helpFileManager.getHelpEntries();
            foreach (CHelpEntry helpEntry in helpEntries) {
                // Each '&' in the entry name is replaced by '_', which WPF treats as its access
                // key marker.
                MenuItem menuItem = new MenuItem {
                    Header = helpEntry.name.Replace('&', '_')
                };
                // Web links get the world icon, everything else the PDF icon; the entry itself
                // rides in the Tag for HelpMenuItem_Click.
                if (helpEntry.isHttpLink) {
                    menuItem.Icon = new Image {
                        Source = (ImageSource)this.FindResource("fileWorldImage"),
                        Height = 16.0
                    };
                }
                else {
                    menuItem.Icon = new Image {
                        Source = (ImageSource)this.FindResource("filePdfImage"),
                        Height = 16.0
                    };
                }
                menuItem.Tag = helpEntry;
                menuItem.Click += new RoutedEventHandler(this.HelpMenuItem_Click);
                this.m_ctrlDocumentationHelpMenuItem.Items.Add(menuItem);
            }
        }

        /// <summary>
        /// updates all language relevant controls
        /// </summary>
        private void updateLanguage() {
            // Translates the texts of this window's controls through the GUI resource manager.
            CGUIResourceManager.resourceManager.translateControl(this);
        }

        /// <summary>
        /// loads the images of all available languages.
        /// </summary>
        private void loadLanguageImages() {
            // For each available language a XAML resource dictionary named by its three-letter ISO
            // code, for example "deu.xaml", is read from the install folder and merged into the
            // window resources; languages without such a file are skipped.
            foreach (CultureInfo language in CGUIResourceManager.resourceManager.getAvailableLanguages()) {
                string resourceDictionaryPath = Path.Combine(CSettingsManager.trovisViewInstallPath, (language.ThreeLetterISOLanguageName + ".xaml"));
                if (File.Exists(resourceDictionaryPath)) {
                    using (FileStream resourceFileStream = File.OpenRead(resourceDictionaryPath)) {
                        ResourceDictionary resourceDictionary = XamlReader.Load(resourceFileStream) as ResourceDictionary;
                        this.Resources.MergedDictionaries.Add(resourceDictionary);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the languages menu items.
        /// </summary>
        private void updateLanguagesMenuItems() {
            // Lists only the languages whose image resource, keyed by the three-letter code, can
            // be found; the entry of the current GUI language is checked.
            this.m_ctrlLanguageOptionMenuItem.Items.Clear();
            foreach (CultureInfo language in CGUIResourceManager.resourceManager.getAvailableLanguages()) {
                ImageSource languageImage = this.TryFindResource(language.ThreeLetterISOLanguageName) as ImageSource;
                if ((languageImage != null)) {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Click += new RoutedEventHandler(this.languageMenuItem_Click);
                    menuItem.Tag = language;
                    menuItem.IsChecked = (language.ThreeLetterISOLanguageName == CGUIResourceManager.language);
                    StackPanel panel = new StackPanel();
                    panel.Orientation = Orientation.Horizontal;
                    StackPanel infoPanel = new StackPanel();
                    infoPanel.VerticalAlignment = VerticalAlignment.Center;
                    TextBlock label = new TextBlock();
                    label.Text = language.NativeName;
                    label.VerticalAlignment = VerticalAlignment.Center;
                    infoPanel.Children.Add(label);
                    Image image = new Image();
                    image.Source = languageImage;
                    image.Width = 32;
                    image.Height = 24;
                    image.Margin = new Thickness(0, 0, 5, 0);
                    panel.Children.Add(image);
                    panel.Children.Add(infoPanel);
                    menuItem.Header = panel;
                    // When the loaded module lacks the language, a small italic note is added
                    // under the language name.
                    if (!CProgramm.database.isLanguageAvailable(language.ThreeLetterISOLanguageName)) {
                        TextBlock infotext = new TextBlock();
                        infotext.Text = CGUIResourceManager.resourceManager.getString("strModuleLangNotAvailable", language.ThreeLetterISOLanguageName);
                        infotext.FontSize = 10;
                        infotext.FontWeight = FontWeights.Light;
                        infotext.FontStyle = FontStyles.Italic;
                        infoPanel.Children.Add(infotext);
                    }
                    this.m_ctrlLanguageOptionMenuItem.Items.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Updates the user level toolbar entries.
        /// </summary>
        private void updateUserLevelToolbarEntries() {
            // The flag makes m_ctrlUserLevelComboBox_SelectionChanged ignore the selection changes
            // that clearing and refilling the list causes.
            this.m_bInUpdateUserLevelToolbarEntries = true;
            this.m_ctrlUserLevelComboBox.Items.Clear();
            int nIndex = 0;
            int nUserLevelIndex = -1;
            // ids and names are parallel arrays: nIndex counts every id, hidden ones included, so
            // the name always matches its id. With ids [1, 2, 3], only 1 and 3 visible and user
            // level 3, the items are names[0] and names[2] and the selection index is 1.
            foreach (int nId in CProgramm.database.currentLevelTable.ids) {
                if (CProgramm.database.currentLevelTable.isVisible(nId)) {
                    string strLevelName = CProgramm.database.currentLevelTable.names[nIndex];
                    if (nId == CProgramm.database.userLevel) {
                        nUserLevelIndex = this.m_ctrlUserLevelComboBox.Items.Count;
                    }
                    this.m_ctrlUserLevelComboBox.Items.Add(strLevelName);
                }
                nIndex++;
            }
            // If the current level is not among the visible ones, the selection is made by name,
            // taking the name at the user level's position in ids.
            if ((nUserLevelIndex < 0)) {
                this.m_ctrlUserLevelComboBox.SelectedItem = CProgramm.database.currentLevelTable.names[Array.IndexOf(CProgramm.database.currentLevelTable.ids, CProgramm.database.userLevel)];
            }
            else {
                // The current level is visible, so it is selected by its position in the combo
                // box.
                this.m_ctrlUserLevelComboBox.SelectedIndex = nUserLevelIndex;
            }
            // From here on, selection changes made by the user set the level again.
            this.m_bInUpdateUserLevelToolbarEntries = false;
        }

		/// <summary>
		/// Handles the CanExecute event of the PrintCommandBinding control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void PrintCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
			// Command binding handlers only forward to the static canExecute and execute methods
			// of the matching command class, passing the sender along.
			IXRIRIO.View4.Commands.CPrintCommand.canExecute(sender, e);
		}

		/// <summary>
		/// Handles the Executed event of the PrintCommandBinding control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void PrintCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
			// The event arguments are not passed on; only the sender is.
			IXRIRIO.View4.Commands.CPrintCommand.execute(sender);
		}

		/// <summary>
		/// Handles the CanExecute event of the SaveFileCommandBinding control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void SaveFileCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
			IXRIRIO.View4.Commands.CSaveFileCommand.canExecute(sender, e);
		}

		/// <summary>
		/// Handles the Executed event of the SaveFileCommandBinding control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void SaveFileCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
			IXRIRIO.View4.Commands.CSaveFileCommand.execute(sender);
		}

		/// <summary>
		/// Handles the CanExecute event of the NewFileCommandBinding control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void NewFileCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
			IXRIRIO.View4.Commands.CNewFileCommand.canExecute(sender, e);
		}

		/// <summary>
		/// Handles the Executed event of the NewFileCommandBinding control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void NewFileCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
			IXRIRIO.View4.Commands.CNewFileCommand.execute(sender);
		}

		/// <summary>
		/// Handles the CanExecute event of the LoadFileCommandBinding control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.CanExecuteRoutedEventArgs"/> instance containing the event data.</param>
		private void LoadFileCommandBinding_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e) {
			IXRIRIO.View4.Commands.CLoadFileCommand.canExecute(sender, e);
		}

		/// <summary>
		/// Handles the Executed event of the LoadFileCommandBinding control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.ExecutedRoutedEventArgs"/> instance containing the event data.</param>
		private void LoadFileCommandBinding_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e) {
			IXRIRIO.View4.Commands.CLoadFileCommand.execute(sender);
		}

		/// <summary>
		/// Handles the currentDirectoryChangeCompletedEvent event of the m_ctrlParameterListView control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void m_ctrlParameterListView_currentDirectoryChangeCompletedEvent(object sender, System.EventArgs e) {
            // When the parameter list has finished changing directory, the navigation bar is told
            // so.
            this.m_ctrlNavigationBar.changeDirectoryCompleted();
		}

		/// <summary>
		/// Opens the main window.
		/// </summary>
		private void openMainWindow() {
			((CWPFInvokeWrapper)this).beginInvoke(new CMainWindow.MethodInvoker(() => {
				// The open request may come through the manager's registered command; the work is
				// queued on this window's dispatcher and runs there later.
				this.m_ctrlMainDocumentWindow.Open(WindowOpenMethod.OnScreenSelect);
			}));
		}

		/// <summary>
		/// Handles the visualChildrenChangedEvent event of the m_ctrlMainSplitContainer control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="IXRIRIO.View4.CVisualAddRemovEventArgs"/> instance containing the event data.</param>
		private void m_ctrlMainSplitContainer_visualChildrenChangedEvent(object sender, CVisualAddRemovEventArgs e) {
			// Tracks which WindowGroup holds the main document window. When such a group is added,
			// its window collection is watched and the previous group is released: unsubscribed,
			// and its template reset to the default.
			if ((e.visualAdded != null)
						&& (e.visualAdded is WindowGroup)) {
				WindowGroup visualAdded = (e.visualAdded as WindowGroup);
				if (visualAdded.Windows.Contains(this.m_ctrlMainDocumentWindow)) {
					visualAdded.Windows.CollectionChanged+=this.MainWindowGroup_Windows_CollectionChanged;
					if ((this.m_ctrlMainWindowGroup != null)) {
						this.m_ctrlMainWindowGroup.Windows.CollectionChanged-=this.MainWindowGroup_Windows_CollectionChanged;
						this.m_ctrlMainWindowGroup.ClearValue(ContentControl.TemplateProperty);
					}
					// Called directly from Window_Loaded with the default group, so a group exists
					// here before applyLayout can move the main window.
					this.m_ctrlMainWindowGroup = visualAdded;
					this.updateMainWindowGroupTabTemplate();
				}
			}
		}

		/// <summary>
		/// Handles the CollectionChanged event of the MainWindowGroup_Windows control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void MainWindowGroup_Windows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
			this.updateMainWindowGroupTabTemplate();
		}

		/// <summary>
		/// Updates the main window group tab template.
		/// </summary>
		private void updateMainWindowGroupTabTemplate() {
			// With more than one window the group uses its default tabbed template; alone, the
			// main document window uses the single-window template from the dock side resources.
			if ((this.m_ctrlMainWindowGroup.Windows.Count > 1)) {
				this.m_ctrlMainWindowGroup.ClearValue(ContentControl.TemplateProperty);
            } else {
				this.m_ctrlMainWindowGroup.Template = (ControlTemplate)this.m_ctrlDockSide.FindResource("singleWindowControlTemplate");
			}
		}

		/// <summary>
		/// Handles the ShowWindowControls event of the m_ctrlDockSide control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="Divelements.SandDock.ShowWindowControlsEventArgs"/> instance containing the event data.</param>
		private void m_ctrlDockSide_ShowWindowControls(object sender, ShowWindowControlsEventArgs e) {
			// A fresh context menu for the window header; its DataContext is the window, which the
			// menu items inherit, so the click handlers below read the DockableWindow from the
			// clicked item's DataContext.
			e.ContextMenu = new ContextMenu {
				DataContext = e.Window
			};
			MenuItem maximizeMenuItem = new MenuItem {
				Header = CGUIResourceManager.resourceManager.getString("strMaximize")
			};
			maximizeMenuItem.Click+=this.ctrlMaximizeMenuItem_Click;
			e.ContextMenu.Items.Add(maximizeMenuItem);
			MenuItem dockedMenuItem = new MenuItem {
				Header = CGUIResourceManager.resourceManager.getString("strDocked"),
				IsChecked = true
			};
			dockedMenuItem.Click+=this.ctrlDockedMenuItem_Click;
			// The "docked" check follows the window's dock situation one way through the
			// converter; the click handler below does the actual docking or floating.
			Binding dockBinding = new Binding();
			dockBinding.Source = e.Window;
			dockBinding.Path = new PropertyPath("DockSituation");
			dockBinding.Converter = new CDockSituationToBooleanConverter();
			dockBinding.Mode = BindingMode.OneWay;
			dockedMenuItem.SetBinding(MenuItem.IsCheckedProperty, dockBinding);
			e.ContextMenu.Items.Add(dockedMenuItem);
			e.ContextMenu.Items.Add(new Separator());
			MenuItem closeMenuItem = new MenuItem {
				Header = CGUIResourceManager.resourceManager.getString("strClose")
			};
			closeMenuItem.Click+=this.ctrlCloseMenuItem_Click;
			e.ContextMenu.Items.Add(closeMenuItem);
		}

		/// <summary>
		/// Handles the Click event of the ctrlMaximizeMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void ctrlMaximizeMenuItem_Click(object sender, RoutedEventArgs e) {
			// "Maximize" floats the window inside the main window with a 15 pixel margin on all
			// sides: for a 1200 by 800 main window the float is 1170 by 770 at Left + 15, Top +
			// 15.
			DockableWindow dockableWindow = (((MenuItem)(sender)).DataContext as DockableWindow);
			dockableWindow.FloatingSize = new Size((this.ActualWidth - 30.0), (this.ActualHeight - 30.0));
			dockableWindow.FloatingLocation = new Point((this.Left + 15.0), (this.Top + 15.0));
			dockableWindow.Float(WindowOpenMethod.OnScreenActivate);
		}

		/// <summary>
		/// Handles the Click event of the ctrlDockedMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void ctrlDockedMenuItem_Click(object sender, RoutedEventArgs e) {
			DockableWindow dw = (((MenuItem)(sender)).DataContext as DockableWindow);
			// Toggles: a docked window is floated, any other state is docked.
			if ((dw.DockSituation == DockSituation.Docked)) {
				dw.Float(WindowOpenMethod.OnScreenActivate);
				return;
			}
			dw.Dock(WindowOpenMethod.OnScreenActivate);
		}

		/// <summary>
		/// Handles the Click event of the ctrlCloseMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void ctrlCloseMenuItem_Click(object sender, RoutedEventArgs e) {
			DockableWindow dw = (((MenuItem)(sender)).DataContext as DockableWindow);
			// Closing fires the dock window's Closed event, which for add-on windows unchecks
			// their View entry.
			dw.Close();
		}

		/// <summary>
		/// Handles the resetLayoutEvent event of the applicationControlManager control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void applicationControlManager_resetLayoutEvent(object sender, System.EventArgs e) {
			// The reset request is queued on this window's dispatcher instead of running at once.
			new CWPFInvokeWrapper(this).beginInvoke(new CMainWindow.MethodInvoker(this.resetLayout));
		}

		/// <summary>
		/// Resets the layout.
		/// </summary>
		private void resetLayout() {
			// Goes back to the layout captured in Window_Loaded before the user settings were
			// applied, then resets the zoom and the grid row heights and redraws any flashing,
			// because element positions change.
			this.applyLayout(this.m_defaultLayoutSettings);
			CZoomFactor.globalZoomFactor.zoomFactor = CZoomFactor.globalZoomFactor.defaultZoomFactor;
			this.resetMainGridRowHeights();
			this.updateFlashElements();
		}

		/// <summary>
		/// Handles the Click event of the recentFileMenu control.
		/// </summary>
		/// <param name="a_sender">The source of the event.</param>
		/// <param name="a_args">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void recentFileMenu_Click(object a_sender, RoutedEventArgs a_args) {
			// The menu item's Tag holds the file path; only a successful load is recorded in the
			// recent file list.
			String fileName = ((MenuItem)(a_sender)).Tag.ToString();
			try {
				if (CTV4ApplicationControlManager.applicationControlManager.loadFile(fileName)) {
					CRecentFileList.openFile(fileName);
				}
			}
			catch (UnauthorizedAccessException e) {
				CMessageBox.Show(e.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (System.Security.SecurityException e) {
				CMessageBox.Show(e.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (IOException e) {
				CMessageBox.Show(e.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch (Exception e) {
				CHandledExceptionDlg.show(e);
			}
		}

		/// <summary>
		/// Handles the flashGUIElementsEvent event of the applicationControlManager control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="TV4Interfaces.CFlashGUIElementsEventArgs"/> instance containing the event data.</param>
		private void applicationControlManager_flashGUIElementsEvent(object sender, TV4Interfaces.CFlashGUIElementsEventArgs e) {
			// Old highlights are removed before new ones are drawn, then the names are copied into
			// the field so a resize or layout reset can draw them again through
			// updateFlashElements.
			this.removeFlashingFromElements();
			this.flashGUIElements(e.flashGUIElements);
			this.m_strFlashedGUIElements = new String[e.flashGUIElements.Count];
			e.flashGUIElements.CopyTo(this.m_strFlashedGUIElements, 0);
		}

		/// <summary>
		/// Removes the flashing from elements.
		/// </summary>
		private void removeFlashingFromElements() {
			// Only names starting with "IXRIRIO.View4.CMainWindow." refer to this window; the rest
			// of the name is looked up as a named visual child, so
			// "IXRIRIO.View4.CMainWindow.m_ctrlInfoBar" finds "m_ctrlInfoBar".
			foreach (String guiElementName in this.m_strFlashedGUIElements) {
				if (guiElementName.StartsWith("IXRIRIO.View4.CMainWindow.")) {
					String subName = guiElementName.Substring("IXRIRIO.View4.CMainWindow.".Length);
					UIElement element = (CVisualExtention.getVisualChildByName(this, subName) as UIElement);
					if (((element != null) 
								&& this.m_flashAdornerDict.ContainsKey(element))) {
						// Only elements that got an adorner are cleaned up; the dictionary is
						// cleared afterwards in any case.
						AdornerLayer.GetAdornerLayer(element).Remove(this.m_flashAdornerDict[element]);
					}
				}
			}
			this.m_flashAdornerDict.Clear();
		}

		/// <summary>
		/// Flashes the GUI elements.
		/// </summary>
		/// <param name="a_strGUIElementNames">A_STR GUI element names.</param>
		private void flashGUIElements(System.Collections.Generic.IList<String> a_strGUIElementNames) {
			// Each named element of this window gets a flashing adorner; names with another prefix
			// and names not found in the visual tree are skipped.
			foreach (String guiElementName in a_strGUIElementNames) {
				if (guiElementName.StartsWith("IXRIRIO.View4.CMainWindow.")) {
					String subName = guiElementName.Substring("IXRIRIO.View4.CMainWindow.".Length);
					UIElement element = (CVisualExtention.getVisualChildByName(this, subName) as UIElement);
					if ((element != null)) {
						global::System.Windows.Documents.AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(element);
						// The highlight reaches 4 pixels outside the element, but drops to 0 as
						// soon as any side of the element lies within 4 pixels of the window edge;
						// an element with topLeft.X = 2 gets no margin.
						double extend = 4;
						Rect elementRect = VisualTreeHelper.GetDescendantBounds(element);
						// The element's bounds are converted into window coordinates so their
						// distance to the window edges can be measured.
						GeneralTransform transformation = element.TransformToVisual(this);
						Point topLeft = transformation.Transform(elementRect.TopLeft);
						Point bottomRight = transformation.Transform(elementRect.BottomRight);
						if ((topLeft.X < extend)) {
							extend = 0;
						}
						if ((topLeft.Y < extend)) {
							extend = 0;
						}
						if ((bottomRight.X > (this.RenderSize.Width - extend))) {
							extend = 0;
						}
						if ((bottomRight.Y > (this.RenderSize.Height - extend))) {
							extend = 0;
						}
						global::IXRIRIO.View4.CFlashGuiElementAdorner flashAdorner = new CFlashGuiElementAdorner(element);
						flashAdorner.extend = extend;
						// The element must not already have an adorner; a name listed twice makes
						// Add throw.
						this.m_flashAdornerDict.Add(element, flashAdorner);
						adornerLayer.Add(flashAdorner);
						// The pulse starts after 2 seconds: the margin grows by 5 over 200 ms and
						// shrinks back, forever.
						DoubleAnimation ani = new DoubleAnimation();
						ani.By = 5;
						ani.AccelerationRatio = 0.5;
						ani.DecelerationRatio = 0.5;
						ani.AutoReverse = true;
						ani.RepeatBehavior = RepeatBehavior.Forever;
						ani.Duration = new TimeSpan(0, 0, 0, 0, 200);
						ani.BeginTime = new TimeSpan(0, 0, 0, 0, 2000);
						flashAdorner.BeginAnimation(CFlashGuiElementAdorner.extendProperty, ani);
						// The four sides start at the distance from the element to the matching
						// window edge and shrink to 0 over 2 seconds with full acceleration, so
						// the frame closes in from the window edges onto the element just before
						// the pulse begins.
						DoubleAnimation leftAnimation = new DoubleAnimation();
						leftAnimation.From = topLeft.X;
						leftAnimation.To = 0;
						leftAnimation.Duration = new TimeSpan(0, 0, 0, 0, 2000);
						leftAnimation.RepeatBehavior = new RepeatBehavior(1);
						leftAnimation.AccelerationRatio = 1;
						flashAdorner.BeginAnimation(CFlashGuiElementAdorner.leftExtendProperty, leftAnimation);
						DoubleAnimation topAnimation = new DoubleAnimation();
						topAnimation.From = topLeft.Y;
						topAnimation.To = 0;
						topAnimation.Duration = new TimeSpan(0, 0, 0, 0, 2000);
						topAnimation.RepeatBehavior = new RepeatBehavior(1);
						topAnimation.AccelerationRatio = 1;
						flashAdorner.BeginAnimation(CFlashGuiElementAdorner.topExtendProperty, topAnimation);
						DoubleAnimation rightAnimation = new DoubleAnimation();
						rightAnimation.From = (this.ActualWidth - bottomRight.X);
						rightAnimation.To = 0;
						rightAnimation.Duration = new TimeSpan(0, 0, 0, 0, 2000);
						rightAnimation.RepeatBehavior = new RepeatBehavior(1);
						rightAnimation.AccelerationRatio = 1;
						flashAdorner.BeginAnimation(CFlashGuiElementAdorner.rightExtendProperty, rightAnimation);
						DoubleAnimation bottomAnimation = new DoubleAnimation();
						bottomAnimation.From = (this.ActualHeight - bottomRight.Y);
						bottomAnimation.To = 0;
						bottomAnimation.Duration = new TimeSpan(0, 0, 0, 0, 2000);
						bottomAnimation.RepeatBehavior = new RepeatBehavior(1);
						bottomAnimation.AccelerationRatio = 1;
						flashAdorner.BeginAnimation(CFlashGuiElementAdorner.bottomExtendProperty, bottomAnimation);
					}
				}
			}
		}

		/// <summary>
		/// Gets the GUI element rect.
		/// </summary>
		/// <param name="a_strGUIElementName">Name of the A_STR GUI element.</param>
		private object getGUIElementRect(String a_strGUIElementName) {
			// Names with another prefix give null; otherwise the element's top-left point in
			// screen coordinates and its render size are returned as a boxed Rect.
			if (!a_strGUIElementName.StartsWith("IXRIRIO.View4.CMainWindow.")) {
				return null;
			}
			String subName = a_strGUIElementName.Substring("IXRIRIO.View4.CMainWindow.".Length);
			UIElement element = (CVisualExtention.getVisualChildByName(this, subName) as UIElement);
			return new Rect(element.PointToScreen(new Point(0, 0)), element.RenderSize);
		}

		/// <summary>
		/// Prints the frameworkelement passed as parameter.
		/// </summary>
		/// <param name="a_frameworkElement">A_framework element.</param>
		private void printFrameworkElement(FrameworkElement a_frameworkElement) {
			// Prints the element with the database through the database printer, using the user
			// level description option.
			CTV4DatabasePrinter printer = new CTV4DatabasePrinter();
			printer.print(a_frameworkElement, CProgramm.database, TPrintOptions.userLevelDesc);
		}

		/// <summary>
		/// Does any drag N drop.
		/// </summary>
		/// <param name="a_source">The A_source.</param>
		/// <param name="a_nodes">The A_nodes.</param>
		/// <param name="a_operation">The A_operation.</param>
		private void doDragNDrop(object a_source, IList<IBaseTreeNode> a_nodes, TDragOperation a_operation) {
			// A visual clone of the dragged nodes is shown while dragging; DoDragDrop blocks until
			// the drop ends, after which the clone is removed again.
			CDragNDropManager.dragNDropManager.addDragNDropVisualObject(this.createUIClone(a_nodes));
			DragDropEffects effects = DragDropEffects.None;
			// Copy and Move flags of the operation map onto the matching drag effects; with
			// neither flag the effect stays None.
			if (((a_operation & TDragOperation.Copy) == TDragOperation.Copy)) {
				effects = (effects | DragDropEffects.Copy);
			}
			if (((a_operation & TDragOperation.Move) == TDragOperation.Move)) {
				effects = (effects | DragDropEffects.Move);
			}
			DragDrop.DoDragDrop(a_source as DependencyObject, a_nodes, effects);
			CDragNDropManager.dragNDropManager.removeDragNDropVisualObject();
		}
        #endregion
		/// <summary>
		/// Handles the onlineModeProblemEvent event of the communicationThread control.
		/// </summary>
		/// <param name="a_sender">The source of the event.</param>
		/// <param name="a_args">The <see cref="IXRIRIO.TV4Interfaces.COnlineProblemEventArgs"/> instance containing the event data.</param>
		private void communicationThread_onlineModeProblemEvent(object a_sender, COnlineProblemEventArgs a_args) {
			// A lost connection shows a message owned by this window; an error only swaps the
			// online indicator to the error image.
			if ((a_args.onlineModeProblem == COnlineProblemEventArgs.OnlineModeProblemType.connectionLost)) {
				CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strOnlineServerLost"), CGUIResourceManager.resourceManager.getString("strOnlineServerLostDesc"), CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, this);
			}
			if ((a_args.onlineModeProblem == COnlineProblemEventArgs.OnlineModeProblemType.error)) {
				this.m_ctrlOnlineImage.Source = (ImageSource)this.FindResource("ErrorOnlineCycleImage");
			}
		}

		/// <summary>
		/// Handles the isOnlineModeChangedEvent event of the applicationControlManager control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void applicationControlManager_isOnlineModeChangedEvent(object sender, System.EventArgs e) {
			// The device menu check follows the online state. Going online sets the indicator
			// image and, unless an animation is already running, starts a 2 second accelerating
			// half turn, a color fade of the toolbar button background and a fade-in of the
			// indicator.
			this.m_ctrlOnlineDeviceMenuItem.IsChecked = CTV4ApplicationControlManager.applicationControlManager.isOnlineMode;
			if (CTV4ApplicationControlManager.applicationControlManager.isOnlineMode) {
				this.m_ctrlOnlineImage.Source = (ImageSource)this.FindResource("OnlineCycleImage");
				if (this.m_bOnlineAnimationRunning) {
					return;
				}
				DoubleAnimation rotateAnimation = new DoubleAnimation();
				rotateAnimation.By = -180;
				rotateAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
				rotateAnimation.AccelerationRatio = 1;
				rotateAnimation.DecelerationRatio = 0;
				setAnimationFrameRate(rotateAnimation);
				this.m_rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);
				global::System.Windows.Media.Brush newBrush = new SolidColorBrush();
				ColorAnimation colorAnimation = new ColorAnimation();
				colorAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
				colorAnimation.From = Color.FromArgb(255, 128, 128, 255);
				colorAnimation.To = Color.FromArgb(255, 0, 0, 185);
				setAnimationFrameRate(colorAnimation);
				newBrush.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation);
				this.m_ctrlOnlineModeToolbarButton.Background = newBrush;
				DoubleAnimation opacityAnimation = new DoubleAnimation();
				opacityAnimation.To = 1;
				opacityAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
				// When the fade-in ends, doubleOpacityAnimation_Completed_start switches to an
				// endless rotation if still online.
				opacityAnimation.Completed+=this.doubleOpacityAnimation_Completed_start;
				setAnimationFrameRate(opacityAnimation);
				this.m_ctrlOnlineImage.BeginAnimation(UIElement.OpacityProperty, opacityAnimation);
				this.m_bOnlineAnimationRunning = true;
				return;
			}
			// Going offline only animates when an online animation was started: a decelerating
			// half turn, the color fade reversed and a fade-out over 2 seconds.
			if (!this.m_bOnlineAnimationRunning) {
				return;
			}
			DoubleAnimation rotateAnimation2 = new DoubleAnimation();
			rotateAnimation2.By = -180;
			rotateAnimation2.Duration = new Duration(new TimeSpan(0, 0, 2));
			rotateAnimation2.AccelerationRatio = 0;
			rotateAnimation2.DecelerationRatio = 1;
			setAnimationFrameRate(rotateAnimation2);
			this.m_rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation2);
			// A new brush is used for each change, so the background animation starts from its own
			// From and To values.
			global::System.Windows.Media.Brush newBrush2 = new SolidColorBrush();
			ColorAnimation colorAnimation2 = new ColorAnimation();
			colorAnimation2.Duration = new Duration(new TimeSpan(0, 0, 2));
			colorAnimation2.To = Color.FromArgb(255, 128, 128, 255);
			colorAnimation2.From = Color.FromArgb(255, 0, 0, 185);
			setAnimationFrameRate(colorAnimation2);
			newBrush2.BeginAnimation(SolidColorBrush.ColorProperty, colorAnimation2);
			this.m_ctrlOnlineModeToolbarButton.Background = newBrush2;
			DoubleAnimation opacityAnimation2 = new DoubleAnimation();
			opacityAnimation2.To = 0;
			opacityAnimation2.Duration = new Duration(new TimeSpan(0, 0, 2));
			setAnimationFrameRate(opacityAnimation2);
			this.m_ctrlOnlineImage.BeginAnimation(UIElement.OpacityProperty, opacityAnimation2);
			this.m_bOnlineAnimationRunning = false;
		}
		
		/// <summary>
		/// Handling opacity animation complete for beginning animations while the communication with the online device resumes
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void doubleOpacityAnimation_Completed_start(object sender, EventArgs e) {
			// Fires once the fade-in has finished; if still online, the indicator turns a full
			// -360 degrees every 2 seconds forever, and the handler detaches from the finished
			// clock.
			if (this.m_bOnlineAnimationRunning) {
				DoubleAnimation rotateAnimation = new DoubleAnimation();
				setAnimationFrameRate(rotateAnimation);
				rotateAnimation.By = -360;
				rotateAnimation.RepeatBehavior = RepeatBehavior.Forever;
				rotateAnimation.Duration = new Duration(new TimeSpan(0, 0, 2));
				this.m_rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);
				((AnimationClock)(sender)).Completed-=this.doubleOpacityAnimation_Completed_start;
			}
		}
		
		/// <summary>
		/// Sets the animation frame rate.
		/// </summary>
		/// <param name="a_timeline">The a_timeline.</param>
		private void setAnimationFrameRate(System.Windows.Media.Animation.Timeline a_timeline) {
			// Frame rate: 4, doubled on an OS major version of 6 or higher, doubled again when the
			// render tier (the high word of Tier) is at least 2 and rendering is not
			// software-only, then multiplied by the processor count. Version 6, tier 2 and 4
			// processors give 64, which is not applied; an older OS with one processor gives 4.
			int framerate = 4;
			if ((Environment.OSVersion.Version.Major >= 6)) {
				framerate *= 2;
				if (((RenderCapability.Tier >> 16) >= 2)
							&& (RenderOptions.ProcessRenderMode != System.Windows.Interop.RenderMode.SoftwareOnly)) {
					framerate *= 2;
				}
			}
			framerate *= Environment.ProcessorCount;
			if ((framerate < 30)) {
				// anyway default frame rate is 60
				a_timeline.SetValue(Timeline.DesiredFrameRateProperty, framerate);
			}
		}
		
		/// <summary>
		/// Handles the LostFocus event of the m_ctrlUserLevelComboBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void m_ctrlUserLevelComboBox_LostFocus(object sender, System.Windows.RoutedEventArgs e) {
			// Rebuilding the entries on focus loss puts the combo box back on the active level,
			// dropping any text typed but not confirmed.
			this.updateUserLevelToolbarEntries();
		}

		/// <summary>
		/// Handles the userLevelChangedEvent event of the database control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void database_userLevelChangedEvent(object sender, System.EventArgs e) {
			// The user level controls which add-ons and which database menu entries are visible,
			// so both are refreshed along with the combo box.
			this.updateUserLevelToolbarEntries();
			this.filterAddOns();
			this.updateDatabaseMenuAndToolbarEntries();
		}

		/// <summary>
		/// Edits the combo parameter.
		/// </summary>
		/// <param name="a_Parameter">A_ parameter.</param>
		/// <param name="a_treeNode">The a_tree node.</param>
		private bool editComboParameter(CComboParameter a_Parameter, IBaseTreeNode a_treeNode) {
			// Toggle combos are changed without a dialog: the linked table's names are read for
			// the parameter's current settings.
			if (a_Parameter.isToggle) {
				IBaseUserTable linkedTable = a_Parameter.getLinkedTable();
				int tableKey = a_Parameter.id;
				string nameColumn = a_Parameter.getNameColumn();
				string valueColumn = a_Parameter.getValueColumn();
				String rangeString = a_Parameter.rangeString;
				String strValue = a_Parameter.getProcessed();
				String[] nameDisplay = linkedTable.getCurrentNameColumn(tableKey, valueColumn, nameColumn, rangeString);
				int iValueIndex = -1;
				// The loop keeps the last index whose name differs from the current processed
				// value; for ["Off", "On"] with "Off" current, index 1 is taken and its value is
				// written. If every name equals the current value, or the list is empty, nothing
				// changes and false is returned.
				for (int i = 0; (i < nameDisplay.Length); i++) {
					if ((nameDisplay[i] != strValue)) {
						iValueIndex = i;
					}
				}
				if ((iValueIndex != -1)) {
					a_Parameter.doubleValue = linkedTable.getValueForIndex(tableKey, valueColumn, iValueIndex);
					return true;
				}
				return false;
			}
			// Non-toggle combos open the edit dialog owned by this window; only a dialog result of
			// true counts as an edit.
			CEditComboDlg dlg = new CEditComboDlg(a_Parameter);
			dlg.Owner = this;
			bool? dlgRet = dlg.ShowDialog();
			if (((dlgRet.GetValueOrDefault() == true)
						&& dlgRet.HasValue)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Edits the value parameter.
		/// </summary>
		/// <param name="a_Parameter">A_ parameter.</param>
		/// <param name="a_treeNode">The a_tree node.</param>
		private bool editValueParameter(CValueParameter a_Parameter, IBaseTreeNode a_treeNode) {
			// Value parameters are edited in a dialog that also receives the tree node; only a
			// result of true counts as an edit.
			CEditValueDlg dlg = new CEditValueDlg(a_Parameter, a_treeNode);
			dlg.Owner = this;
			bool? dlgRet = dlg.ShowDialog();
			if (((dlgRet.GetValueOrDefault() == true)
						&& dlgRet.HasValue)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Edits the string parameter.
		/// </summary>
		/// <param name="a_Parameter">A_ parameter.</param>
		/// <param name="a_treeNode">The a_tree node.</param>
		private bool editStringParameter(CStringParameter a_Parameter, IBaseTreeNode a_treeNode) {
			// Strings with the action flag count as edited without opening a dialog.
			if (a_Parameter.actionFlag) {
				return true;
			}
			CEditStringDlg dlg = new CEditStringDlg(a_Parameter);
			dlg.Owner = this;
			bool? dlgRet = dlg.ShowDialog();
			if (((dlgRet.GetValueOrDefault() == true)
						&& dlgRet.HasValue)) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Handles the Closing event of the Window control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
		private void Window_Closing(object sender, CancelEventArgs e) {	
			// Once closing has started, further close requests are cancelled.
			if (this.m_bInClosing) {
				e.Cancel = true;
				return;
			}
			// The manager decides whether closing may go on; it raises appClosingEvent, handled
			// below, which can cancel it after asking about unsaved data.
			e.Cancel = !CTV4ApplicationControlManager.applicationControlManager.appClosing();
			if (!e.Cancel) {
				// On closing: communication is shut down, the event timer stopped, and the current
				// layout is read into new settings and saved for the next start.
				this.m_bInClosing = true;
				CTV4ApplicationControlManager.applicationControlManager.communicationManager.shutDownCommunication();
				if ((this.m_fireEventsTimer != null)) {
					this.m_fireEventsTimer.Stop();
					this.m_fireEventsTimer = null;
				}
				CUserLayoutSettings settings = new CUserLayoutSettings();
				this.getLayout(settings);
				settings.saveSettings();
			}
		}

		/// <summary>
		/// Handles the appClosingEvent event of the applicationControlManager control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="IXRIRIO.TV4Interfaces.CAppClosingEventArgs"/> instance containing the event data.</param>
		private void applicationControlManager_appClosingEvent(object sender, CAppClosingEventArgs e) {
			// Goes offline before the save check; if the user then cancels, the device is put back
			// online only when it was online before.
			bool bGotOnline = false;
			if (CTV4ApplicationControlManager.applicationControlManager.isOnlineMode) {
				bGotOnline = true;
				CTV4ApplicationControlManager.applicationControlManager.goOffline();
			}
			if (!CTV4ApplicationControlManager.applicationControlManager.checkSaveRequired()) {
				e.cancelClosing = true;
				if (bGotOnline) {
					CTV4ApplicationControlManager.applicationControlManager.goOnline();
				}
			}
		}

		/// <summary>
		/// Handles the Click event of the m_ctrlExitFileMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void m_ctrlExitFileMenuItem_Click(object sender, System.Windows.RoutedEventArgs e) {
			this.Close();
		}

		/// <summary>
		/// Handles the fileNameChanged event of the applicationControlManager control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void applicationControlManager_fileNameChanged(object sender, System.EventArgs e) {
			// The file name event can arrive from another thread; it is re-raised synchronously on
			// this window's dispatcher before the title is updated.
			if (!this.Dispatcher.CheckAccess()) {
				this.Dispatcher.Invoke(new EventHandler(this.applicationControlManager_fileNameChanged), new object[] {
						sender,
						e});
				return;
			}
			this.updateWindowTitle();
		}

		/// <summary>
		/// Handles the Unchecked event of the addOnToolBarViewMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void addOnToolBarViewMenuItem_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
			(((MenuItem)(sender)).Tag as ToolBar).Visibility = System.Windows.Visibility.Collapsed;
		}

		/// <summary>
		/// Handles the Checked event of the addOnToolBarViewMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void addOnToolBarViewMenuItem_Checked(object sender, System.Windows.RoutedEventArgs e) {
			(((MenuItem)(sender)).Tag as ToolBar).Visibility = System.Windows.Visibility.Visible;
		}

		/// <summary>
		/// Handles the Unchecked event of the addOnWindowViewMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void addOnWindowViewMenuItem_Unchecked(object sender, System.Windows.RoutedEventArgs e) {
			// The menu item's Tag holds the add-on window, whose guid finds its dockable window;
			// unchecking closes it.
			global::IXRIRIO.TV4Interfaces.IAddOnWindow addOnWindow = (((MenuItem)(sender)).Tag as IAddOnWindow);
			this.m_AddOnWindowsDict[addOnWindow.guid].Close();
		}

		/// <summary>
		/// Handles the Checked event of the addOnWindowViewMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void addOnWindowViewMenuItem_Checked(object sender, System.Windows.RoutedEventArgs e) {
			// Checking the entry opens the dockable window found by the add-on window's guid.
			global::IXRIRIO.TV4Interfaces.IAddOnWindow addOnWindow = (((MenuItem)(sender)).Tag as IAddOnWindow);
			this.m_AddOnWindowsDict[addOnWindow.guid].Open();
		}

		/// <summary>
		/// Handles the visiblityRequestedEvent event of the addOnWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void addOnWindow_visiblityRequestedEvent(object sender, System.EventArgs e) {
			// Looks for the visible View entry tagged with this add-on window. Checking an
			// unchecked entry opens the window through addOnWindowViewMenuItem_Checked; an already
			// checked one opens it directly. Entries collapsed by the filter are not touched, so a
			// filtered-out window stays hidden.
			IAddOnWindow addOnWindow = (sender as IAddOnWindow);
			foreach (Object o in this.m_ctrlViewMenuItem.Items) {
				if ((o is MenuItem)) {
					MenuItem item = (((MenuItem)(o)));
					if ((item.Tag == sender)
						&& item.Visibility == Visibility.Visible) {
						if ((item.IsChecked == false)) {
							item.IsChecked = true;
						}
						else {
							this.m_AddOnWindowsDict[addOnWindow.guid].Open();
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Handles the Loaded event of the Window control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e) {
			// The Loaded event can be raised more than once for a window; start-up runs only the
			// first time.
			if (this.m_bLoaded) {
				return;
			}
			this.m_bLoaded = true;
			this.init();
			// The beta check can shut the application down right after init.
			this.testBetaVersion();
			this.m_ctrlMainDocumentWindow.Open();
			// The layout captured here, before user settings are applied, is what resetLayout goes
			// back to.
			this.getLayout(this.m_defaultLayoutSettings);
			CUserLayoutSettings userSettings = new CUserLayoutSettings();
			userSettings.loadSettings();
			// The main group is registered by hand before the layout is applied, because applying
			// the layout may move the main document window into another group.
			this.m_ctrlMainSplitContainer_visualChildrenChangedEvent(this, new CVisualAddRemovEventArgs {
						visualAdded = this.m_ctrlDefaultMainWindowGroup
					});
			this.applyLayout(userSettings);
			// This DispatcherTimer constructor starts the timer at once; it calls the manager's
			// fireEventsTick every 200 ms on this window's dispatcher until Window_Closing stops
			// it.
			this.m_fireEventsTimer = new System.Windows.Threading.DispatcherTimer(TimeSpan.FromMilliseconds(200.0), System.Windows.Threading.DispatcherPriority.Normal, new EventHandler(CTV4ApplicationControlManager.applicationControlManager.fireEventsTick), this.Dispatcher);
			CTV4ApplicationControlManager.applicationControlManager.appStarted();
			// Forces a layout pass so the main grid's ActualHeight is known when
			// resetMainGridRowHeights weighs the rows.
			this.UpdateLayout();
			this.resetMainGridRowHeights();
			// Add-ons are started last, when the window, its layout and the event timer are ready.
			this.startAddOns();
		}

		/// <summary>
		/// Applies the layout.
		/// </summary>
		/// <param name="a_settings">The a_settings.</param>
		private void applyLayout(CUserLayoutSettings a_settings) {
			// User-level values: zoom factor parsed with the invariant culture and text option
			// parsed by enum name; empty or unparsable values keep the current setting.
			string zoomFactor = a_settings.getValue("ZoomFactor", CUserLayoutSettings.TSettingType.User);
			double dblZoomfactor;
			if (!String.IsNullOrEmpty(zoomFactor) && Double.TryParse(zoomFactor, NumberStyles.Float, CultureInfo.InvariantCulture, out dblZoomfactor)) {
				CZoomFactor.globalZoomFactor.zoomFactor = dblZoomfactor;
			}
			string textOption = a_settings.getValue("TextOption", CUserLayoutSettings.TSettingType.User);
			TTextOption enumValue;
			if (!String.IsNullOrEmpty(textOption) && Enum.TryParse<TTextOption>(textOption, out enumValue)) {
			    CTextOption.globalTextOption.textOption = enumValue;
			}
			// If any checkable View entry has no stored value, for example an add-on window that
			// did not exist when the layout was saved, the stored dock layout is skipped entirely.
			bool bSkipLoadingDockLayout = false;
			this.applyViewMenuItemLayout(a_settings, this.m_ctrlViewMenuItem, ref bSkipLoadingDockLayout);
			if (!bSkipLoadingDockLayout) {
				string strDockString = a_settings.getValue("DockLayout", CUserLayoutSettings.TSettingType.Module);
				if (!String.IsNullOrEmpty(strDockString)) {
					this.m_ctrlDockSide.SetLayout(strDockString);
				}
			}
			// Only named toolbars are restored; band, band index and width are each applied only
			// when stored and parsable.
			foreach (ToolBar toolbar in this.m_ctrlMainToolBarTray.ToolBars) {
				if (!String.IsNullOrEmpty(toolbar.Name)) {
					string band = a_settings.getValue((toolbar.Name + "_Band"), CUserLayoutSettings.TSettingType.Module);
					string bandIndex = a_settings.getValue((toolbar.Name + "_BandIndex"), CUserLayoutSettings.TSettingType.Module);
					string width = a_settings.getValue((toolbar.Name + "_Width"), CUserLayoutSettings.TSettingType.Module);
					if (!String.IsNullOrEmpty(band)) {
						int iBand = 0;
						if (Int32.TryParse(band, out iBand)) {
							toolbar.Band = iBand;
						}
					}
					if (!String.IsNullOrEmpty(bandIndex)) {
						int iBandIndex = 0;
						if (Int32.TryParse(bandIndex, out iBandIndex)) {
							toolbar.BandIndex = iBandIndex;
						}
					}
					if (!String.IsNullOrEmpty(width)) {
						double dWidth = 0;
						if (Double.TryParse(width, NumberStyles.Float, CultureInfo.InvariantCulture, out dWidth)) {
							toolbar.Width = dWidth;
						}
					}
				}
			}
			// The add-on filter has the last word: the layout may have opened a window of an
			// add-on that the current user level or version hides.
			this.filterAddOns();
		}

		/// <summary>
		/// Applies the view menu item layout.
		/// </summary>
		/// <param name="a_settings">The a_settings.</param>
		/// <param name="a_MenuItem">A_menu item.</param>
		/// <param name="a_bSkipLoadingLayout">A_b skip loading layout.</param>
		private void applyViewMenuItemLayout(CUserLayoutSettings a_settings, System.Windows.Controls.MenuItem a_MenuItem, ref bool a_bSkipLoadingLayout) {
			// Walks the menu recursively; a stored value equal to "True" checks the entry, any
			// other non-empty value unchecks it. Checking or unchecking add-on window and toolbar
			// entries fires their handlers and opens, closes, shows or hides them.
			foreach (Object childObject in a_MenuItem.Items) {
				if ((childObject is MenuItem)) {
					MenuItem childmenu = (childObject as MenuItem);
					if (childmenu.IsCheckable) {
						String value = a_settings.getValue(childmenu.Name, CUserLayoutSettings.TSettingType.Module);
						if (!String.IsNullOrEmpty(value)) {
							childmenu.IsChecked = (value == Boolean.TrueString);
						} else {
							a_bSkipLoadingLayout = true;
						}
					}
					if ((childmenu.Items.Count > 0)) {
						this.applyViewMenuItemLayout(a_settings, childmenu, ref a_bSkipLoadingLayout);
					}
				}
			}
		}

		/// <summary>
		/// Gets the layout.
		/// </summary>
		/// <param name="a_settings">The  settings.</param>
		private void getLayout(CUserLayoutSettings a_settings) {
			// Mirror of applyLayout: zoom and text option are stored per user, the dock layout,
			// View entry states and toolbar positions per module.
			a_settings.setValue("ZoomFactor", CZoomFactor.globalZoomFactor.zoomFactor.ToString(CultureInfo.InvariantCulture), CUserLayoutSettings.TSettingType.User);
			a_settings.setValue("TextOption", CTextOption.globalTextOption.textOption.ToString(), CUserLayoutSettings.TSettingType.User);
			string strDockString = m_ctrlDockSide.GetLayout(true);
			a_settings.setValue("DockLayout", strDockString, CUserLayoutSettings.TSettingType.Module);
			this.getViewMenuLayout(a_settings, this.m_ctrlViewMenuItem);
			foreach (ToolBar toolbar in this.m_ctrlMainToolBarTray.ToolBars) {
				if (!String.IsNullOrEmpty(toolbar.Name)) {
					a_settings.setValue((toolbar.Name + "_Band"), toolbar.Band.ToString(), CUserLayoutSettings.TSettingType.Module);
					a_settings.setValue((toolbar.Name + "_BandIndex"), toolbar.BandIndex.ToString(), CUserLayoutSettings.TSettingType.Module);
					// The width is written with the invariant culture, so applyLayout reads it
					// back with the same culture; an unset width is written as "NaN", which parses
					// back to NaN.
					a_settings.setValue((toolbar.Name + "_Width"), toolbar.Width.ToString(CultureInfo.InvariantCulture), CUserLayoutSettings.TSettingType.Module);
				}
			}
		}

		/// <summary>
		/// Gets the view menu layout.
		/// </summary>
		/// <param name="a_settings">The  settings.</param>
		/// <param name="a_MenuItem">A_menu item.</param>
		private void getViewMenuLayout(CUserLayoutSettings a_settings, System.Windows.Controls.MenuItem a_MenuItem) {
			// Every checkable entry is stored under its Name as "True" or "False", descending into
			// sub menus.
			foreach (Object childObject in a_MenuItem.Items) {
				if ((childObject is MenuItem)) {
					MenuItem childmenu = (childObject as MenuItem);
					if (childmenu.IsCheckable) {
						a_settings.setValue(childmenu.Name, childmenu.IsChecked.ToString(), CUserLayoutSettings.TSettingType.Module);
					}
					if ((childmenu.Items.Count > 0)) {
						this.getViewMenuLayout(a_settings, childmenu);
					}
				}
			}
		}

		/// <summary>
		/// Handles the Click event of the HelpMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void HelpMenuItem_Click(object sender, RoutedEventArgs e) {
			// The help entry from the Tag is opened through the shell, so a file opens in its
			// registered program and a URL in the browser; any failure is shown as an error
			// message.
			String pathOrURL = ((CHelpEntry)(((MenuItem)(sender)).Tag)).pathOrUrl;
			try {
				global::System.Diagnostics.Process.Start(new ProcessStartInfo(pathOrURL) { UseShellExecute = true });
			}
			catch (Exception ex) {
				CMessageBox.Show(ex.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Tests the beta version.
		/// </summary>
		private void testBetaVersion() {
			// Only in a beta application domain: the oldest last-write time of all beta assemblies
			// is found, starting from now.
			if (BetaVersionAttribute.isBetaAppDomain()) {
				DateTime minimalAssemblyLastWriteTime = DateTime.Now;
				foreach (Assembly assamblyObject in AppDomain.CurrentDomain.GetAssemblies()) {
					if (BetaVersionAttribute.isAssemblyBeta(assamblyObject)) {
						String strAssemblyPath = assamblyObject.CodeBase.Substring(8).Replace("/", @"\");
						if (File.Exists(strAssemblyPath)) {
							FileInfo fileInfo = new FileInfo(strAssemblyPath);
							if ((fileInfo.LastWriteTime < minimalAssemblyLastWriteTime)) {
								minimalAssemblyLastWriteTime = fileInfo.LastWriteTime;
							}
						}
					}
				}
				// Beta files older than 30 days show the dialog; an explicit false answer shuts
				// the application down. Files written 45 days ago lead to the dialog, 10 days ago
				// do not.
				if ((DateTime.Now - minimalAssemblyLastWriteTime).TotalDays > 30.0) {
					COldBetaDlg dlg = new COldBetaDlg();
					dlg.waitTime = 0;
					dlg.Owner = this;
					bool? dlgRet = dlg.ShowDialog();
					if (((dlgRet.GetValueOrDefault() == false) && dlgRet.HasValue)) {
						global::System.Windows.Application.Current.Shutdown(0);
					}
				}
			}
		}

		/// <summary>
		/// Handles the Click event of the languageMenuItem control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void languageMenuItem_Click(object sender, System.Windows.RoutedEventArgs e) {
			// The Tag holds the CultureInfo; its three-letter code is the language key used
			// everywhere else.
			CultureInfo newLanguage = (((MenuItem)(sender)).Tag as CultureInfo);
			this.setLanguage(newLanguage.ThreeLetterISOLanguageName);
		}

		/// <summary>
		/// Handles the currentDirectoryChangedEvent event of the applicationRemoteControlManager control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void applicationRemoteControlManager_currentDirectoryChangedEvent(object sender, System.EventArgs e) {
			// A new directory ends the maximized view and recomputes the row heights for it.
			this.isViewContentMaximized = false;
			this.setMainGridRowHeights();
		}

		/// <summary>
		/// Handles the SizeChanged event of the viewAreaGridRow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
		private void viewAreaGridRow_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
			// Row heights the user sets are remembered per directory, but only while the view area
			// is shown, not maximized and the directory has visible entries; setMainGridRowHeights
			// restores them later.
			if ((this.m_ctrlViewContentPresenter.Visibility == System.Windows.Visibility.Collapsed)) {
				return;
			}
			if (this.isViewContentMaximized) {
				return;
			}
			if (!this.hasCurrentDirectoryVisibleContent) {
				return;
			}
			this.m_viewAreaSizesDict[CTV4ApplicationControlManager.applicationControlManager.currentDirectory] = this.m_ctrlViewAreaGridRow.Height;
			this.m_parameterAreaSizesDict[CTV4ApplicationControlManager.applicationControlManager.currentDirectory] = this.m_ctrlParameterListViewGridRow.Height;
		}

		/// <summary>
		/// Handles the Closed event of the dockWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void dockWindow_Closed(object sender, System.EventArgs e) {
			// Closing an add-on window unchecks its View entry, but only when the entry is
			// visible; a window closed by the filter keeps its check, so filterAddOnWindows can
			// reopen it later.
			global::IXRIRIO.TV4Interfaces.IAddOnWindow addOnWindow = (((DockableWindow)(sender)).Tag as IAddOnWindow);
			if (this.m_AddOnWindowsViewMenuItemsDict[addOnWindow.guid].Visibility == Visibility.Visible) {
				this.m_AddOnWindowsViewMenuItemsDict[addOnWindow.guid].IsChecked = false;
			}
		}

		/// <summary>
		/// Handles the DockSituationChanged event of the dockWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void dockWindow_DockSituationChanged(object sender, System.EventArgs e) {
			// A floating group gets a scale transform bound to the global zoom factor in both
			// directions; when docked again, the bindings and transform are removed and the
			// tooltips reapplied to the group.
			DockableWindow dw = (sender as DockableWindow);
			WindowGroup window = (dw.Parent as WindowGroup);
			if ((dw.DockSituation == DockSituation.Floating)) {
				ScaleTransform myScaleTransform = new ScaleTransform();
				Binding scaleXBinding = new Binding();
				scaleXBinding.Source = CZoomFactor.globalZoomFactor;
				scaleXBinding.Path = new PropertyPath("zoomFactor");
				BindingOperations.SetBinding(myScaleTransform, ScaleTransform.ScaleXProperty, scaleXBinding);
				Binding scaleYBinding = new Binding();
				scaleYBinding.Source = CZoomFactor.globalZoomFactor;
				scaleYBinding.Path = new PropertyPath("zoomFactor");
				BindingOperations.SetBinding(myScaleTransform, ScaleTransform.ScaleYProperty, scaleYBinding);
				window.LayoutTransform = myScaleTransform;
			}
			else {
				if (window != null) {
					if (window.LayoutTransform is ScaleTransform) {
						BindingOperations.ClearAllBindings(window.LayoutTransform);
					}
					window.LayoutTransform = null;
					this.applyTooltipsToWindowGroup(window);
				}
			}
		}

		/// <summary>
		/// Handles the xmlFileChangedEvent event of the database control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void database_xmlFileChangedEvent(object sender, System.EventArgs e) {
			// The change notice is queued on this window's dispatcher instead of being handled at
			// once.
			this.Dispatcher.BeginInvoke(new CMainWindow.MethodInvoker(this.xmlFileChanged));
		}

		/// <summary>
		/// Handles the Database XML file changed event.
		/// </summary>
		private void xmlFileChanged() {
			// The guard keeps a second notice from opening another message box while one is being
			// handled.
			if (this.m_bInXMLFileChangedHandler) {
				return;
			}
			this.m_bInXMLFileChangedHandler = true;
			try {
				MessageBoxResultEx ret = CMessageBox.Show(getString("strXMLFileChanged"), getString("strXMLFileChangedDesc"), this.Title
							, new string[] {
								getString("strReloadXML"),
								getString("strNotReloadXML")}, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, "strReloadXMLFile");
				// Any answer other than Button1 (reload) leaves the program as it is.
				if ((ret != MessageBoxResultEx.Button1)) {
					return;
				}
				// Reload: the current data is saved to a temporary file, going offline first if
				// needed.
				String strTempPath = Path.GetTempFileName();
				if (CTV4ApplicationControlManager.applicationControlManager.isOnlineMode) {
					CTV4ApplicationControlManager.applicationControlManager.goOffline();
				}
				CTV4ApplicationControlManager.applicationControlManager.saveFileAs(strTempPath, CProgramm.database.currentTreeTable.rootNode);
				Process currentProcess = Process.GetCurrentProcess();
				// The new process gets the quoted temp file path, a flag to delete the loaded
				// file, and this process id to wait for; for id 4711 the arguments end with
				// "/waitForProcessExit 4711".
				String parameter = ("\"" + (strTempPath + ("\" /deleteLoadedFile /waitForProcessExit " + currentProcess.Id)));
				// The same executable is started, with ".vshost" removed from its name, and this
				// window then closes.
				Process.Start(currentProcess.MainModule.FileName.Replace(".vshost", ""), parameter);
				this.Close();
			}
			finally {
				this.m_bInXMLFileChangedHandler = false;
			}
		}

		/// <summary>
		/// Handles the SelectionChanged event of the m_ctrlUserLevelComboBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
		private void m_ctrlUserLevelComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
			// Selection changes caused by updateUserLevelToolbarEntries are ignored; only user
			// choices set the level.
			if (this.m_bInUpdateUserLevelToolbarEntries) {
				return;
			}
			String strLevelName = (this.m_ctrlUserLevelComboBox.SelectedItem as String);
			this.setUserLevel(strLevelName);
		}

		/// <summary>
		/// Handles the IsVisibleChanged event of the CViewContentPresenter control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
		private void CViewContentPresenter_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e) {
			this.setMainGridRowHeights();
		}

		/// <summary>
		/// Handles the versionChangedEvent event of the versionTable control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void versionTable_versionChangedEvent(object sender, System.EventArgs e) {
			this.updateToNewVersion();
		}

		/// <summary>
		/// Handles the KeyDown event of the m_ctrlUserLevelComboBox control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs"/> instance containing the event data.</param>
		private void m_ctrlUserLevelComboBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
			// Return applies the typed text as a level name; an unknown name makes setUserLevel
			// rebuild the combo box.
			if ((e.Key == System.Windows.Input.Key.Return)) {
				String strLevelName = this.m_ctrlUserLevelComboBox.Text;
				this.setUserLevel(strLevelName);
			}
		}

        /// <summary>
        /// Handles the Opened event of the viewContentContextMenu control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void viewContentContextMenu_Opened(object sender, System.Windows.RoutedEventArgs e) {
            ((ContextMenu)sender).DataContext = this;
        }

		/// <summary>
		/// Handles the SizeChanged event of the CMainWindow control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.SizeChangedEventArgs"/> instance containing the event data.</param>
		private void mainWindow_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e) {
			// A size change discards all remembered row heights, recomputes them, and redraws
			// flashing because element positions moved.
			this.resetMainGridRowHeights();
			this.updateFlashElements();
		}

		/// <summary>
		/// Updates the flash elements.
		/// </summary>
		private void updateFlashElements() {
			// Removes the current adorners and draws them again for the stored names at the
			// elements' new positions.
			this.removeFlashingFromElements();
			this.flashGUIElements(this.m_strFlashedGUIElements);
		}

		/// <summary>
		/// resets the main grid row size entries
		/// </summary>
		private void resetMainGridRowHeights() {
			// Forgets the heights remembered for every directory, so each directory is sized from
			// its desired view height again.
			this.m_viewAreaSizesDict.Clear();
			this.m_parameterAreaSizesDict.Clear();
			this.setMainGridRowHeights();
		}

		/// <summary>
		/// Creates a visual clone of an object to drag it.
		/// </summary>
		private UIElement createUIClone(IList<IBaseTreeNode> a_nodes) {
			// Builds the drag image: a stack of translucent 24 by 24 icons, each 4 pixels right
			// and down from the previous one, next to a text.
			StackPanel mainPanel = new StackPanel();
			mainPanel.Orientation = Orientation.Horizontal;
			mainPanel.Margin = new Thickness(5);
			Canvas folderImageStack = new Canvas();
			double left = 0;
			double top = 0;
			int parameterCount = 0;
			int subDirCount = 0;
			int totalCount = 0;
			foreach (IBaseTreeNode node in a_nodes) {
				if ((node.treeItemType == TTreeItemTypes.TTI_DIRECTORY)) {
					subDirCount++;
					// Directories add the number of nodes returned for them with the true argument
					// to the total shown in brackets.
					totalCount += (node as ITV4DirectoryTreeNode).getAllTreeNodesInDirectory(true).Count;
				}
				if ((node.treeItemType == TTreeItemTypes.TTI_PARAMETER)) {
					parameterCount++;
				}
				CListViewEntry entry = new CListViewEntry();
				entry.treeNode = node;
				entry.listView = this.m_ctrlParameterListView;
				ImageSource entryImage = null;
				if ((node.treeItemType == TTreeItemTypes.TTI_PARAMETER)) {
					entryImage = entry.parameterImage;
				}
				if ((node.treeItemType == TTreeItemTypes.TTI_DIRECTORY)) {
					entryImage = entry.directoryImage;
				}
				Image entryControl = new Image {
					Source = entryImage,
					Height = 24,
					Width = 24,
					Margin = new Thickness(0, 0, 10, 0),
					Opacity = 0.6
				};
				entryControl.SetValue(Canvas.LeftProperty, left);
				entryControl.SetValue(Canvas.TopProperty, top);
				left += 4;
				top += 4;
				folderImageStack.Children.Add(entryControl);
			}
			// The canvas grows with the stack; three nodes leave left and top at 12, giving a 36
			// by 36 canvas.
			folderImageStack.Height = top + 24;
			folderImageStack.Width = left + 24;
			string dragMessage = "";
			// A single node shows its list view name; several nodes show a parameter count and a
			// folder count joined by " , ", each with its singular or plural text.
			if ((a_nodes.Count == 1)) {
				CListViewEntry entry = new CListViewEntry();
				entry.treeNode = a_nodes[0];
				entry.listView = this.m_ctrlParameterListView;
				dragMessage = entry.name;
			}
			else {
				if ((parameterCount > 0)) {
					dragMessage = dragMessage + parameterCount.ToString() + " ";
					if ((parameterCount == 1)) {
						dragMessage = dragMessage + " " + CGUIResourceManager.resourceManager.getString("strParameterCountSingular");
					}
					else {
						dragMessage = dragMessage + " " + CGUIResourceManager.resourceManager.getString("strParameterCountPlural");
					}
				}
				if ((subDirCount > 0)) {
					if ((dragMessage != "")) {
						dragMessage = (dragMessage + " , ");
					}
					dragMessage = dragMessage + subDirCount.ToString() + " ";
					if ((subDirCount == 1)) {
						dragMessage = dragMessage + " " + CGUIResourceManager.resourceManager.getString("strFolderCountSingular");
					}
					else {
						dragMessage = dragMessage + " " + CGUIResourceManager.resourceManager.getString("strFolderCountPlural");
					}
				}
			}
			// When the directories hold more than one node in total, the count replaces
			// "$ELEMENT_COUNT$" in the resource text and is appended in brackets.
			if ((totalCount > 1)) {
				dragMessage = dragMessage + " (" + CGUIResourceManager.resourceManager.getString("strSubFolderElementCount").Replace("$ELEMENT_COUNT$", totalCount.ToString()) + ")";
			}
			TextBlock numberStatus = new TextBlock {
				Text = dragMessage,
				VerticalAlignment = VerticalAlignment.Center,
				Background = SystemColors.InfoBrush,
				Foreground = SystemColors.InfoTextBrush
			};
			mainPanel.Children.Add(folderImageStack);
			mainPanel.Children.Add(numberStatus);
			return mainPanel;
		}

		/// <summary>
		/// Filters the add ons.
		/// </summary>
		private void filterAddOns() {
			// Each filter asks isAddOnVisible for every add-on; an add-on that throws during a
			// filter is reported and removed from the manager.
			this.filterAddOnWindows();
			this.filterAddOnMenuItems();
			this.filterAddOnToolbarItems();
			this.filterAddOnListViewColumns();
		}

		/// <summary>
		/// Filters the add on list view columns.
		/// </summary>
		private void filterAddOnListViewColumns() {
			// Visible add-ons get their columns inserted and hidden ones removed; the contains
			// checks keep a column from being added twice or removed when missing.
			for (int i = 0; i < CTV4ApplicationControlManager.applicationControlManager.addOns.Count; i += 1) {
				ITV4AddOn addOn = CTV4ApplicationControlManager.applicationControlManager.addOns[i];
				try {
					if ((addOn.addOnListViewColumns == null)) {
						continue;
					}
					if (this.isAddOnVisible(addOn)) {
						foreach (IAddOnListViewColumn addOnListViewColumn in addOn.addOnListViewColumns) {
							if (!this.m_ctrlParameterListView.containsListViewColumn(addOnListViewColumn)) {
								this.m_ctrlParameterListView.insertListViewColumn(addOnListViewColumn);
							}
						}
					}
					else {
						foreach (IAddOnListViewColumn addOnListViewColumn in addOn.addOnListViewColumns) {
							if (this.m_ctrlParameterListView.containsListViewColumn(addOnListViewColumn)) {
								this.m_ctrlParameterListView.removeListViewColumn(addOnListViewColumn);
							}
						}
					}
				}
				catch (Exception e) {
					CHandledExceptionDlg.show(e);
					CTV4ApplicationControlManager.applicationControlManager.addOns.RemoveAt(i);
					i -= 1;
				}
			}
		}

		/// <summary>
		/// Filters the add on toolbar items.
		/// </summary>
		private void filterAddOnToolbarItems() {
			// Visible add-ons get the local Visibility of their items cleared, so the default
			// applies again; an add-on toolbar's View entry is shown and the toolbar itself shown
			// only if that entry is checked.
			for (int i = 0; i < CTV4ApplicationControlManager.applicationControlManager.addOns.Count; i += 1) {
				ITV4AddOn addOn = CTV4ApplicationControlManager.applicationControlManager.addOns[i];
				try {
					if ((addOn.addOnToolBarItems == null)) {
						continue;
					}
					if (this.isAddOnVisible(addOn)) {
						foreach (IAddOnToolBarItem addOnToolBarItem in addOn.addOnToolBarItems) {
							ToolBar toolbar = this.findToolbarByName(addOnToolBarItem.toolBarName);
							addOnToolBarItem.toolBarItem.ClearValue(System.Windows.UIElement.VisibilityProperty);
							if (this.m_AddOnToolbarsViewMenuItemsDict.ContainsKey(toolbar.Name)) {
								this.m_AddOnToolbarsViewMenuItemsDict[toolbar.Name].Visibility = Visibility.Visible;
								if (this.m_AddOnToolbarsViewMenuItemsDict[toolbar.Name].IsChecked) {
									toolbar.Visibility = Visibility.Visible;
								}
							}
						}
					}
					else {
						// Hidden add-ons collapse their items; a toolbar is collapsed together
						// with its View entry only when none of its items is still visible.
						foreach (IAddOnToolBarItem addOnToolBarItem in addOn.addOnToolBarItems) {
							addOnToolBarItem.toolBarItem.Visibility = Visibility.Collapsed;
							ToolBar toolbar = this.findToolbarByName(addOnToolBarItem.toolBarName);
							bool bHasSomeVisibleItems = false;
							foreach (FrameworkElement toolbarItem in toolbar.Items) {
								if ((toolbarItem.Visibility == Visibility.Visible)) {
									bHasSomeVisibleItems = true;
									break;
								}
							}
							if (!bHasSomeVisibleItems) {
								toolbar.Visibility = Visibility.Collapsed;
								this.m_AddOnToolbarsViewMenuItemsDict[toolbar.Name].Visibility = Visibility.Collapsed;
							}
						}
					}
				}
				catch (Exception e) {
					CHandledExceptionDlg.show(e);
					CTV4ApplicationControlManager.applicationControlManager.addOns.RemoveAt(i);
					i -= 1;
				}
			}
		}

		/// <summary>
		/// Filters the add on menu items.
		/// </summary>
		private void filterAddOnMenuItems() {
			// Menu items are simply shown or collapsed with their add-on.
			for (int i = 0; i < CTV4ApplicationControlManager.applicationControlManager.addOns.Count; i += 1) {
				ITV4AddOn addOn = CTV4ApplicationControlManager.applicationControlManager.addOns[i];
				try {
					if ((addOn.addOnMenuItems == null)) {
						continue;
					}
					if (this.isAddOnVisible(addOn)) {
						foreach (IAddOnMenuItem addOnMenuItem in addOn.addOnMenuItems) {
							addOnMenuItem.menuItem.Visibility = Visibility.Visible;
						}
					}
					else {
						foreach (IAddOnMenuItem addOnMenuItem in addOn.addOnMenuItems) {
							addOnMenuItem.menuItem.Visibility = Visibility.Collapsed;
						}
					}
				}
				catch (Exception e) {
					CHandledExceptionDlg.show(e);
					CTV4ApplicationControlManager.applicationControlManager.addOns.RemoveAt(i);
					i -= 1;
				}
			}
		}

		/// <summary>
		/// Filters the add on windows.
		/// </summary>
		private void filterAddOnWindows() {
			// A visible add-on only acts when its window's View entry was hidden: the entry is
			// shown again and the window reopened if the entry is still checked.
			for (int i = 0; i < CTV4ApplicationControlManager.applicationControlManager.addOns.Count; i += 1) {
				ITV4AddOn addOn = CTV4ApplicationControlManager.applicationControlManager.addOns[i];
				try {
					if ((addOn.addOnWindows == null)) {
						continue;
					}
					if (this.isAddOnVisible(addOn)) {
						foreach (IAddOnWindow addOnWindow in addOn.addOnWindows) {
							if ((this.m_AddOnWindowsViewMenuItemsDict[addOnWindow.guid].Visibility != Visibility.Visible)) {
								this.m_AddOnWindowsViewMenuItemsDict[addOnWindow.guid].Visibility = Visibility.Visible;
								if (this.m_AddOnWindowsViewMenuItemsDict[addOnWindow.guid].IsChecked) {
									this.m_AddOnWindowsDict[addOnWindow.guid].Open();
								}
							}
						}
					}
					else {
						// The entry is collapsed before the window is closed, so dockWindow_Closed
						// leaves its check and the window can come back when the add-on becomes
						// visible again.
						foreach (IAddOnWindow addOnWindow in addOn.addOnWindows) {
							this.m_AddOnWindowsViewMenuItemsDict[addOnWindow.guid].Visibility = Visibility.Collapsed;
							this.m_AddOnWindowsDict[addOnWindow.guid].Close();
						}
					}
				}
				catch (Exception e) {
					CHandledExceptionDlg.show(e);
					CTV4ApplicationControlManager.applicationControlManager.addOns.RemoveAt(i);
					i -= 1;
				}
			}
		}

		/// <summary>
		/// Determines whether [is add on visible] [the specified a_add on].
		/// </summary>
		/// <param name="a_addOn">The a_add on.</param>
		/// <returns>
		/// 	<c>true</c> if [is add on visible] [the specified a_add on]; otherwise, <c>false</c>.
		/// </returns>
		private bool isAddOnVisible(ITV4AddOn a_addOn) {
			// An add-on listed in the user level filter is visible only for the levels listed
			// there; levels {1, 2} with current level 3 hide it. Add-ons not listed pass this
			// check.
			if ((CTV4ApplicationControlManager.applicationControlManager.addOnUserLevelFilterDict.ContainsKey(a_addOn) == true)) {
				bool userLevelVisible = false;
				foreach (int nUserLevel in CTV4ApplicationControlManager.applicationControlManager.addOnUserLevelFilterDict[a_addOn]) {
					if ((nUserLevel == CProgramm.database.userLevel)) {
						userLevelVisible = true;
						break;
					}
				}
				if (!userLevelVisible) {
					return false;
				}
			}
			// The version filter works the same way on the current version number; both checks
			// must pass.
			if ((CTV4ApplicationControlManager.applicationControlManager.addOnVersionFilterDict.ContainsKey(a_addOn) == true)) {
				bool versionVisible = false;
				foreach (int nVersion in CTV4ApplicationControlManager.applicationControlManager.addOnVersionFilterDict[a_addOn]) {
					if ((nVersion == CProgramm.database.versionTable.currentVersionNr)) {
						versionVisible = true;
						break;
					}
				}
				if (!versionVisible) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Sets the user level.
		/// </summary>
		/// <param name="a_strLevelName">A_STR level name.</param>
		private void setUserLevel(string a_strLevelName) {
			// An empty name is ignored. The first level with a matching name is set by its id;
			// with no match the combo box is rebuilt to show the active level again.
			if (String.IsNullOrEmpty(a_strLevelName)) {
				return;
			}
			string[] levelNames = CProgramm.database.currentLevelTable.names;
			int[] levelIds = CProgramm.database.currentLevelTable.ids;
			for (int nIndex = 0; (nIndex < levelNames.Length); nIndex++) {
				if ((levelNames[nIndex] == a_strLevelName)) {
					CProgramm.setUserLevel(levelIds[nIndex], a_strLevelName, "");
					return;
				}
			}
			this.updateUserLevelToolbarEntries();
		}

		/// <summary>
		/// Updates the database to the chosen version number.
		/// </summary>
		private void updateToNewVersion() {
			// After a version change the user level is adapted to the new version first, because
			// the filters and the menus below depend on the level.
			CProgramm.database.versionTable.updateUserLevelInNewVersion();
			this.filterAddOns();
			this.updateUserLevelToolbarEntries();
			this.updateDatabaseMenuAndToolbarEntries();
			this.updateDatabaseHelpMenuEntries();
			this.updateAddressingMenuItem();
		}

		/// <summary>
		/// Finds the menu item.
		/// </summary>
		/// <param name="a_ItemsControl">A_ items control.</param>
		/// <param name="a_strName">Name of a_STR.</param>
		private System.Windows.Controls.ItemsControl findMenuItemByName(System.Windows.Controls.ItemsControl a_ItemsControl, String a_strName) {
			// Depth-first search that also matches the starting control itself; the first match in
			// item order wins and null means not found.
			if ((a_ItemsControl.Name == a_strName)) {
				return a_ItemsControl;
			}
			else {
				foreach (FrameworkElement element in a_ItemsControl.Items) {
					if ((element as ItemsControl) != null) {
						global::System.Windows.Controls.ItemsControl itemsControl = this.findMenuItemByName((element as ItemsControl), a_strName);
						if ((itemsControl != null)) {
							return itemsControl;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Gets the translated string for the given token.
		/// </summary>
		/// <param name="a_strToken">The string token.</param>
		private static string getString(string a_strToken) {
			return CGUIResourceManager.resourceManager.getString(a_strToken);
		}

		/// <summary>
		/// Finds the tool bar element by name.
		/// </summary>
		/// <param name="a_toolbar">A_toolbar.</param>
		/// <param name="a_strElementName">A_STR element name.</param>
		private static System.Windows.FrameworkElement findToolBarElementByName(System.Windows.Controls.ToolBar a_toolbar, String a_strElementName) {
			// Resolves the name through FindName on the toolbar; null when it is not found or not
			// a FrameworkElement.
			return (a_toolbar.FindName(a_strElementName) as FrameworkElement);
		}

		/// <summary>
		/// Finds the toolbar by name.
		/// </summary>
		/// <param name="a_strToolBarName">Name of a_STR tool bar.</param>
		private System.Windows.Controls.ToolBar findToolbarByName(String a_strToolBarName) {
			// The main tray is searched before the device tray; the first toolbar with the name
			// wins, null if none has it.
			foreach (ToolBar toolbar in this.m_ctrlMainToolBarTray.ToolBars) {
				if ((toolbar.Name == a_strToolBarName)) {
					return toolbar;
				}
			}
			foreach (ToolBar toolbar in this.m_ctrlDeviceToolBarTray.ToolBars) {
				if ((toolbar.Name == a_strToolBarName)) {
					return toolbar;
				}
			}
			return null;
		}

		/// <summary>
		/// Sets the language.
		/// </summary>
		/// <param name="a_strLanguage">A_STR language.</param>
		private void setLanguage(String a_strLanguage) {
			// The resource manager and the database switch first, so every refresh below reads
			// texts in the new language; the choice is then stored as the default language and the
			// manager's events are fired.
			CGUIResourceManager.resourceManager.setLanguage(a_strLanguage);
			CProgramm.database.language = a_strLanguage;
			this.updateLanguage();
			this.updateLanguagesMenuItems();
			this.updateAddOnLanguages();
			this.updateUserLevelToolbarEntries();
			this.updateAddressingMenuItem();
			this.updateDatabaseHelpMenuEntries();
			this.updateDatabaseMenuAndToolbarEntries();
			this.m_ctrlParameterListView.updateLanguage();
			CWPFCommonLanguages.rm.setLanguage(a_strLanguage);
			CSettingsManager.languageDefault = CGUIResourceManager.language;
			CTV4ApplicationControlManager.applicationControlManager.fireEvents();
		}

		/// <summary>
		/// Updates the add on languages.
		/// </summary>
		private void updateAddOnLanguages() {
			this.updateAddOnWindowLanguages();
		}

		/// <summary>
		/// Updates the add on window languages.
		/// </summary>
		private void updateAddOnWindowLanguages() {
			// Tooltips of every add-on window's group are set again in the new language; a failure
			// on one window is reported and the others still get updated.
			foreach (DockableWindow dw in this.m_AddOnWindowsDict.Values) {
				try {
					WindowGroup windowGroup = dw.Parent as WindowGroup;
					if ((windowGroup != null)) {
						this.applyTooltipsToWindowGroup(windowGroup);
					}
				}
				catch (Exception e) {
					CHandledExceptionDlg.show(e);
				}
			}
		}

		/// <summary>
		/// Sets the main grid row heights.
		/// </summary>
		private void setMainGridRowHeights() {
			// Leaves the rows alone while maximized. With the view area collapsed, the parameter
			// list takes the whole height.
			if (isViewContentMaximized) {
				return;
			}
			this.m_ctrlParameterListViewGridRow.MinHeight = 100;
			this.m_ctrlParameterListViewGridRow.MaxHeight = Double.PositiveInfinity;
			if ((this.m_ctrlViewContentPresenter.Visibility == System.Windows.Visibility.Collapsed)) {
				this.m_ctrlViewAreaGridRow.Height = new GridLength(0);
				this.m_ctrlParameterListViewGridRow.Height = new GridLength(1, GridUnitType.Star);
				return;
			}
			// A directory with visible entries uses its remembered heights if any; otherwise it is
			// sized from the view's desired height.
			if (this.hasCurrentDirectoryVisibleContent) {
				if (this.m_viewAreaSizesDict.ContainsKey(CTV4ApplicationControlManager.applicationControlManager.currentDirectory)) {
					this.m_ctrlViewAreaGridRow.Height = this.m_viewAreaSizesDict[CTV4ApplicationControlManager.applicationControlManager.currentDirectory];
					this.m_ctrlParameterListViewGridRow.Height = this.m_parameterAreaSizesDict[CTV4ApplicationControlManager.applicationControlManager.currentDirectory];
					return;
				}
				this.m_ctrlParameterListViewGridRow.Height = new GridLength(2, GridUnitType.Star);
				double desiredGridHeight = this.m_ctrlViewContentPresenter.getDesiredGridHeight();
				// A desired height of 0 hides the view row; NaN gives the view 1* against the
				// list's 2*, one third of the height.
				if ((desiredGridHeight == 0)) {
					this.m_ctrlViewAreaGridRow.Height = new GridLength(0);
					this.m_ctrlParameterListViewGridRow.Height = new GridLength(1, GridUnitType.Star);
					return;
				}
				if (Double.IsNaN(desiredGridHeight)) {
					this.m_ctrlViewAreaGridRow.Height = new GridLength(1, GridUnitType.Star);
					return;
				}
				// Desired height plus 2, capped at two thirds of the grid height, becomes a star
				// weight. In a 900 pixel grid, 298 gives 300, weights 0.333 and 0.667; 800 gives
				// 802, capped at 600, weights 0.667 and 0.333. With no grid height yet, the list
				// keeps 2* and the view row its previous height.
				double maxHeight = this.m_ctrlMainGrid.ActualHeight;
				if ((maxHeight > 0)) {
					desiredGridHeight += 2;
					desiredGridHeight = Math.Min(desiredGridHeight, (maxHeight / 1.5));
					double weightedViewArea = (desiredGridHeight / maxHeight);
					double weightedParameterArea = (1 - weightedViewArea);
					this.m_ctrlParameterListViewGridRow.Height = new GridLength(weightedParameterArea, GridUnitType.Star);
					this.m_ctrlViewAreaGridRow.Height = new GridLength(weightedViewArea, GridUnitType.Star);
				}
				return;
			}
			// No visible entries: the parameter row is pinned to 0 through its min and max height,
			// and the view takes all the space.
			this.m_ctrlParameterListViewGridRow.MinHeight = 0;
			this.m_ctrlParameterListViewGridRow.MaxHeight = 0;
			this.m_ctrlParameterListViewGridRow.Height = new GridLength(0, GridUnitType.Pixel);
			this.m_ctrlViewAreaGridRow.Height = new GridLength(1, GridUnitType.Star);
		}

		/// <summary>
		/// Gets a value indicating whether [has current directory visible content].
		/// </summary>
		/// <value>
		/// 	<c>true</c> if [has current directory visible content]; otherwise, <c>false</c>.
		/// </value>
		private bool hasCurrentDirectoryVisibleContent {
			get {
				// True as soon as one node returned for the current directory with the false
				// argument reports isItemVisible; no current directory gives false.
				if ((CTV4ApplicationControlManager.applicationControlManager.currentDirectory != null)) {
					foreach (IBaseTreeNode treeNode in CTV4ApplicationControlManager.applicationControlManager.currentDirectory.getAllTreeNodesInDirectory(false)) {
						if (treeNode.isItemVisible) {
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Called when the view content maximized state changed.
		/// </summary>
		private void onIsViewContentMaximiedChanged() {
			// Maximizing hides the parameter row and gives the view all the space; the pinned
			// state of every docked window is recorded first, and only then are they all unpinned.
			if (this.isViewContentMaximized) {
				this.m_ctrlParameterListViewGridRow.MinHeight = 0;
				this.m_ctrlParameterListViewGridRow.Height = new GridLength(0);
				this.m_ctrlViewAreaGridRow.Height = new GridLength(1, GridUnitType.Star);
				this.m_maximizePinDict.Clear();
				foreach (DockableWindow dw in this.m_ctrlDockSide.GetAllWindows()) {
					if ((dw.DockSituation == DockSituation.Docked)) {
						this.m_maximizePinDict.Add(dw, dw.Pinned);
					}
				}
				foreach (DockableWindow dw in this.m_ctrlDockSide.GetAllWindows()) {
					if ((dw.DockSituation == DockSituation.Docked)) {
						dw.Pinned = false;
					}
				}
			}
			else {
				// Restoring recomputes the rows and gives back the recorded pin state to windows
				// that are still docked; windows floated in the meantime keep their state.
				this.m_ctrlParameterListViewGridRow.MinHeight = 100;
				this.setMainGridRowHeights();
				foreach (DockableWindow dw in this.m_ctrlDockSide.GetAllWindows()) {
					if (((dw.DockSituation == DockSituation.Docked) 
								&& this.m_maximizePinDict.ContainsKey(dw))) {
						dw.Pinned = this.m_maximizePinDict[dw];
					}
				}
			}
		}

		/// <summary>
		/// Updates the name of the window.
		/// </summary>
		private void updateWindowTitle() {
			// With a file loaded, its name without folder or extension is put in front: a file
			// "plant.dat" gives "plant - " followed by the application title.
			string newWindowTitle = CProgramm.database.applicationTitle;
			if ( !String.IsNullOrEmpty( CTV4ApplicationControlManager.applicationControlManager.fileName ) )
			{
				newWindowTitle = Path.GetFileNameWithoutExtension( CTV4ApplicationControlManager.applicationControlManager.fileName ) + " - " + newWindowTitle;
			}
			this.Title = newWindowTitle;
		}

		/// <summary>
		/// Gets the MENU image.
		/// </summary>
		/// <param name="a_nIndex">The a_n index.</param>
		private System.Windows.Media.ImageSource getMENUImage(int a_nIndex) {
			// The icon is looked up by the menu entry's name in the icon manager.
			return CTV4IconManager.getImage(CProgramm.database.currentMenuTable.names[a_nIndex], false);
		}

		/// <summary>
		/// Handles the StateChanged event of the Window control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void Window_StateChanged(object sender, System.EventArgs e) {
			// Maximizing goes through pseudoMaximize, which, when noMaximize is set, turns the
			// window back to Normal sized to the client rectangle.
			if ((this.WindowState == WindowState.Maximized)) {
				this.pseudoMaximize();
			}
		}

        /// <summary>
        /// Delegate method for GUI calls in the WPF Main thread
        /// </summary>
        private delegate void MethodInvoker();
        
        /// <summary>
        /// converter class to determine if a checkbox should be checked depending on the docking situation
        /// </summary>
        private class CDockSituationToBooleanConverter : System.Windows.Data.IValueConverter {
            #region IValueConverter Members

            /// <summary>
            /// Converts the specified value.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
                // True only for Docked; used one way for the docked menu check, so ConvertBack is
                // not supported.
                return (((DockSituation)(value)) == DockSituation.Docked);
            }
            
            /// <summary>
            /// Converts the back.
            /// </summary>
            /// <param name="value">The value.</param>
            /// <param name="targetType">Type of the target.</param>
            /// <param name="parameter">The parameter.</param>
            /// <param name="culture">The culture.</param>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
                throw new NotSupportedException();
            }

            #endregion
        }

    }
}
