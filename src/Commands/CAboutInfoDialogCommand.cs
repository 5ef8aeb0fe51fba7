/*
 * Opens the about dialog modally, owned by the main window; the command is always enabled and
 * never raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;
using System.Windows;

namespace IXRIRIO.View4.Commands
{
    public class CAboutInfoDialogCommand : ICommand
    {
        #region ICommand

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// ShowDialog blocks until the dialog closes, and its result is not used.
        /// </summary>
        public void Execute(object parameter)
        {
            (new CAboutDlg() { Owner = Application.Current.MainWindow }).ShowDialog();
        }

        #endregion ICommand
    } // public class CAboutInfoDialogCommand : ICommand
}
