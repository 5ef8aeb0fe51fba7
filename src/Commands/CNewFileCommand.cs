/*
 * Routed "New" command bound to Ctrl+N and always enabled. The static constructor registers
 * newFile as the manager's newFileCallback, and execute asks the manager for a new file.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;
using System.Diagnostics;

namespace IXRIRIO.View4.Commands
{
    public class CNewFileCommand : RoutedUICommand
    {
        #region Constructor

        static CNewFileCommand()
        {
            CTV4ApplicationControlManager.applicationControlManager.newFileCallback = newFile;
        } // static CNewFileCommand()

        /// <summary>
        /// Empty text, name "New", owner type CMainWindow, and Ctrl+N as the only gesture.
        /// </summary>
        public CNewFileCommand() : base("", "New", typeof(CMainWindow), new InputGestureCollection() { new KeyGesture(Key.N, ModifierKeys.Control) })
        {
            
        }

        #endregion Constructor

        #region RoutedUICommand

        public static void canExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        public static void execute(object parameter)
        {
            CTV4ApplicationControlManager.applicationControlManager.newFile();
        }

        private static void newFile()
        {
            // Starts the program's own executable again as a separate process. ".vshost" is
            // removed from the path first, so "App.vshost.exe" becomes "App.exe".
            Process.Start(Process.GetCurrentProcess().MainModule.FileName.Replace(".vshost", ""));
        }

        #endregion RoutedUICommand

    } // class CNewFileCommand : RoutedUICommand
}
