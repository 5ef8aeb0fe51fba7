/*
 * Sends the current data as an e-mail attachment through the CMapi wrapper. Execute writes the
 * root tree node to a file in the temp folder via the manager's saveFileAs, attaches that path and
 * asks CMapi to send. A false result becomes an exception carrying CMapi's error text. Any
 * exception, including one from saving, is shown as a message box. The command is disabled while a
 * device connection is open, and CanExecuteChanged is raised on the UI thread when that state
 * changes.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.Win32Mapi;
using IXRIRIO.BaseResourceManager;
using System.IO;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.Commands
{
    public class CSendEMailCommand : ICommand
    {
        public CSendEMailCommand()
        {
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpenChangedEvent += new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent);
        }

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
                CMapi email = new CMapi();
                // The file must exist on disk before it is attached, so it is written first.
                string filePath = createTempTroFile();
                email.Attach(filePath);
                // Turning the failed send into an exception lets the catch below show CMapi's
                // error text.
                if (!email.sendAttachmentEMail())
                    throw new Exception(email.Error());
            }
            catch (Exception e)
            {
                CMessageBox.Show(e.Message, CProgramm.database.applicationTitle, CommonWPFControls.MessageBoxButtons.OK, CommonWPFControls.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Keeps the current file's name, for example plant.tro. With no name it builds a random
        /// one ending in .tro, or in .tro_ plus the family when a family is set. The data is saved
        /// under that name in the temp folder, and the full path is returned.
        /// </summary>
        private string createTempTroFile()
        {
            string fileName = Path.GetFileName(TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.fileName);
            if (string.IsNullOrEmpty(fileName))
            {
                if (string.IsNullOrEmpty(CApplicationConfig.family))
                    fileName = Path.GetRandomFileName() + ".tro";
                else
                    fileName = Path.GetRandomFileName() + ".tro_" + CApplicationConfig.family;
            }
            string filePath = Path.Combine(Path.GetTempPath(), fileName);
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.saveFileAs(filePath, CProgramm.database.currentTreeTable.rootNode);
            return filePath;
        }
    }
}
