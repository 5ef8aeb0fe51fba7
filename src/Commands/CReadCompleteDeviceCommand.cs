/*
 * Starts a complete read of the device and keeps the command's enabled state in step with the data
 * that decides it. To notice changes, initVersion subscribes to the root node's tree flags, the
 * flags of its directory, and each parameter the tree table reports as a READ dependency of the
 * root. deinitVersion removes those same handlers. The manager's versionChanging event
 * unsubscribes from the old tree, and versionChanged or versionNotChanged subscribe again, so the
 * handlers always follow the current tree table. Online mode and user level changes also trigger a
 * re-query.
 */
using System;
using System.Windows.Input;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.CoreObjects;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.PureBaseTools;

namespace IXRIRIO.View4.Commands
{
    public class CReadCompleteDeviceCommand : ICommand
    {
        /// <summary>
        /// initVersion runs first so the current tree is watched at once. The user level handler is
        /// attached only if a database exists at construction time; a database that appears later
        /// never gets it.
        /// </summary>
        public CReadCompleteDeviceCommand()
        {
            initVersion();
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.versionChangedEvent += new EventHandler(versionTable_versionChangedEvent);            
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.versionNotChangedEvent += new EventHandler(applicationControlManager_versionNotChangedEvent);
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.versionChangingEvent += new EventHandler(applicationControlManager_versionChangingEvent);
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.isOnlineModeChangedEvent += new EventHandler(applicationControlManager_isOnlineModeChangedEvent);
            if (CProgramm.database != null)
                CProgramm.database.userLevelChangedEvent += database_userLevelChangedEvent;
        }

        /// <summary>
        /// The version stayed the same, so the handlers removed on versionChanging are attached
        /// again. No re-query is needed because readability has not changed.
        /// </summary>
        private void applicationControlManager_versionNotChangedEvent(object sender, EventArgs e)
        {
            initVersion();
        }

        private void applicationControlManager_versionChangingEvent(object sender, EventArgs e)
        {
            deinitVersion();
        }

        /// <summary>
        /// After a switch the new tree is hooked up first, and only then are bound controls told to
        /// re-query, because readability may differ in the new version.
        /// </summary>
        private void versionTable_versionChangedEvent(object sender, EventArgs e)
        {
            initVersion();
            onCanExecuteChanged();
        }

        /// <summary>
        /// Without a database nothing is subscribed. A later versionChanged or versionNotChanged
        /// call subscribes once a database exists.
        /// </summary>
        private void initVersion()
        {
            if (CProgramm.database == null)
                return;

            CProgramm.database.currentTreeTable.rootNode.treeFlagsChangedEvent += new TTreeFlagsChangedDelegate(rootNode_treeFlagsChangedEvent);
            CProgramm.database.currentTreeTable.rootNode.treeItemDirectory.directoryFlagsChangedEvent += new TDirectoryFlagsChangedDelegate(treeItemDirectory_directoryFlagsChangedEvent);

            // The READ dependencies of the root node are the parameters whose values can change
            // readability, so each of them gets the value changed handler.
            IBaseParameter[] list = CProgramm.database.currentTreeTable.getDependentParameters("READ", CProgramm.database.currentTreeTable.rootNode.id, TDependencyResolveFlags.DRF_DIRECTORY);

            foreach (IBaseParameter p in list)
            {
                p.parameterValueChangedEvent += new TParameterValueChangedDelegate(p_parameterValueChangedEvent);
            }
        }

        /// <summary>
        /// Must mirror initVersion. Removing with a fresh delegate works because two delegates on
        /// the same method and target compare equal. The dependency list is fetched again, so
        /// removal relies on getDependentParameters returning the same parameters as at
        /// subscription.
        /// </summary>
        private void deinitVersion()
        {
            if (CProgramm.database == null)
                return;

            CProgramm.database.currentTreeTable.rootNode.treeFlagsChangedEvent -= new TTreeFlagsChangedDelegate(rootNode_treeFlagsChangedEvent);
            CProgramm.database.currentTreeTable.rootNode.treeItemDirectory.directoryFlagsChangedEvent -= new TDirectoryFlagsChangedDelegate(treeItemDirectory_directoryFlagsChangedEvent);

            IBaseParameter[] list = CProgramm.database.currentTreeTable.getDependentParameters("READ", CProgramm.database.currentTreeTable.rootNode.id, TDependencyResolveFlags.DRF_DIRECTORY);

            foreach (IBaseParameter p in list)
            {
                p.parameterValueChangedEvent -= new TParameterValueChangedDelegate(p_parameterValueChangedEvent);
            }
        }

        void applicationControlManager_isOnlineModeChangedEvent(object a_sender, EventArgs a_args)
        {
            onCanExecuteChanged();
        }

        void p_parameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            onCanExecuteChanged();
        }

        void treeItemDirectory_directoryFlagsChangedEvent(IBaseDirectory a_sender, EventArgs a_args)
        {
            onCanExecuteChanged();
        }

        void rootNode_treeFlagsChangedEvent(IBaseTreeNode a_sender, EventArgs a_args)
        {
            onCanExecuteChanged();
        }

        void database_userLevelChangedEvent(object sender, EventArgs e)
        {
            onCanExecuteChanged();
        }

        /// <summary>
        /// Off the UI thread the method calls itself again through invokeObject, then raises
        /// CanExecuteChanged. With no subscribers it does nothing.
        /// </summary>
        private void onCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
            {
                if (TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.invokeObject.isInvokeRequired)
                    TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.invokeObject.invoke(new MethodInvoker(onCanExecuteChanged));
                else
                    CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Checked in order: online mode disables the command, a missing database disables it, and
        /// otherwise the root node's isItemReadable decides.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            if (TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.isOnlineMode) return false;
            if (CProgramm.database == null) return false;
            return CProgramm.database.currentTreeTable.rootNode.isItemReadable;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            TrovisView4Logic.CTV4ApplicationControlManager.applicationControlManager.beginReadCompleteDevice(null, null);
        }
    }
}
