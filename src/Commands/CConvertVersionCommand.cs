/*
 * Lets the user convert the loaded data to another compatible version. A cached list of compatible
 * version numbers is built from the database's version table at construction and rebuilt whenever
 * the manager reports a version change. The command is enabled only when that list has entries and
 * no device connection is open. Execute shows a module chooser limited to those numbers and passes
 * the chosen version to the manager's convertVersion.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.View4ModuleChooser;
using System.Windows;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.View4.Commands
{
    public class CConvertVersionCommand : ICommand
    {
        #region Constructor

        public CConvertVersionCommand()
        {
            CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpenChangedEvent += applicationControlManager_isDeviceConnectionOpenChangedEvent;
            CTV4ApplicationControlManager.applicationControlManager.versionChangedEvent += versionTable_versionChangedEvent;
            // Builds the list once at construction. If the database does not exist yet, the list
            // stays empty and CanExecute returns false until a version change rebuilds it.
            updateCompatibleList();
        }

        #endregion Constructor

        #region Event Handling

        /// <summary>
        /// The list is rebuilt on the UI thread only, where CanExecute and Execute read it. An event
        /// raised off the UI thread is re-posted first.
        /// </summary>
        private void versionTable_versionChangedEvent(object sender, EventArgs e)
        {
            if (CTV4ApplicationControlManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                CTV4ApplicationControlManager.applicationControlManager.invokeObject.invoke(
                    new EventHandler(versionTable_versionChangedEvent),
                    new Object[] { sender, e });
                return;
            }

            // The list is rebuilt before CanExecuteChanged is raised, so listeners that re-query
            // already see the new contents.
            updateCompatibleList();

            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        } // private void versionTable_versionChangedEvent(object sender, EventArgs e)

        /// <summary>
        /// Only the connection state matters here, so the list is not rebuilt. A call that needs
        /// invoking is re-posted with the same arguments before the event is raised.
        /// </summary>
        void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                if (CTV4ApplicationControlManager.applicationControlManager.invokeObject.isInvokeRequired)
                {
                    CTV4ApplicationControlManager.applicationControlManager.invokeObject.invoke(
                        new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent),
                        new Object[] { sender, e });
                }
                else
                {
                    CanExecuteChanged(this, EventArgs.Empty);
                }
            }
        } // void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)

        #endregion Event Handling

        /// <summary>
        /// Holds version numbers returned by getVersionNr, not table indices. CanExecute, Execute
        /// and updateCompatibleList all share it.
        /// </summary>
        private List<int> m_nCompatibleVersionNrs = new List<int>();
        
        #region ICommand

        public bool CanExecute(object parameter)
        {
            // An empty list disables the command whatever the connection state is.
            if (m_nCompatibleVersionNrs.Count == 0)
            {
                return false;
            }

            return !CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpen;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                // Checked again because Execute can be called without a prior CanExecute, and the
                // chooser would then have no versions to offer.
                if (m_nCompatibleVersionNrs.Count == 0)
                {
                    return;
                }

                CChooseModuleDlg chooseModuleDlg = new CChooseModuleDlg();
                chooseModuleDlg.moduleKey = CProgramm.database.moduleKey;
                chooseModuleDlg.showLanguageInfoFooter = false;
                chooseModuleDlg.showLanguageSelection = false;
                // The chooser offers only the cached compatible numbers, and its language footer
                // and language selection are hidden.
                chooseModuleDlg.versionNrsShow = m_nCompatibleVersionNrs;
                chooseModuleDlg.Title = CGUIResourceManager.resourceManager.getString("strChooseVersion");

                bool? result = chooseModuleDlg.ShowDialog();

                // A null or false result, such as a cancelled dialog, leaves the version
                // unchanged.
                if (result == true)
                {
                    bool bHardReset, bConfigUpdated, bConfigChanged;
                    // The three out flags are received but not examined here.
                    CTV4ApplicationControlManager.applicationControlManager.convertVersion(chooseModuleDlg.version, out bHardReset, out bConfigUpdated, out bConfigChanged);
                }
            }
            catch (Exception exc)
            {
                // Any exception from the dialog or the conversion is shown in the
                // handled-exception dialog instead of propagating to the caller.
                CHandledExceptionDlg.show(exc);
            }
        }

        #endregion ICommand

        private void updateCompatibleList()
        {
            // With no database, the method returns before Clear, so the previous contents remain.
            if (CProgramm.database == null)
            {
                return;
            }

            m_nCompatibleVersionNrs.Clear();
            // Walks every table index. For example, three versions with indices 0 and 2 compatible
            // give [getVersionNr(0), getVersionNr(2)], in index order.
            for (int nCounter = 0; nCounter < CProgramm.database.versionTable.getVersionCount(); ++nCounter)
            {
                if (CProgramm.database.versionTable.isVersionCompatible(nCounter))
                {
                    m_nCompatibleVersionNrs.Add(CProgramm.database.versionTable.getVersionNr(nCounter));
                }
            }
        } // private void updateCompatibleList()

    } // public class CConvertVersionCommand : ICommand
}
