/*
 * Prints the current directory, always in landscape. A directory with hasSIF set is printed
 * straight from the database; any other directory has its view rendered into a WPF element, and
 * that element is printed. The static constructor registers printViewContent as the manager's
 * printViewContentCallback. Execute itself only calls the manager's printViewContent with the
 * current directory. While a device connection is open the command is disabled, and each change of
 * that state raises CanExecuteChanged on the UI thread.
 */
using System;
using System.Windows;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using System.Reflection;
using IXRIRIO.TV4DatabasePrinter;

namespace IXRIRIO.View4.Commands
{
    public class CPrintViewContentCommand : ICommand
    {
        /// <summary>
        /// Runs once before the type is first used, so the callback is registered before any
        /// instance exists or any static member is touched.
        /// </summary>
        static CPrintViewContentCommand()
        {
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.printViewContentCallback = printViewContent;
        }

        public CPrintViewContentCommand()
        {
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpenChangedEvent += applicationControlManager_isDeviceConnectionOpenChangedEvent;
        }

        /// <summary>
        /// Off the UI thread, the handler calls itself again through invokeObject with the same
        /// sender and arguments, so CanExecuteChanged is raised only on the thread that owns the
        /// bound controls.
        /// </summary>
        private void applicationControlManager_isDeviceConnectionOpenChangedEvent(object sender, EventArgs e)
        {
            if (this.CanExecuteChanged != null)
            {
                if (TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.invokeObject.isInvokeRequired)
                    TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.invokeObject.invoke(new EventHandler(applicationControlManager_isDeviceConnectionOpenChangedEvent), new object[] { sender, e });
                else
                    CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public bool CanExecute(object parameter)
        {
            return !TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.isDeviceConnectionOpen;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.printViewContent(TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.currentDirectory);
        }

        /// <summary>
        /// The node's directory is cast to CTV4Directory without a check, so a node holding another
        /// directory type throws InvalidCastException here.
        /// </summary>
        private static void printViewContent(IBaseDirectoryTreeNode a_directoryTreeNode)
        {
            TrovisView4Logic.CTV4Directory dir = (TrovisView4Logic.CTV4Directory)a_directoryTreeNode.treeItemDirectory;

            // Such directories leave here and never reach the view rendering below.
            if (dir.hasSIF)
            {
                new CTV4DatabasePrinter().print(dir, CProgramm.database, TPrintOptions.TO_LANDSCAPE);
                return;
            }

            FrameworkElement content = null;

            CBaseViewContentPresenter presenter = new CBaseViewContentPresenter();
            presenter.setDatabase(dir.database as TrovisView4Logic.CTV4BaseDatabase);
            // Finds the directory's public method named view by reflection and lets the presenter
            // run it on dir to build the visual content.
            presenter.executeViewFunction(dir.GetType().GetMethod("view"), dir);
            content = presenter.getContent();

            // When the presenter produced no content, nothing is printed and no error is shown.
            if (content != null)
            {
                new CTV4DatabasePrinter().print(content, CProgramm.database, TPrintOptions.TO_LANDSCAPE);
            }
        }
    }
}
