/*
 * Implements a WPF breadcrumb bar that tracks the application's current directory and opens the
 * directory the user picks from it. It also holds an entry type that wraps tree nodes as
 * breadcrumb items, a converter that strips underscores, and a class that stores layout settings
 * in isolated storage. Events from the shared application control manager either rebuild the bar's
 * root entry (version change, rebuild of everything, language change) or rewrite its Path (current
 * directory change). User changes go back to the manager through openDirectory. A flag silences
 * the bar's own handlers while code writes to it, and root rebuilds wait while a drop-down is
 * open, running later either from the path handler or from a two-second timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Data;
using System.Collections.Generic;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using Odyssey.Controls;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaction logic for CNavigationBar.xaml
    /// </summary>
    public partial class CNavigationBar : UserControl
    {
        /// <summary>
        /// Set while this code writes Root or Path, so that the bar's change handlers ignore those
        /// writes and do not call openDirectory back.
        /// </summary>
        private Boolean        m_bExternalChange;
        /// <summary>
        /// True while the progress animation is running; it is cleared on completion, on restart,
        /// or by changeDirectoryCompleted.
        /// </summary>
        private Boolean        m_bAnimating;
        /// <summary>
        /// Follows whether a breadcrumb drop-down button is pressed; while true, updateRootNode
        /// defers instead of replacing Root.
        /// </summary>
        private Boolean        m_bUserInEditMode;
        /// <summary>
        /// Records that a root rebuild was skipped in edit mode; the path handler or the timer
        /// callback consumes it.
        /// </summary>
        private Boolean        m_bDelayedUpdate;
        /// <summary>
        /// Non-null only while a deferred rebuild is scheduled, which keeps the drop-down handler
        /// from starting a second timer.
        /// </summary>
        private DispatcherTimer m_dispatchDelayedUpdateTimer;
    #region "Constructors"
        public CNavigationBar()
        {
            this.InitializeComponent();

            // The preview event starts the progress animation before a directory change, and the
            // changed event then syncs the displayed path.
            CTV4ApplicationControlManager.applicationControlManager.currentDirectoryChangedEvent    += applicationControlManager_currentDirectoryChangedEvent;
            CTV4ApplicationControlManager.applicationControlManager.previewCurrentDirectoryChangedEvent += applicationControlManager_previewCurrentDirectoryChangedEvent;
            CTV4ApplicationControlManager.applicationControlManager.versionChangedEvent            += applicationControlManager_versionChangedEvent;
            CTV4ApplicationControlManager.applicationControlManager.allChangedEvent                += applicationControlManager_allChangedEvent;

            // The database may be absent here; then no language subscription is made and
            // updateRootNode returns at once.
            if(CProgramm.database != null)
            {
                CProgramm.database.languageChangedEvent                                            += database_languageChangedEvent;
            }

            // Builds the initial root and path so the bar shows the current directory right away.
            updateRootNode();
        }
    #endregion
    #region "Event Handling"
        private void database_languageChangedEvent(object sender, EventArgs e)
        {
            updateRootNode();
        }

        private void applicationControlManager_previewCurrentDirectoryChangedEvent(object sender, EventArgs e)
        {
            animateChangeDirProgress();
        }

        private void applicationControlManager_allChangedEvent(object sender, CRebuildAllEventArgs e)
        {
            updateRootNode();
        }
        /// <summary>
        /// Replaces the bar's root with a new entry for the current tree table's root node, then
        /// resyncs the path, because the new root brings new item objects.
        /// </summary>
        private void updateRootNode()
        {
            if (CProgramm.database == null)
                return;

            // Replacing items under an open drop-down is avoided; the flag lets the rebuild run
            // after the user is done.
            if (m_bUserInEditMode)
            {
                m_bDelayedUpdate = true;
                return;
            }

            // Guarded so that selection or path changes raised by assigning Root are not treated
            // as user navigation.
            m_bExternalChange    = true;
            m_ctrlBreadCrumbBar.Root = new CNavigationEntry(CProgramm.database.currentTreeTable.rootNode as ITV4DirectoryTreeNode, m_ctrlBreadCrumbBar);
            m_bExternalChange    = false;

            updateCurrentDir();
        }
        private void applicationControlManager_versionChangedEvent(object sender, EventArgs e)
        {
            updateRootNode();
        }

        private void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            updateCurrentDir();
        }
        /// <summary>
        /// Stops the progress animation early; passing null to BeginAnimation removes the running
        /// animation from ProgressValueProperty.
        /// </summary>
        internal void changeDirectoryCompleted()
        {
            if (m_bAnimating)
            {
                m_ctrlBreadCrumbBar.BeginAnimation(BreadcrumbBar.ProgressValueProperty, null);
                m_bAnimating          = false;
            }
        }

        private void animateChangeDirProgress()
        {
            // A running animation is removed first so that the new one starts from the property's
            // base value.
            if (m_bAnimating)
            {
                m_bAnimating       = false;
                m_ctrlBreadCrumbBar.BeginAnimation(BreadcrumbBar.ProgressValueProperty, null);
            }

            // Animates ProgressValue to 100 over 650 ms; FillBehavior.Stop makes the value fall
            // back to its base value afterwards instead of holding 100.
            DoubleAnimation da = new DoubleAnimation(100, new Duration(TimeSpan.FromMilliseconds(650)));
            da.FillBehavior    = FillBehavior.Stop;
            da.Completed      += da_Completed;

            m_bAnimating          = true;
            m_ctrlBreadCrumbBar.BeginAnimation(BreadcrumbBar.ProgressValueProperty, da);
        }
        void da_Completed(object sender, EventArgs e)
        {
            // Only the flag is reset here, because FillBehavior.Stop already restores the value.
            m_bAnimating          = false;
        }
        private void updateCurrentDir()
        {
            m_bExternalChange     = true;

            // The path is built from the ids of the node and its ancestors, root first, joined by
            // backslashes. For example, node 7 under node 3 under root 1 gives "1\3\7". Without a
            // current directory, Path stays unchanged.
            IBaseDirectoryTreeNode tmpCurDir = CTV4ApplicationControlManager.applicationControlManager.currentDirectory;
            if (tmpCurDir != null)
            {
                var path = tmpCurDir.id.ToString();
                while (tmpCurDir.parentDirectoryTreeNode != null)
                {
                    tmpCurDir = tmpCurDir.parentDirectoryTreeNode;
                    path = tmpCurDir.id+"\\"+path;
                }
                // Any PathChanged or selection event raised by this assignment returns early,
                // because m_bExternalChange is still true.
                m_ctrlBreadCrumbBar.Path = path;
            }

            m_bExternalChange     = false;
        }
        private void m_ctrlBreadCrumb_selectedItemChangedEvent(object sender, EventArgs e)
        {
            if (m_bExternalChange)
                return;

            Object selectedItem = m_ctrlBreadCrumbBar.SelectedItem;

            // Only CNavigationEntry items trigger navigation; other selected objects are ignored.
            if (selectedItem is CNavigationEntry)
                CTV4ApplicationControlManager.applicationControlManager.openDirectory(((CNavigationEntry)selectedItem).treeNode);
        }

        private void m_ctrlBreadCrumbBar_PathChanged(object sender, RoutedPropertyChangedEventArgs<string> e)
        {
            if (m_bExternalChange)
                return;

            // After a user path change, the selected entry's directory is opened. If opening
            // fails, or a rebuild was deferred, the root is rebuilt, and updateCurrentDir then
            // sets the bar back to the application's actual directory.
            var navigationEntry = m_ctrlBreadCrumbBar.SelectedItem as CNavigationEntry;
            var opened = CTV4ApplicationControlManager.applicationControlManager.openDirectory(navigationEntry.treeNode);
            if (!opened || m_bDelayedUpdate)
            {
                m_bDelayedUpdate = false;
                updateRootNode();
            }
        }

        private void m_ctrlBreadCrumbBar_DropDownOpenChanged(object sender, RoutedEventArgs e)
        {
            var button = e.OriginalSource as BreadcrumbButton;
            // When the drop-down closes with a rebuild pending and no timer running, a
            // background-priority timer on this control's dispatcher runs the rebuild two seconds
            // later.
            m_bUserInEditMode = button.IsDropDownPressed;

            if (!m_bUserInEditMode && m_bDelayedUpdate && m_dispatchDelayedUpdateTimer == null)
            {
                m_dispatchDelayedUpdateTimer = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Background, delayUpdateTimerCallback, Dispatcher);
                m_dispatchDelayedUpdateTimer.Start();
            }
        }

        private void delayUpdateTimerCallback(object sender, EventArgs args)
        {
            // The timer is stopped and cleared so that it fires once and a later close can
            // schedule a new one. The flag is checked again because the path handler may already
            // have done the rebuild.
            m_dispatchDelayedUpdateTimer.Stop();
            m_dispatchDelayedUpdateTimer = null;
            if (m_bDelayedUpdate)
            {
                m_bDelayedUpdate = false;
                updateRootNode();
            }
        }
    #endregion
    }
    /// <summary>
    /// Wraps a directory tree node as a breadcrumb item that exposes a name, an icon and its
    /// children. The icon is resolved once in the constructor, while the children are built anew on
    /// each read.
    /// </summary>
    public class CNavigationEntry
    {
        /// <summary>
        /// The element used for FindResource when resolving the root icon; it is passed on to every
        /// child entry.
        /// </summary>
        private FrameworkElement m_ctrlResourceElement;
        public CNavigationEntry(ITV4DirectoryTreeNode a_treeNode, FrameworkElement a_ctrlResourceElement)
        {
            this.treeNode           = a_treeNode;
            m_ctrlResourceElement   = a_ctrlResourceElement;
            imageSource             = getImageSource();
        }
        private ImageSource getImageSource()
        {
            ImageSource tmpImgSrc;

            // Only the root node has no parent tree node. It shows the "ixririoImage" resource
            // found from the owning element instead of a folder icon.
            if(treeNode.parentTreeNode == null)
            {
                tmpImgSrc            = (ImageSource) m_ctrlResourceElement.FindResource("ixririoImage");
            }
            else
            {
                // Non-root nodes are cast to CTV4DirectoryTreeNode to reach the closed-folder
                // image of their directory type.
                tmpImgSrc            = ((CTV4DirectoryTreeNode) treeNode).directoryType.closedFolderImage;
            }

            return tmpImgSrc;
        }
        public ITV4DirectoryTreeNode treeNode                  { get; private set; }
        public String                name
        {
            get
            {
                return treeNode.treeItemDirectory.name;
            }
        }
        public IList<CNavigationEntry> children
        {
            get
            {
                // Each read returns a fresh list of new entry objects.
                return createChildList(treeNode, m_ctrlResourceElement);
            }
        }
        /// <summary>
        /// Keeps the visible child nodes that are directory nodes whose directory type is marked
        /// for navigation, in childNodes order; if none match, the list is empty.
        /// </summary>
        internal static IList<CNavigationEntry> createChildList(ITV4DirectoryTreeNode a_treeNode, FrameworkElement a_ctrlResourceElement)
        {
            List<CNavigationEntry> childList    = new List<CNavigationEntry>();

            foreach (ITV4TreeNode treeNode in a_treeNode.childNodes)
            {
                if (treeNode.isItemVisible && (treeNode as ITV4DirectoryTreeNode) != null)
                {
                    var childTreeNode = treeNode as ITV4DirectoryTreeNode;
                    if (childTreeNode.directoryType.isInNavigation)
                    {
                        childList.Add(new CNavigationEntry(childTreeNode, a_ctrlResourceElement));
                    }
                }
            }

            return childList;
        }
        public ImageSource           imageSource               { get; private set; }
    }

    //classes for Converter
    internal class CRemoveUnderscoreConverter : IValueConverter
    {
        /// <summary>
        /// Removes every underscore from the value's string form, so "_File_Name" becomes
        /// "FileName". A null value returns Binding.DoNothing, so the target keeps its current
        /// value; conversion works one way only.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return Binding.DoNothing;

            return value.ToString().Replace("_", "");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Holds string settings in two separate in-memory stores, user and module, each saved to its
    /// own isolated-storage file scoped to the user and the assembly.
    /// </summary>
    internal class CUserLayoutSettings
    {
        public enum TSettingType
        {
            User,
            Module
        }

        private Dictionary<string, string> m_moduleLayoutSettings = new Dictionary<string, string>();
        private Dictionary<string, string> m_userLayoutSettings   = new Dictionary<string, string>();

        /// <summary>
        /// Looks only in the store chosen by a_type; a missing key yields an empty string rather
        /// than an exception.
        /// </summary>
        public String getValue(String a_strKey, TSettingType a_type)
        {
            if (a_type == TSettingType.Module && m_moduleLayoutSettings.ContainsKey(a_strKey))
            {
                return m_moduleLayoutSettings[a_strKey];
            }

            if (a_type == TSettingType.User && m_userLayoutSettings.ContainsKey(a_strKey))
            {
                return m_userLayoutSettings[a_strKey];
            }

            return "";
        }

        public void setValue(String a_strKey, String a_strValue, TSettingType a_type)
        {
            // Adds the key or overwrites it in the chosen store.
            if (a_type == TSettingType.Module)
            {
                m_moduleLayoutSettings[a_strKey] = a_strValue;
            }

            if (a_type == TSettingType.User)
            {
                m_userLayoutSettings[a_strKey] = a_strValue;
            }
        }

        /// <summary>
        /// Reads an Int32 count followed by that many key/value pairs, each a length-prefixed
        /// string as BinaryReader.ReadString expects. When a key repeats, the last value wins.
        /// </summary>
        private static Dictionary<string, string> readSettings(System.IO.Stream a_stream)
        {
            Dictionary<string, string> tmpSettings = new Dictionary<string, string>();
            System.IO.BinaryReader tmpReader = new System.IO.BinaryReader(a_stream);
            int tmpCount = tmpReader.ReadInt32();
            for (int i = 0; i < tmpCount; i++)
            {
                string tmpKey = tmpReader.ReadString();
                tmpSettings[tmpKey] = tmpReader.ReadString();
            }
            return tmpSettings;
        }

        /// <summary>
        /// Writes the layout that readSettings reads; null values are written as empty strings.
        /// Flush pushes buffered bytes to the stream before the caller closes it.
        /// </summary>
        private static void writeSettings(System.IO.Stream a_stream, Dictionary<string, string> a_settings)
        {
            System.IO.BinaryWriter tmpWriter = new System.IO.BinaryWriter(a_stream);
            tmpWriter.Write(a_settings.Count);
            foreach (KeyValuePair<string, string> tmpEntry in a_settings)
            {
                tmpWriter.Write(tmpEntry.Key);
                tmpWriter.Write(tmpEntry.Value ?? "");
            }
            tmpWriter.Flush();
        }

        /// <summary>
        /// Each store loads in its own try block, so a failure leaves that dictionary with its
        /// previous contents and does not stop the other load. The module file is opened without an
        /// existence check, so a missing file throws and is swallowed.
        /// </summary>
        public void loadSettings()
        {
            try
            {
                using System.IO.IsolatedStorage.IsolatedStorageFile tmpStore = System.IO.IsolatedStorage.IsolatedStorageFile.GetStore(System.IO.IsolatedStorage.IsolatedStorageScope.User | System.IO.IsolatedStorage.IsolatedStorageScope.Assembly, null, null);
                if (tmpStore.FileExists(getUserFileName()))
                {
                    using System.IO.IsolatedStorage.IsolatedStorageFileStream tmpIsolatedFileStream = new System.IO.IsolatedStorage.IsolatedStorageFileStream(getUserFileName(), System.IO.FileMode.Open, System.IO.FileAccess.Read, tmpStore);
                    m_userLayoutSettings = readSettings(tmpIsolatedFileStream);

                    tmpIsolatedFileStream.Close();
                }
                tmpStore.Close();
            }
            catch (Exception)
            {
            }

            // module settings
            try
            {
                using System.IO.IsolatedStorage.IsolatedStorageFile tmpStore = System.IO.IsolatedStorage.IsolatedStorageFile.GetStore(System.IO.IsolatedStorage.IsolatedStorageScope.User | System.IO.IsolatedStorage.IsolatedStorageScope.Assembly, null, null);
                using System.IO.IsolatedStorage.IsolatedStorageFileStream tmpIsolatedFileStream = new System.IO.IsolatedStorage.IsolatedStorageFileStream(getModuleFileName(), System.IO.FileMode.Open, System.IO.FileAccess.Read, tmpStore);
                m_moduleLayoutSettings = readSettings(tmpIsolatedFileStream);

                tmpIsolatedFileStream.Close();
                tmpStore.Close();
            }
            catch (Exception)
            {
            }
        }

        private string getModuleFileName()
        {
            // Uses CProgramm.database, so it must be set; otherwise the lookup throws, and in load
            // or save that exception is swallowed.
            return "TROVIS-VIEW 4 Module " + CProgramm.database.moduleKey + ".Settings";
        }

        private string getUserFileName()
        {
            // Takes only the part of moduleFullKey before the first backslash, so modules whose
            // keys share that segment share one user file. For example, "A\B" gives "A".
            return "TROVIS-VIEW 4 Family " + CProgramm.database.moduleFullKey.Split('\\')[0] + ".Settings";
        }

        /// <summary>
        /// Writes each store to its own file in a separate try block, so a failure on one still
        /// lets the other be written, and errors are ignored silently.
        /// </summary>
        public void saveSettings()
        {
            try
            {
                System.IO.IsolatedStorage.IsolatedStorageFile tmpStore = System.IO.IsolatedStorage.IsolatedStorageFile.GetStore(System.IO.IsolatedStorage.IsolatedStorageScope.User | System.IO.IsolatedStorage.IsolatedStorageScope.Assembly, null, null);
                System.IO.IsolatedStorage.IsolatedStorageFileStream tmpIsolatedFileStream = new System.IO.IsolatedStorage.IsolatedStorageFileStream(getUserFileName(), System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, tmpStore);
                writeSettings(tmpIsolatedFileStream, m_userLayoutSettings);

                tmpIsolatedFileStream.Close();
                tmpStore.Close();
            }
            catch (Exception)
            {
            }

            // module
            try
            {
                System.IO.IsolatedStorage.IsolatedStorageFile tmpStore = System.IO.IsolatedStorage.IsolatedStorageFile.GetStore(System.IO.IsolatedStorage.IsolatedStorageScope.User | System.IO.IsolatedStorage.IsolatedStorageScope.Assembly, null, null);
                System.IO.IsolatedStorage.IsolatedStorageFileStream tmpIsolatedFileStream = new System.IO.IsolatedStorage.IsolatedStorageFileStream(getModuleFileName(), System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, tmpStore);
                writeSettings(tmpIsolatedFileStream, m_moduleLayoutSettings);

                tmpIsolatedFileStream.Close();
                tmpStore.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
