/*
 * Opens the user level dialog modally, owned by the application's main window. The command is
 * disabled while a device connection is open. A change of that state raises CanExecuteChanged, and
 * the handler calls itself again through invokeObject when it is called off the UI thread.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace IXRIRIO.View4.Commands
{
    public class CUserLevelDialogCommand : ICommand
    {
        public CUserLevelDialogCommand()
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
            // ShowDialog blocks until the dialog closes. Its result is not read here, so the
            // dialog itself applies any change.
            CUserLevelDlg loginDlg = new CUserLevelDlg();
            loginDlg.Owner = Application.Current.MainWindow;
            loginDlg.ShowDialog();
        }
    }
}
