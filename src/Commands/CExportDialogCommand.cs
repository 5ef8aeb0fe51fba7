/*
 * Exports the whole current tree to an XML file while no device connection is open. The static
 * constructor gives the manager a callback that asks the user for a target path and returns it, or
 * null on cancel. Execute hands the root node of the current tree table to the manager's
 * exportFileDialog, and failures are reported in a message box. Connection changes are passed on
 * as CanExecuteChanged.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;
using Microsoft.Win32;
using System.IO;

namespace IXRIRIO.View4.Commands
{
    public class CExportDialogCommand : ICommand
    {
        #region Constructor

        /// <summary>
        /// Runs once, before the first instance is created or a static member is used, so the
        /// callback is registered as soon as the type is first touched.
        /// </summary>
        static CExportDialogCommand()
        {
            CTV4ApplicationControlManager.applicationControlManager.showExportCallback = showExportDialog;
        }  // static CExportDialogCommand()

        public CExportDialogCommand()
        {
            // Each instance subscribes so that its enabled state follows the connection.
            CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpenChangedEvent += applicationControlManager_isDeviceConnectionOpenChangedEvent;
        }

        #endregion Constructor

        #region Event Handling

        /// <summary>
        /// Does nothing without subscribers. A call that needs invoking is re-posted through
        /// invokeObject with the same arguments, and the repeated call raises CanExecuteChanged.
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
        
        #region ICommand

        public bool CanExecute(object parameter)
        {
            return !CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpen;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            try
            {
                // Always exports from the root node, not from the current directory.
                CTV4ApplicationControlManager.applicationControlManager.exportFileDialog(CProgramm.database.currentTreeTable.rootNode);
            }
            catch (Exception exc)
            {
                // Exceptions are not rethrown. The message is shown with the application title and
                // an error icon.
                CommonWPFControls.CMessageBox.Show(exc.Message, CProgramm.database.applicationTitle, CommonWPFControls.MessageBoxButtons.OK, CommonWPFControls.MessageBoxIcon.Error);
            }
        }

        #endregion ICommand

        #region Dialogs

        private static string showExportDialog()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            // The display text and the pattern are both "*.xml", so only .xml files are listed.
            dlg.Filter = "*.xml|*.xml";
            // The suggested name is the manager's current file name with its extension replaced,
            // for example "plant.tro" becomes "plant.xml".
            dlg.FileName = Path.ChangeExtension(CTV4ApplicationControlManager.applicationControlManager.fileName, ".xml");
            bool? result = dlg.ShowDialog();
            if (result == true)
            {
                return dlg.FileName;
            }
            // Returns null when the dialog is cancelled or closed.
            return null;
        }

        #endregion Dialogs

    } // class CExportDialogCommand : ICommand
}
