/*
 * Restores factory defaults after the user confirms. The command is enabled only while no device
 * connection is open, and connection changes make bound controls re-query it.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;
using System.Windows;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.View4.Commands
{
    public class CLoadDefaultsCommand : ICommand
    {
        #region Constructor

        public CLoadDefaultsCommand()
        {
            // Each instance subscribes so that opening the connection disables it.
            CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpenChangedEvent += applicationControlManager_isDeviceConnectionOpenChangedEvent;
        }

        #endregion Constructor

        #region Event Handling

        /// <summary>
        /// Skips all work without subscribers. A call that needs invoking is re-posted through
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
            // An open connection returns false, so defaults cannot be loaded while connected.
            return !CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpen;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Asks a Yes/No question with a message, a description and the application title. Any
            // result other than Yes, including No or closing the box, returns without changes.
            if (CMessageBox.Show(CGUIResourceManager.resourceManager.getString("strLoadFactoryDefaults"),
                  CGUIResourceManager.resourceManager.getString("strLoadFactoryDefaultsDesc"), 
                  CProgramm.database.applicationTitle,
                  MessageBoxButtons.YesNo,
                  MessageBoxIcon.Question,
                  MessageBoxDefaultButton.Button1) != MessageBoxResultEx.Yes)
            {
                return;
            }
            // Reached only after an explicit Yes; the manager performs the reset.
            CTV4ApplicationControlManager.applicationControlManager.loadDefaults();
        }

        #endregion ICommand
    }
}
