/*
 * Asks the user for a target file and saves the root tree node there. The static constructor
 * registers saveFileAs as the manager's saveFileAsAskUserCallback, and saveFileAs is public so the
 * plain save command can fall back to it. Execute calls the manager's saveFileAs on the root node
 * and, when that returns true, adds the manager's fileName to the recent file list. Access,
 * security and IO failures are shown as a message box; any other exception goes to the handled
 * exception dialog. The command is disabled while a device connection is open.
 */
using System;
using Microsoft.Win32;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using System.IO;
using System.Windows.Input;
using System.Security;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.Commands
{
    public class CSaveFileAsCommand : ICommand
    {
        static CSaveFileAsCommand()
        {
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.saveFileAsAskUserCallback = saveFileAs;
        }

        public CSaveFileAsCommand()
        {
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpenChangedEvent += new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent);
        }

        /// <summary>
        /// Off the UI thread the handler calls itself again through invokeObject, so
        /// CanExecuteChanged always fires on the UI thread.
        /// </summary>
        private void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            if (this.CanExecuteChanged != null)
            {
                if (TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.invokeObject.isInvokeRequired)
                    TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.invokeObject.invoke(new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent), new object[] { sender, e });
                else
                    CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            return !TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpen;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                // Only a true result from the manager records its current fileName in the recent
                // file list. A false result leaves the list untouched.
                if (TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.saveFileAs(CProgramm.database.currentTreeTable.rootNode))
                    CRecentFileList.openFile(TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.fileName);
            }
            catch (UnauthorizedAccessException e)
            {
                // These known file system failures show just their message, titled with the
                // application title, and the command ends normally.
                CMessageBox.Show(e.Message, CProgramm.database.applicationTitle, CommonWPFControls.MessageBoxButtons.OK, CommonWPFControls.MessageBoxIcon.Error);
            }
            catch (SecurityException e)
            {
                CMessageBox.Show(e.Message, CProgramm.database.applicationTitle, CommonWPFControls.MessageBoxButtons.OK, CommonWPFControls.MessageBoxIcon.Error);
            }
            catch (IOException e)
            {
                CMessageBox.Show(e.Message, CProgramm.database.applicationTitle, CommonWPFControls.MessageBoxButtons.OK, CommonWPFControls.MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                // Any other exception is handed to the generic handled exception dialog instead of
                // escaping the command.
                CommonWPFControls.CHandledExceptionDlg.show(e);
            }
        }

        /// <summary>
        /// Shows a save dialog. On confirmation it saves a_directoryTreeNode to the chosen path
        /// through the manager and returns true. Cancelling or closing the dialog saves nothing and
        /// returns false.
        /// </summary>
        public static bool saveFileAs(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            //filter
            string filter = "TROVIS-VIEW Files|*.tro";

            // If the resource lookup or the config access throws, the exception is swallowed. The
            // default filter set above then stays in force, and the dialog still opens.
            try
            {
                // Without a family the dialog offers only *.tro. With family A, the first entry
                // filters *.tro_A and a second entry still allows plain *.tro files.
                if (string.IsNullOrEmpty(CApplicationConfig.family))
                {
                    filter = CGUIResourceManager.resourceManager.getString("strSaveTroFilesFilter") + "|*.tro";
                }
                else
                {
                    filter = CGUIResourceManager.resourceManager.getString("strSaveTroFilesFilter") + "|*.tro_" + CApplicationConfig.family;
                    filter += "|" + CGUIResourceManager.resourceManager.getString("strSaveOldTroFilesFilter") + "|*.tro";
                }

                // Prefills the dialog with the current name, minus folder and extension; for
                // example, C:\data\plant.tro gives plant.
                if (!string.IsNullOrEmpty(TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.fileName))
                    saveFileDialog.FileName = Path.GetFileNameWithoutExtension(TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.fileName);
            }
            catch (Exception)
            {
            }

            saveFileDialog.Filter = filter;

            bool? result = saveFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmation.
            if (result == true)
            {
                TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.saveFileAs(saveFileDialog.FileName, a_directoryTreeNode);
                return true;
            }

            return false;
        }
    }
}
