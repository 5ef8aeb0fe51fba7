/*
 * Shows a one-line info bar: a build-kind prefix, the name of the current tree's root directory
 * item, the current version name and, if enabled, the address value. The background colour shows
 * whether the build is local, alpha, beta or normal. Language, version and beta-assembly events
 * each trigger updateInfoBar. The control also holds one subscription to the current main table's
 * address parameter and moves it when the version changes. Each refresh also updates the embedded
 * view content presenter.
 */
using System;
using System.Windows.Controls;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4SettingsManager;
using System.Windows.Media;
using System.Windows;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic.ViewFunctions;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Interaktionslogik für CInfoBar.xaml
    /// </summary>
    public partial class CInfoBar : UserControl
    {
        /// <summary>
        /// Remembers the parameter that holds the subscription, so the handler is detached from
        /// that same object even after currentMainTable.address points somewhere else.
        /// </summary>
        IBaseParameter m_addressParameter = null;

        public CInfoBar()
        {
            InitializeComponent();

            // Without a database, nothing is subscribed and the address step is skipped, since it
            // dereferences the database. The constructor never sets the text itself. It first
            // appears when a subscribed event fires or when the public updateInfoBar is called.
            if (CProgramm.database == null)
                return;
            CProgramm.database.languageChangedEvent += new EventHandler(database_languageChangedEvent);

            CTV4ApplicationControlManager.applicationControlManager.versionChangedEvent +=new EventHandler(versionTable_versionChangedEvent);
            BetaVersionAttribute.betaAssemblyLoadedEvent += new EventHandler(BetaVersionAttribute_betaAssemblyLoadedEvent);

            updateAddressEvent();
        }

        /// <summary>
        /// Detaches from the old address before attaching to the current one, so at most one
        /// address subscription exists at a time. Removing with a new delegate instance works
        /// because delegates compare equal by target and method.
        /// </summary>
        private void updateAddressEvent()
        {
            if (m_addressParameter != null)
            {
                m_addressParameter.parameterValueChangedEvent -= new TParameterValueChangedDelegate(address_parameterValueChangedEvent);
                m_addressParameter = null;
            }

            // If the current table has no address, m_addressParameter stays null and address
            // changes won't refresh the bar.
            if (CProgramm.database.currentMainTable.address != null)
            {
                CProgramm.database.currentMainTable.address.parameterValueChangedEvent += new TParameterValueChangedDelegate(address_parameterValueChangedEvent);
                m_addressParameter = CProgramm.database.currentMainTable.address;
            }
        }

        private void address_parameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            updateInfoBar();
        }

        void BetaVersionAttribute_betaAssemblyLoadedEvent(object sender, EventArgs e)
        {
            updateInfoBar();
        }

        void versionTable_versionChangedEvent(object sender, EventArgs e)
        {
            updateInfoBar();
            // The text is refreshed before the subscription moves. updateInfoBar reads the address
            // from the current main table, not from m_addressParameter, so the text is already
            // current.
            updateAddressEvent();
        }

        void database_languageChangedEvent(object sender, EventArgs e)
        {
            updateInfoBar();
        }

        public void updateInfoBar()
        {
            bool isBeta = BetaVersionAttribute.isBetaAppDomain();
            // The build counts as local when the two module-directory lookups, which differ only
            // in their boolean flag, return different paths.
            bool isLocal = CSettingsManager.getModuleDirectory(CProgramm.database.moduleFullKey, false) != CSettingsManager.getModuleDirectory(CProgramm.database.moduleFullKey, true);

            // Colour branches are ranked: local first, then alpha, then beta, then normal. Only
            // the first match applies.
            if (isLocal)
            {
                m_ctrlInfoBarTextBlock.Foreground = Brushes.Black;
                m_ctrlInfoBarViewContent.Background = this.Background = Brushes.DarkKhaki;
            }
            else if (CApplicationConfig.isAlphaVersion)
            {
                m_ctrlInfoBarTextBlock.Foreground = Brushes.Black;
                this.Background = new SolidColorBrush(Color.FromArgb(255, 255, 190, 255));
                m_ctrlInfoBarViewContent.Background = new SolidColorBrush(Color.FromArgb(255, 255, 190, 255));
            }
            else if (isBeta)
            {
                m_ctrlInfoBarTextBlock.Foreground = Brushes.White;
                // If beta display is hidden, a neutral grey (100,100,100) with white text replaces
                // the system highlight colours. In the other branch, the white set above is
                // overwritten by the highlight text brush.
                if (CApplicationConfig.hideBETAinInfoBar)
                {
                    this.Background = new SolidColorBrush(Color.FromArgb(255, 100, 100, 100));
                    m_ctrlInfoBarViewContent.Background = new SolidColorBrush(Color.FromArgb(255, 100, 100, 100));
                }
                else
                {
                    this.Background = m_ctrlInfoBarViewContent.Background = SystemColors.HighlightBrush;
                    m_ctrlInfoBarTextBlock.Foreground = SystemColors.HighlightTextBrush;
                }
            }
            else
            {
                this.Background = m_ctrlInfoBarViewContent.Background = SystemColors.HighlightBrush;
                m_ctrlInfoBarTextBlock.Foreground = SystemColors.HighlightTextBrush;
            }

            // add "ALPHA VERSION -" generally to title depending on config variable
            String devString = "";
            // The prefix uses the same ranking as the colours, but beta builds get no prefix.
            if (isLocal)
            {
                devString = "LOCAL VERSION - ";
            }
            else if (CApplicationConfig.isAlphaVersion)
            {
                devString = "ALPHA VERSION - ";
            }


            String addressString = "";

            // An empty or null processed value adds nothing. For example, a processed value "5"
            // gives ", " + address name + " 5".
            if (CProgramm.database.currentMainTable.addressInfobar)
            {
                String processedValue = CProgramm.database.currentMainTable.address.getProcessed();
                if (!String.IsNullOrEmpty(processedValue))
                    addressString = ", " + CProgramm.database.currentMainTable.address.name + " " + processedValue;
            }
            // The result looks like "LOCAL VERSION - <root name>, <version name>, <address name>
            // <value>". The prefix and address parts are omitted when they don't apply.
            m_ctrlInfoBarTextBlock.Text = devString + CProgramm.database.currentTreeTable.rootNode.treeItemDirectory.name + ", " + CProgramm.database.versionTable.currentVersionName + addressString;
            
            // Keeps the embedded presenter in step with the bar on every refresh.
            m_ctrlInfoBarViewContent.updateContent();
        }
    }

}
