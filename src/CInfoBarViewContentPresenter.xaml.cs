/*
 * Presents the info bar's extra view content. Each of six change events (rebuild-all, parameter
 * and tree rebuild, language, finished communication command, user level, version) calls
 * updateContent. updateContent reruns the current main table's infobarView function and shows its
 * result. When no content results, the control collapses so it takes no layout space.
 */
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.TrovisView4Logic.ViewFunctions;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaktionslogik für CInfoBarViewContentPresenter.xaml
    /// </summary>
    public partial class CInfoBarViewContentPresenter : CBaseViewContentPresenter
    {
        private const int DEFAULT_VIEW_HEIGHT = 42;
        private const int DEFAULT_VIEW_WIDTH = 300;

        public CInfoBarViewContentPresenter()
        {
            setDatabase(CProgramm.database);
            InitializeComponent();

            // These two handlers are attached even without a database. The four below are attached
            // only when a database exists.
            CTV4ApplicationControlManager.applicationControlManager.allChangedEvent += new System.EventHandler<CRebuildAllEventArgs>(viewChangeManager_allChanged);
            CTV4ApplicationControlManager.applicationControlManager.parametersRebuildAndTreeVisualsEvent += new System.EventHandler(viewChangeManager_listViewRebuildAndTreeVisuals);
            if (CProgramm.database == null)
                return;
            CProgramm.database.languageChangedEvent += new System.EventHandler(database_languageChangedEvent);
           
            CTV4ApplicationControlManager.applicationControlManager.communicationManager.communicationCommandDoneEvent += new CTV4CommunicationManager.communicationCommandDoneEventHandler(communicationThread_communicationCommandDoneEvent);
            CProgramm.database.userLevelChangedEvent += new System.EventHandler(database_userLevelChangedEvent);
            CTV4ApplicationControlManager.applicationControlManager.versionChangedEvent += new System.EventHandler(versionTable_versionChangedEvent);
        }

        void versionTable_versionChangedEvent(object sender, System.EventArgs e)
        {
            updateContent();
        }

        void database_userLevelChangedEvent(object sender, System.EventArgs e)
        {
            updateContent();
        }

        void communicationThread_communicationCommandDoneEvent(object a_sender, CCommandDoneEventArgs a_args)
        {
            updateContent();
        }

        void database_languageChangedEvent(object sender, System.EventArgs e)
        {           
            updateContent();            
        }

        void viewChangeManager_listViewRebuildAndTreeVisuals(object sender, System.EventArgs e)
        {            
            updateContent();
        }

        void viewChangeManager_allChanged(object sender, System.EventArgs e)
        {
            updateContent();
        }

        // Main Entry Point for DataModel -> View updates
        public void updateContent()
        {
            var mainTable = CProgramm.database.currentMainTable;
            // The method is looked up by name on the table's runtime type, so each main-table type
            // can supply its own infobarView.
            executeViewFunction(mainTable.GetType().GetMethod("infobarView"), mainTable);

			// getContent from the base class returns what the view function just produced.
			Content = getContent();

            // Collapsed rather than Hidden, so an empty presenter gives its space back to the info
            // bar layout.
            if (Content == null)
                Visibility = Visibility.Collapsed;
            else
                Visibility = Visibility.Visible;
        }
    }
}
