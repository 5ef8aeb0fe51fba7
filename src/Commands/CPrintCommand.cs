/*
 * Prints the current tree as a routed command bound to Ctrl+P, allowed only while no device
 * connection is open. The static constructor registers print as the manager's
 * printDirectoryCallback. execute asks the manager to print starting at the root node of the
 * current tree table, and print builds a database printer and passes it the node, the project data
 * and the shared parameter image provider.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TV4DatabasePrinter;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TroFileManager;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4.Commands
{
    public class CPrintCommand : RoutedUICommand
    {
        #region Constructor

        static CPrintCommand()
        {
            // Runs once before first use of the type, so the callback is set before any instance
            // is created.
            CTV4ApplicationControlManager.applicationControlManager.printDirectoryCallback = print;
        } // static CPrintCommand()

        /// <summary>
        /// Empty text, name "Print", owner type CMainWindow and Ctrl+P; each instance also follows
        /// connection changes.
        /// </summary>
        public CPrintCommand() : base("", "Print", typeof(CMainWindow), new InputGestureCollection() { new KeyGesture(Key.P, ModifierKeys.Control) })
        {
            CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpenChangedEvent += applicationControlManager_isDeviceConnectionOpenChangedEvent;
        } // public CPrintCommand()

        #endregion Constructor

        #region Event Handling

        /// <summary>
        /// A call that needs invoking is re-posted with the same arguments. Otherwise
        /// InvalidateRequerySuggested makes WPF re-query every command, including this one.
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
            // Printing is refused while a device connection is open.
            e.CanExecute = !CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpen;
        } // public static void canExecute(Object sender, CanExecuteRoutedEventArgs e)

        public static void execute(object parameter)
        {
            // Always starts from the root node, so the whole tree is passed on, not the current
            // directory.
            CTV4ApplicationControlManager.applicationControlManager.printDirectory(CProgramm.database.currentTreeTable.rootNode);
        } // public static void execute(Object parameter)

        private static void print(IBaseDirectoryTreeNode a_directoryTreeNode, CTroProjectData a_projectData)
        {
            CTV4DatabasePrinter dbPrinter = new CTV4DatabasePrinter();

            // Set Lastmodified Date
            if (CTV4ApplicationControlManager.applicationControlManager.isModified())
            {
                // Stamps the manager's project data only when there are unsaved modifications,
                // before the printer runs.
                CTV4ApplicationControlManager.applicationControlManager.projectData.lastModifiedTime = DateTime.Now;
            }
            // A new printer is created for every call; nothing is kept between prints.
            dbPrinter.print(a_directoryTreeNode, a_projectData, CTV4ParameterImageProvider.imgProvider);
        } // private static void print(IBaseDirectoryTreeNode a_directoryTreeNode, CTroProjectData a_projectData)

        #endregion RoutedUICommand

    } // class CPrintCommand : RoutedUICommand
}
