using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.BaseResourceManager;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// The saved message box answers of the program, kept in a file.
    /// </summary>
    public class CWPFMessageBoxProvider : CBaseMessageBoxProvider
    {
        /// <summary>
        /// Constructor: reads the answers in a_strFile; the message boxes use this provider from now on.
        /// </summary>
        public CWPFMessageBoxProvider(string a_strFile)
            : base(a_strFile)
        {
        }
    }

    /// <summary>
    /// One saved answer in the list of CAnsweredMessageBoxDlg.
    /// </summary>
    public class CAnsweredMessageBoxEntry
    {
        /// <summary>
        /// The key of the answer.
        /// </summary>
        public string strDescText { get; set; }

        /// <summary>
        /// The text shown for it.
        /// </summary>
        public string strDisplayText { get; set; }
    }

    /// <summary>
    /// Lists the saved message box answers and deletes them, so the boxes ask again.
    /// </summary>
    public class CAnsweredMessageBoxDlg : Window
    {
        private ObservableCollection<CAnsweredMessageBoxEntry> m_entries = new ObservableCollection<CAnsweredMessageBoxEntry>();
        private ListBox m_ctrlListBox = new ListBox { Width = 420, Height = 220, DisplayMemberPath = "strDisplayText" };
        private Button m_ctrlDeleteButton = CMessageBox.createButton(CWPFCommonLanguages.rm.getString("strDeleteAnswer"));
        private Button m_ctrlDeleteAllButton = CMessageBox.createButton(CWPFCommonLanguages.rm.getString("strDeleteAllAnswers"));

        /// <summary>
        /// Constructor.
        /// </summary>
        public CAnsweredMessageBoxDlg()
        {
            Title = CWPFCommonLanguages.rm.getString("strAnsweredMessageBoxes");
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            m_ctrlListBox.ItemsSource = m_entries;
            m_ctrlListBox.SelectionChanged += (s, e) => updateButtons();
            m_ctrlDeleteButton.Click += (s, e) =>
            {
                CAnsweredMessageBoxEntry entry = (CAnsweredMessageBoxEntry)m_ctrlListBox.SelectedItem;
                CBaseMessageBoxProvider.provider.deleteAnswer(entry.strDescText);
                m_entries.Remove(entry);
            };
            m_ctrlDeleteAllButton.Click += (s, e) =>
            {
                CBaseMessageBoxProvider.provider.deleteAnswer(null);
                m_entries.Clear();
                updateButtons();
            };
            Button closeButton = CMessageBox.createButton(CWPFCommonLanguages.rm.getString("strClose"));
            closeButton.Click += (s, e) => Close();
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
            buttons.Children.Add(m_ctrlDeleteButton);
            buttons.Children.Add(m_ctrlDeleteAllButton);
            buttons.Children.Add(closeButton);
            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(m_ctrlListBox);
            panel.Children.Add(buttons);
            Content = panel;
            updateButtons();
        }

        /// <summary>
        /// Fills the list.
        /// </summary>
        public void setAnsweredList(List<CAnsweredMessageBoxEntry> a_entries)
        {
            m_entries.Clear();
            foreach (CAnsweredMessageBoxEntry entry in a_entries)
            {
                m_entries.Add(entry);
            }
            updateButtons();
        }

        private void updateButtons()
        {
            m_ctrlDeleteButton.IsEnabled = m_ctrlListBox.SelectedItem != null;
            m_ctrlDeleteAllButton.IsEnabled = m_entries.Count > 0;
        }
    }
}
