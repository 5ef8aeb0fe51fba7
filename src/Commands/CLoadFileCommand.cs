/*
 * Opens a project file as a routed command bound to Ctrl+O, allowed only while no device
 * connection is open. The static constructor registers loadFile as the manager's callback for
 * asking the user. The static execute calls the manager's loadFile and sorts the exceptions it
 * raises into plain messages or the handled-exception dialog. loadFile shows an open dialog, loads
 * the chosen file through the manager and records it in the recent file list on success.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;
using Microsoft.Win32;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CommonWPFControls;
using System.Windows;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.View4.Commands
{
    public class CLoadFileCommand : RoutedUICommand
    {
        #region Constructor

        /// <summary>
        /// Runs once before the type is first used, so the manager has the callback before any
        /// instance exists.
        /// </summary>
        static CLoadFileCommand()
        {
            CTV4ApplicationControlManager.applicationControlManager.loadFileAskUserCallback = loadFile;
        } // static CLoadFileCommand()

        /// <summary>
        /// Empty text, name "Open", owner type CMainWindow, and Ctrl+O as the only gesture.
        /// </summary>
        public CLoadFileCommand() : base("", "Open", typeof(CMainWindow), new InputGestureCollection() { new KeyGesture(Key.O, ModifierKeys.Control) })
        {
            CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpenChangedEvent += applicationControlManager_isDeviceConnectionOpenChangedEvent;
        }

        #endregion Constructor

        #region Event Handling

        /// <summary>
        /// A call that needs invoking is re-posted through invokeObject with the same arguments. On
        /// the repeated call, InvalidateRequerySuggested makes WPF re-query CanExecute for all
        /// commands, not only this one.
        /// </summary>
        void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            if (CTV4ApplicationControlManager.applicationControlManager.invokeObject.isInvokeRequired)
            {
                CTV4ApplicationControlManager.applicationControlManager.invokeObject.invoke(
                    new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent),
                    new Object[] { sender, e });
            }
            else
            {
                CommandManager.InvalidateRequerySuggested();
            }
        } // void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)

        #endregion Event Handling

        #region RoutedUICommand

        public static void canExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Sets the routed result directly from the connection flag, so a closed connection
            // allows opening.
            e.CanExecute = !CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpen;
        } // public static void canExecute(Object sender, CanExecuteRoutedEventArgs e)

        public static void execute(object parameter)
        {
            try
            {
                // The parameterless overload is used here, unlike the path overload used in
                // loadFile.
                CTV4ApplicationControlManager.applicationControlManager.loadFile();
            }
            catch (UnauthorizedAccessException exc)
            {
                // Access, security and IO errors are expected file problems and are shown as a
                // plain message with the application title.
                CMessageBox.Show(exc.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (System.Security.SecurityException exc)
            {
                CMessageBox.Show(exc.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (System.IO.IOException exc)
            {
                CMessageBox.Show(exc.Message, CProgramm.database.applicationTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (Exception exc)
            {
                // Any other exception goes to the handled-exception dialog.
                CHandledExceptionDlg.show(exc);
            }
        } // public static void execute(Object parameter)

        #endregion RoutedUICommand

        #region Dialogs

        public static bool loadFile()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            string strTroFilesPart = CGUIResourceManager.resourceManager.getString("strLoadTroFilesFilter");
            // The display text comes from resources and the pattern "*.tro*" matches any extension
            // starting with ".tro".
            dlg.Filter = strTroFilesPart + "|*.tro*";            

            bool? result = dlg.ShowDialog();

            // A null or false dialog result skips loading and returns false.
            if (result == true)
            {
                // Open document
                if (CTV4ApplicationControlManager.applicationControlManager.loadFile(dlg.FileName))
                {
                    // The file is added to the recent list only after the manager reports a
                    // successful load.
                    CRecentFileList.openFile(dlg.FileName);
                    return true;
                }
            }
            // Returns false when the dialog was cancelled or loading failed.
            return false;
        }

        #endregion Dialogs

    } // class CLoadFileCommand : RoutedUICommand
}
