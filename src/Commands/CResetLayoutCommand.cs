/*
 * Resets the window layout through the manager; the command is always enabled and never raises
 * CanExecuteChanged.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.View4.Commands
{
    public class CResetLayoutCommand : ICommand
    {
        #region ICommand

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // No confirmation is asked before the layout is reset.
            CTV4ApplicationControlManager.applicationControlManager.resetLayout();
        }

        #endregion ICommand

    } // class CResetLayoutCommand : ICommand
}
