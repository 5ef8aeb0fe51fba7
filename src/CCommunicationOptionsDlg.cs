/*
 * Lets the user pick the communication protocol and open the connection and server dialogs. The
 * constructor fills the protocol combo box from the current main table and sets the button
 * captions and server name from the communication manager. Each dialog request resets a completion
 * flag and starts the dialog through the application control manager with actionCompletedCallback.
 * It then waits in a polling loop until that callback sets the flag. Afterwards the buttons and
 * server name are refreshed.
 */
using System;
using System.Windows;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.TrovisView4SettingsManager;
using System.Windows.Controls;
using IXRIRIO.CoreDatabaseLogic;
using System.Threading;

namespace IXRIRIO.View4
{
    public partial class CCommunicationOptionsDlg : Window
    {
        private CWPFInvokeWrapper m_invoker;
        /// <summary>
        /// Set by actionCompletedCallback and polled by waitForActionComplete. It must be reset
        /// before each request.
        /// </summary>
        private bool m_bActionCompleted;
        private bool m_bActionSuccessfull;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CCommunicationOptionsDlg()
        {
            InitializeComponent();

            m_invoker = new CWPFInvokeWrapper(this);            

            CGUIResourceManager.resourceManager.translateControl(this);

            updateProtocolsComboBox();
            updateConnectionButton();
            updateServerButton();
            updateServerName();
        }

        private void updateServerName()
        {
            if (CTV4ApplicationControlManager.applicationControlManager.communicationManager.isServerConnected)
            {
                m_ctrlServerTextBox.Text = CTV4ApplicationControlManager.applicationControlManager.communicationManager.serverName;
            }
            else
            {
                // With no server connected, the box is cleared rather than left showing an old
                // name.
                m_ctrlServerTextBox.Text = "";
            }
        }


        private void updateServerButton()
        {
            m_ctrlServerButton.Content = CTV4ApplicationControlManager.applicationControlManager.communicationManager.serverDialogName + "...";
        }


        private void updateConnectionButton()
        {
            String tmpConnectionDialogName = null;

            if (CTV4ApplicationControlManager.applicationControlManager.communicationManager.hasConnectionDialog)
            {
                tmpConnectionDialogName = CTV4ApplicationControlManager.applicationControlManager.communicationManager.connectionDialogName;
            }

            // The button is disabled with a bare "..." caption when the manager has no connection
            // dialog or reports no name for it.
            if (tmpConnectionDialogName == null)
            {
                m_ctrlConnectionButton.Content = "...";;
                m_ctrlConnectionButton.IsEnabled = false;
            }
            else
            {
                m_ctrlConnectionButton.IsEnabled = true;
                m_ctrlConnectionButton.Content = tmpConnectionDialogName + "...";
            }
        }

        private void updateProtocolsComboBox()
        {
            m_ctrlProtocolComboBox.Items.Clear();

            int iCurrentIndex = -1;
            // This counter also counts hidden tables, so it stays equal to the index in the full
            // sdcProtcolTables array that sdcCurrentProtocolIndex refers to. For tables [A, hidden
            // B, C] with current index 2, the combo shows A and C and selects item 1.
            int tmpCounter = 0;
            foreach (IBaseSdcTable tmpProtocolTable in CProgramm.database.currentMainTable.sdcProtcolTables)
            {
                if (!tmpProtocolTable.hidden)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = tmpProtocolTable.protocolName;
                    item.Tag = tmpProtocolTable;

                    m_ctrlProtocolComboBox.Items.Add(item);
    
                    if (tmpCounter==CProgramm.database.currentMainTable.sdcCurrentProtocolIndex)
                    {
                        iCurrentIndex = m_ctrlProtocolComboBox.Items.Count - 1;
                    }
                }
                tmpCounter++;
            }

            // If the current protocol is hidden or out of range, this stays -1 and nothing is
            // selected.
            m_ctrlProtocolComboBox.SelectedIndex = iCurrentIndex;
        }

        private void m_ctrlProtocolComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IBaseSdcTable protocolTable = (IBaseSdcTable)((ComboBoxItem)m_ctrlProtocolComboBox.SelectedItem).Tag;
            // The selected item's Tag is mapped back to its position in the full table array,
            // hidden entries included, to match how the index was read.
            CProgramm.database.currentMainTable.sdcCurrentProtocolIndex = Array.IndexOf(CProgramm.database.currentMainTable.sdcProtcolTables, protocolTable);
        }
       
        private void m_ctrlConnectionButton_Click(object sender, RoutedEventArgs e)
        {
            setConnectionSettings();
        }      


        private void m_ctrlServerButton_Click(object sender, RoutedEventArgs e)
        {
            setServerConnection();
        }

        private void setConnectionSettings()
        {
            // The flag is reset before starting, so the wait does not return at once because of an
            // earlier request.
            m_bActionCompleted = false;
            CTV4ApplicationControlManager.applicationControlManager.beginShowConnectionDialog(new asyncCommunicationDelegate(actionCompletedCallback), null);
            waitForActionComplete();
            updateServerButton();
            updateConnectionButton();
            updateServerName();
        }

        private void waitForActionComplete()
        {
            // The calling thread is blocked, checking every 100 ms. Between checks, it calls
            // pumpInvokes on the wrapper created over this window. The loop ends only when
            // actionCompletedCallback runs.
            while(!m_bActionCompleted)
            {
                Thread.Sleep(100);
                m_invoker.pumpInvokes();
            }
        }

        public void actionCompletedCallback(bool a_bSuccessful, bool a_bVersionConverted, bool a_bAbortedByUser, bool a_bAbortedByOtherCommand, Object a_tag)
        {
            m_bActionSuccessfull = a_bSuccessful;
            // The success result is stored before the flag is set, so it is already in place when
            // the waiting loop sees the flag.
            m_bActionCompleted = true;
        }

        private void setServerConnection()
        {
            m_bActionCompleted = false;
            CTV4ApplicationControlManager.applicationControlManager.beginShowServerDialog(new asyncCommunicationDelegate(actionCompletedCallback), null);
            waitForActionComplete();
            updateServerButton();
            updateConnectionButton();
            updateServerName();
        }
    }
}
