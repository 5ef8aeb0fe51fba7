/*
 * Switches between online and offline mode through the application control manager. It is enabled
 * only when a database exists and its current main table has onlineModus set.
 */
using System;
using System.Windows.Input;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.CoreObjects;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.View4.Commands
{
    public class CSwitchOnlineModeCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            if (CProgramm.database == null)
                return false;

            return CProgramm.database.currentMainTable.onlineModus;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Reads isOnlineMode at the moment of the call and switches to the opposite state. Only
        /// one of goOffline and goOnline runs per call.
        /// </summary>
        public void Execute(object parameter)
        {
            if (TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.isOnlineMode)
            {
                TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.goOffline();
                return;
            }
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.goOnline();
        }
    }
}
