/*
 * Runs one menu entry function chosen by an index fixed at construction; the command is always
 * enabled and never raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;

namespace IXRIRIO.View4.Commands
{
    public class CMENUEntryExecuteCommand : ICommand
    {
        #region Constructor

        public CMENUEntryExecuteCommand(int a_nIndex)
        {
            // The index is stored unchecked; validating it is left to the manager.
            m_nIndex = a_nIndex;            
        } // public CMENUEntryExecuteCommand(int a_nIndex)

        #endregion Constructor

        #region ICommand

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            // Passes the stored index unchanged, whatever the parameter holds.
            CTV4ApplicationControlManager.applicationControlManager.executeMENUEntryFunction(m_nIndex);
        } // public void Execute(object parameter)

        #endregion ICommand

        #region Members

        /// <summary>
        /// Set only in the constructor and never changed afterwards.
        /// </summary>
        private int m_nIndex;

        #endregion Members
    } // class CMENUEntryExecuteCommand : ICommand
}
