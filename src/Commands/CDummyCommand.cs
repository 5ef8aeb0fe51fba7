/*
 * A command that is always disabled and whose Execute does nothing, so any control bound to it
 * stays inactive.
 */
using System;
using System.Windows.Input;

namespace IXRIRIO.View4.Commands
{
    public class CDummyCommand : ICommand
    {
        #region ICommand

        public bool CanExecute(object parameter)
        {
            return false;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
        }

        #endregion ICommand
    }
}
