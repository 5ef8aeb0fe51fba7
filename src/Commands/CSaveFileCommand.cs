/*
 * Saves the current data to its known file and asks for a name only when no usable one is set.
 * Unlike the other commands this is a RoutedUICommand bound to Ctrl+S. Its static canExecute and
 * execute are meant to be wired up through command bindings. The static constructor registers
 * saveFile as the manager's saveFileAskUserCallback. When the device connection state changes, it
 * moves to the UI thread and calls CommandManager.InvalidateRequerySuggested, so WPF queries
 * canExecute again.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using System.IO;
using System.Security;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.View4.Commands
{
    public class CSaveFileCommand : RoutedUICommand
    {
        static CSaveFileCommand()
        {
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.saveFileAskUserCallback = saveFile;
        }

        /// <summary>
        /// Passes empty text, the name Save, CMainWindow as owner type and Ctrl+S as the only input
        /// gesture.
        /// </summary>
        public CSaveFileCommand()
            : base("", "Save", typeof(CMainWindow), new InputGestureCollection(new InputGesture[] { new KeyGesture(System.Windows.Input.Key.S, System.Windows.Input.ModifierKeys.Control) }))
        {            
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpenChangedEvent += new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent);    
        }

        private void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            if (TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.invokeObject.isInvokeRequired)
                TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.invokeObject.invoke(new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent), new object[] { sender, e });
            else
                CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Matches the CanExecuteRoutedEventHandler signature. Saving is blocked while a device
        /// connection is open.
        /// </summary>
        public static void canExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpen;          
        }

        /// <summary>
        /// Known file errors become a message box showing only their text; any other exception goes
        /// to the handled exception dialog.
        /// </summary>
        public static void execute(object parameter)
        {
            try
            {
                TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.saveFile(CProgramm.database.currentTreeTable.rootNode);
            }
            catch (UnauthorizedAccessException e)
            {
                CMessageBox.Show(e.Message, CProgramm.database.applicationTitle, CommonWPFControls.MessageBoxButtons.OK, CommonWPFControls.MessageBoxIcon.Error);
            }
            catch (SecurityException e)
            {
                CMessageBox.Show(e.Message, CProgramm.database.applicationTitle, CommonWPFControls.MessageBoxButtons.OK, CommonWPFControls.MessageBoxIcon.Error);
            }
            catch (IOException e)
            {
                CMessageBox.Show(e.Message, CProgramm.database.applicationTitle, CommonWPFControls.MessageBoxButtons.OK, CommonWPFControls.MessageBoxIcon.Error);
            }
            catch (Exception e)
            {
                CommonWPFControls.CHandledExceptionDlg.show(e);
            }
        }

        /// <summary>
        /// An empty or relative file name, such as plant.tro instead of C:\data\plant.tro, falls
        /// back to the save-as dialog and returns that dialog's result. Otherwise the node is saved
        /// to the same path without asking, and the method returns true.
        /// </summary>
        public static bool saveFile(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            if (string.IsNullOrEmpty(TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.fileName) || !Path.IsPathRooted(TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.fileName))
            {
                return CSaveFileAsCommand.saveFileAs(a_directoryTreeNode);
            }
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.saveFileAs(TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.fileName, a_directoryTreeNode);
            return true;
        }
    }
}
