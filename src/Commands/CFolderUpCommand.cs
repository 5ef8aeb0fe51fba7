/*
 * Moves the directory view up one level. The command is enabled only when a current directory
 * exists and is not the current tree's root node, and it re-queries whenever the manager reports a
 * directory change.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;

namespace IXRIRIO.View4.Commands
{
    public class CFolderUpCommand : ICommand
    {
        #region Constructor

        public CFolderUpCommand()
        {
            CTV4ApplicationControlManager.applicationControlManager.currentDirectoryChangedEvent += applicationControlManager_currentDirectoryChangedEvent;
        }

        #endregion Constructor

        #region Event Handling

        /// <summary>
        /// The current directory determines CanExecute, so every change makes subscribers re-query.
        /// </summary>
        void applicationControlManager_currentDirectoryChangedEvent(object sender, EventArgs e)
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        #endregion Event Handling
        
        #region ICommand

        public bool CanExecute(object parameter)
        {
            // We can't go up if we are at the root directory
            if (CTV4ApplicationControlManager.applicationControlManager.currentDirectory == null)
            {
                return false;
            }
            // Uses reference equality on the root node, so only that exact node counts as the top.
            if (CTV4ApplicationControlManager.applicationControlManager.currentDirectory == CProgramm.database.currentTreeTable.rootNode)
            {
                return false;
            }
            return true;
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// CanExecute excludes both null and the root, so a parent is expected here. It is cast to
        /// ITV4DirectoryTreeNode for openDirectory, and the cast throws if the parent is of another
        /// type.
        /// </summary>
        public void Execute(object parameter) 
        {
            // Set current directory to parent directory
            CTV4ApplicationControlManager.applicationControlManager.openDirectory((ITV4DirectoryTreeNode)CTV4ApplicationControlManager.applicationControlManager.currentDirectory.parentDirectoryTreeNode);
        }

        #endregion ICommand

    } // class CFolderUpCommand : ICommand
}
