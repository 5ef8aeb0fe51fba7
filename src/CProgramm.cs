using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TroFileManager;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TV4DatabasePrinter;
using IXRIRIO.View4ModuleChooser;

namespace IXRIRIO.View4
{
    /// <summary>
    /// The program's start: reads the command line, compiles and loads the module database, then
    /// shows the main window, or, when started invisible, does the asked work and ends.
    /// </summary>
    internal static class CProgramm
    {
        /// <summary>
        /// The loaded module database.
        /// </summary>
        public static CTV4BaseDatabase database { get; private set; }

        [STAThread]
        public static void Main(string[] a_args)
        {
            CCommandLineParser tmpParser = new CCommandLineParser(a_args);
            int nProcessId;
            if (int.TryParse(tmpParser.waitForProcessExit, out nProcessId))
            {
                try
                {
                    Process.GetProcessById(nProcessId).WaitForExit();
                }
                catch (ArgumentException)
                {
                }
            }
            if (tmpParser.forceSoftwareRendering)
            {
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            }
            // Compiled module databases and add-ons in the program folder are loaded by name.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                string strPath = Path.Combine(AppContext.BaseDirectory, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(strPath) ? Assembly.LoadFrom(strPath) : null;
            };
            App tmpApp = new App { ShutdownMode = ShutdownMode.OnExplicitShutdown };
            try
            {
                if (start(tmpParser))
                {
                    // A chooser or message box shown before is no main window.
                    tmpApp.MainWindow = null;
                    tmpApp.ShutdownMode = ShutdownMode.OnMainWindowClose;
                    tmpApp.InitializeComponent();
                    tmpApp.Run();
                }
            }
            catch (Exception e)
            {
                CHandledExceptionDlg.show(e);
            }
        }

        /// <summary>
        /// Sets the user level when it needs no password or the password fits, else opens the
        /// user level dialog filled with the level and password.
        /// </summary>
        public static void setUserLevel(int a_nLevelId, string a_strLevelName, string a_strPassword)
        {
            string strHash = CSettingsManager.getUserLevelPassword(database.moduleFullKey, a_nLevelId);
            if (a_nLevelId == 0 || CUserLevelDlg.getDongleSalts().Any(n => CUserLevelDlg.encryptPassword(a_strPassword, a_nLevelId, n) == strHash))
            {
                database.userLevel = a_nLevelId;
                return;
            }
            CUserLevelDlg tmpDialog = new CUserLevelDlg();
            if (Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsVisible)
            {
                tmpDialog.Owner = Application.Current.MainWindow;
            }
            tmpDialog.setUserLevelName(a_strLevelName);
            tmpDialog.setPassword(a_strPassword);
            tmpDialog.ShowDialog();
        }

        /// <summary>
        /// Loads the module and acts on the command line; true when the main window is to be shown.
        /// </summary>
        private static bool start(CCommandLineParser a_parser)
        {
            if (a_parser.language != null)
            {
                CGUIResourceManager.resourceManager.setLanguage(a_parser.language);
                CWPFCommonLanguages.rm.setLanguage(a_parser.language);
            }
            string strModuleKey = a_parser.moduleKey;
            int nVersion;
            if (!int.TryParse(a_parser.version, out nVersion))
            {
                nVersion = -1;
            }
            if (a_parser.fileName != null)
            {
                // The database starts in the file's version, so loading it switches no version
                // before the window has built its add-ons; loading ends there in any case.
                string strFileKey;
                int nFileVersion;
                CTroFile.readHeader(a_parser.fileName, out strFileKey, out nFileVersion);
                if (strModuleKey == null || string.Equals(strModuleKey, strFileKey, StringComparison.OrdinalIgnoreCase))
                {
                    strModuleKey = strModuleKey ?? strFileKey;
                    nVersion = nFileVersion;
                }
            }
            if (strModuleKey == null)
            {
                CChooseModuleDlg tmpChooser = new CChooseModuleDlg { Title = CGUIResourceManager.resourceManager.getString("strChooseModule") };
                if (tmpChooser.ShowDialog() != true)
                {
                    return false;
                }
                strModuleKey = tmpChooser.moduleKey;
                nVersion = tmpChooser.version;
                if (tmpChooser.language != null)
                {
                    CGUIResourceManager.resourceManager.setLanguage(tmpChooser.language);
                    CWPFCommonLanguages.rm.setLanguage(tmpChooser.language);
                    CSettingsManager.languageDefault = CGUIResourceManager.language;
                }
            }
            if (a_parser.compileDatabaseInMain)
            {
                CTV4DatabaseCompiler.compile(strModuleKey, true);
                return false;
            }
            if (a_parser.removeDatabaseInMain)
            {
                string strMainPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), CSettingsManager.getModuleDatabaseName(strModuleKey));
                File.Delete(strMainPath + ".dll");
                File.Delete(strMainPath + ".info");
                return false;
            }
            database = CTV4DatabaseCompiler.compile(strModuleKey, false);
            database.language = CGUIResourceManager.language;
            if (nVersion >= 0 && nVersion != database.versionTable.currentVersionNr)
            {
                database.setVersion(nVersion);
            }
            CTV4ApplicationControlManager tmpManager = CTV4ApplicationControlManager.applicationControlManager;
            tmpManager.database = database;
            tmpManager.stopOnlineModeOnError = CApplicationConfig.stopOnlineModeOnError;
            CRecentFileList.load();
            CTV4ParameterImageProvider.imgProvider.resDict = (ResourceDictionary)Application.LoadComponent(new Uri("/View4;component/ParameterImages.xaml", UriKind.Relative));
            if (a_parser.deleteAll)
            {
                database.messageBoxProvider.deleteAnswer(null);
            }
            if (a_parser.userLevel != null)
            {
                int nIndex = Array.IndexOf(database.currentLevelTable.names, a_parser.userLevel);
                if (nIndex >= 0)
                {
                    setUserLevel(database.currentLevelTable.ids[nIndex], a_parser.userLevel, a_parser.userLevelPassword ?? "");
                }
            }
            if (a_parser.fileName != null)
            {
                string strFile = Path.GetFullPath(a_parser.fileName);
                if (tmpManager.loadFile(strFile) && !a_parser.deleteLoadedFile)
                {
                    CRecentFileList.openFile(strFile);
                }
                if (a_parser.deleteLoadedFile)
                {
                    // The loaded copy is gone: the data has no file and is not saved yet.
                    File.Delete(strFile);
                    tmpManager.setFileName(null);
                    tmpManager.setModified();
                }
            }
            if (a_parser.invisible)
            {
                tmpManager.invokeObject = new CWPFInvokeWrapper(new Window());
                runJobs(a_parser);
                return false;
            }
            CCommunicationProgressDialogManager.cpdm.init();
            // The asked work starts once, when the main window is loaded and idle.
            bool bJobsStarted = false;
            EventManager.RegisterClassHandler(typeof(CMainWindow), FrameworkElement.LoadedEvent, new RoutedEventHandler((s, e) =>
            {
                if (!bJobsStarted)
                {
                    bJobsStarted = true;
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => runJobs(a_parser)));
                }
            }));
            return true;
        }

        /// <summary>
        /// Reads from and writes to the device, saves, exports and prints, as the command line asks.
        /// </summary>
        private static void runJobs(CCommandLineParser a_parser)
        {
            CTV4ApplicationControlManager tmpManager = CTV4ApplicationControlManager.applicationControlManager;
            if (a_parser.read)
            {
                waitForDevice(c => tmpManager.beginReadCompleteDevice(c, null));
            }
            if (a_parser.write)
            {
                waitForDevice(c => tmpManager.beginWriteCompleteDevice(c, null, true));
            }
            if (a_parser.saveFileName != null)
            {
                tmpManager.saveFileAs(Path.GetFullPath(a_parser.saveFileName), database.currentTreeTable.rootNode);
            }
            if (a_parser.exportFileName != null)
            {
                CTroFile.exportXml(Path.GetFullPath(a_parser.exportFileName), database, database.currentTreeTable.rootNode);
            }
            if (a_parser.print)
            {
                new CTV4DatabasePrinter { showPrintDialog = a_parser.printWithDialog }.print(database.currentTreeTable.rootNode, tmpManager.projectData, CTV4ParameterImageProvider.imgProvider);
            }
        }

        /// <summary>
        /// Starts a device command and keeps the user interface running until it is done.
        /// </summary>
        private static void waitForDevice(Action<asyncCommunicationDelegate> a_start)
        {
            DispatcherFrame tmpFrame = new DispatcherFrame();
            Dispatcher tmpDispatcher = Dispatcher.CurrentDispatcher;
            a_start((bSuccessful, bConverted, bAbortedByUser, bAbortedByOther, tag) => tmpDispatcher.BeginInvoke(new Action(() => tmpFrame.Continue = false)));
            Dispatcher.PushFrame(tmpFrame);
        }
    }
}
