/*
 * Opens the communication options dialog modally, owned by the main window, only while no device
 * connection is open. A change in connection state makes bound controls re-query the command.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;
using System.Windows;

namespace IXRIRIO.View4.Commands
{
    public class CCommunicationOptionsDialogCommand : ICommand
    {
        #region Constructor

        public CCommunicationOptionsDialogCommand()
        {
            // Subscribes each instance so that opening or closing the connection updates its
            // enabled state.
            CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpenChangedEvent += applicationControlManager_isDeviceConnectionOpenChangedEvent;
        }

        #endregion Constructor

        #region Event Handling

        /// <summary>
        /// With no subscribers nothing is done. A call that needs invoking is re-posted through
        /// invokeObject with the same sender and arguments, and the repeated call raises
        /// CanExecuteChanged.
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
            // Returns true only while the connection is closed.
            return !CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpen;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// The dialog's result is ignored, and nothing is changed here after it closes.
        /// </summary>
        public void Execute(object parameter)
        {
            (new CCommunicationOptionsDlg() { Owner = Application.Current.MainWindow }).ShowDialog();
        }

        #endregion ICommand

    } // class CCommunicationOptionsDialogCommand : ICommand
}
