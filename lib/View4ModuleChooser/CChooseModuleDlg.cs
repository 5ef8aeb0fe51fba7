using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.View4ModuleChooser
{
    /// <summary>
    /// Lets the user choose an installed module, one of its versions and, on request, the language.
    /// </summary>
    public class CChooseModuleDlg : Window
    {
        private class CEntry
        {
            internal string m_strKey;
            internal int m_nNr;
            internal string m_strText;
            internal List<string> m_languages = new List<string>();
            internal List<CEntry> m_versions = new List<CEntry>();

            public override string ToString()
            {
                return m_strText;
            }
        }

        private ListBox m_ctrlModuleListBox = new ListBox { Height = 160, Margin = new Thickness(0, 0, 0, 5) };
        private ListBox m_ctrlVersionListBox = new ListBox { Height = 100, Margin = new Thickness(0, 0, 0, 5) };
        private ComboBox m_ctrlLanguageComboBox = new ComboBox { Margin = new Thickness(0, 0, 0, 5) };
        private TextBlock m_ctrlLanguageInfoTextBlock = new TextBlock { TextWrapping = TextWrapping.Wrap, FontStyle = FontStyles.Italic };
        private COKButton m_ctrlOKButton = new COKButton { Margin = new Thickness(0, 0, 5, 0) };
        private string m_strModuleKey;
        private List<int> m_versionNrsShow;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CChooseModuleDlg()
        {
            Width = 420;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ResizeMode = ResizeMode.NoResize;
            // Both are shown unless the caller turns them off.
            showLanguageSelection = true;
            showLanguageInfoFooter = true;
            foreach (CultureInfo tmpCulture in CWPFCommonLanguages.rm.getAvailableLanguages())
            {
                // Tag holds the three-letter code that OnClosing returns as language.
                m_ctrlLanguageComboBox.Items.Add(new ComboBoxItem { Content = tmpCulture.NativeName, Tag = tmpCulture.ThreeLetterISOLanguageName });
                // The current user interface language is preselected when it is listed.
                if (tmpCulture.ThreeLetterISOLanguageName == CWPFCommonLanguages.rm.getLanguage())
                {
                    m_ctrlLanguageComboBox.SelectedIndex = m_ctrlLanguageComboBox.Items.Count - 1;
                }
            }
            StackPanel tmpButtons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            tmpButtons.Children.Add(m_ctrlOKButton);
            tmpButtons.Children.Add(new CCancelButton());
            StackPanel tmpPanel = new StackPanel { Margin = new Thickness(10) };
            foreach (UIElement tmpElement in new UIElement[] { m_ctrlModuleListBox, m_ctrlVersionListBox, m_ctrlLanguageComboBox, m_ctrlLanguageInfoTextBlock, tmpButtons })
            {
                tmpPanel.Children.Add(tmpElement);
            }
            Content = tmpPanel;
            m_ctrlModuleListBox.SelectionChanged += (s, e) => fillVersions();
            m_ctrlVersionListBox.SelectionChanged += (s, e) => m_ctrlOKButton.IsEnabled = m_ctrlVersionListBox.SelectedItem != null;
            // Filled on Loaded so that moduleKey and versionNrsShow set after construction take
            // effect.
            Loaded += (s, e) => fillModules();
        }

        /// <summary>
        /// The chosen module's full key; set, a full or short key preselects that module.
        /// </summary>
        public string moduleKey
        {
            get { return m_strModuleKey; }
            set { m_strModuleKey = value; }
        }

        /// <summary>
        /// The chosen version number.
        /// </summary>
        public int version { get; private set; }

        /// <summary>
        /// The chosen language, a three-letter ISO code; null without language selection.
        /// </summary>
        public string language { get; private set; }

        /// <summary>
        /// Only these version numbers of the preselected module are offered.
        /// </summary>
        public List<int> versionNrsShow
        {
            set { m_versionNrsShow = value; }
        }

        public bool showLanguageSelection
        {
            set { m_ctrlLanguageComboBox.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool showLanguageInfoFooter
        {
            set { m_ctrlLanguageInfoTextBlock.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        private void fillModules()
        {
            foreach (string strKey in CSettingsManager.getInstalledModules())
            {
                // The full key, or a short key matched after the last "\\" of the full key.
                bool bPreselected = m_strModuleKey != null && (strKey == m_strModuleKey || strKey.EndsWith("\\" + m_strModuleKey));
                // With versionNrsShow set, only the preselected module is listed; without a
                // moduleKey, none is.
                if (m_versionNrsShow != null && !bPreselected)
                {
                    continue;
                }
                m_ctrlModuleListBox.Items.Add(readModule(strKey));
                // The preselected module is selected, otherwise the first one; with several
                // matches, the last wins. Each selection change refills the versions.
                if (bPreselected || m_ctrlModuleListBox.SelectedIndex < 0)
                {
                    m_ctrlModuleListBox.SelectedIndex = m_ctrlModuleListBox.Items.Count - 1;
                }
            }
            // Covers an empty version list, which raises no selection change.
            m_ctrlOKButton.IsEnabled = m_ctrlVersionListBox.SelectedItem != null;
        }

        private CEntry readModule(string a_strKey)
        {
            CTurboDataSet tmpData = new CTurboDataSet();
            tmpData.readXml(Path.Combine(CSettingsManager.getModuleDirectory(a_strKey, true), CSettingsManager.getModuleDatabaseName(a_strKey) + ".xml"));
            CTurboDataTable tmpModule = tmpData.getTable("Module");
            CEntry tmpEntry = new CEntry { m_strKey = a_strKey, m_strText = a_strKey };
            tmpEntry.m_languages.AddRange(tmpModule.getLanguageColumns("title_"));
            // Titles use the user interface language if the module has one in it, else the
            // module's default language.
            string strLanguage = tmpEntry.m_languages.Contains(CWPFCommonLanguages.rm.getLanguage()) ? CWPFCommonLanguages.rm.getLanguage() : tmpModule.getItem("defaultLanguage", 0);
            // The key must contain '\\'; the part before it is the family.
            string strFamily = a_strKey.Substring(0, a_strKey.IndexOf('\\'));
            tmpEntry.m_strText = CSettingsManager.getTranslatedFamilyName(strFamily, strLanguage) + " - " + tmpModule.getItem("title_" + strLanguage, 0);
            CTurboDataTable tmpVersions = tmpData.getTable("Version");
            tmpEntry.m_languages.Sort();
            for (int i = 0; tmpVersions != null && i < tmpVersions.rowCount; i++)
            {
                // Numbers are parsed invariantly, and only those in versionNrsShow are kept when
                // it is set.
                int nNr = int.Parse(tmpVersions.getItem("nr", i), CultureInfo.InvariantCulture);
                if (m_versionNrsShow == null || m_versionNrsShow.Contains(nNr))
                {
                    tmpEntry.m_versions.Add(new CEntry { m_strKey = a_strKey, m_nNr = nNr, m_strText = tmpVersions.getItem("name", i) });
                }
            }
            return tmpEntry;
        }

        private void fillVersions()
        {
            m_ctrlVersionListBox.Items.Clear();
            CEntry tmpModule = m_ctrlModuleListBox.SelectedItem as CEntry;
            if (tmpModule != null)
            {
                foreach (CEntry tmpVersion in tmpModule.m_versions)
                {
                    m_ctrlVersionListBox.Items.Add(tmpVersion);
                }
                // The last version is selected; with none, the index is -1 and OK stays disabled.
                m_ctrlVersionListBox.SelectedIndex = m_ctrlVersionListBox.Items.Count - 1;
                m_ctrlLanguageInfoTextBlock.Text = CWPFCommonLanguages.rm.getString("strModuleLanguages", string.Join(", ", tmpModule.m_languages));
            }
        }

        /// <summary>
        /// Takes the choice when the dialog is closed with OK.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            CEntry tmpVersion = m_ctrlVersionListBox.SelectedItem as CEntry;
            // Only OK with a version changes the results; on cancel moduleKey keeps the key set by
            // the caller, and version and language keep their values.
            if (DialogResult == true && tmpVersion != null)
            {
                m_strModuleKey = tmpVersion.m_strKey;
                version = tmpVersion.m_nNr;
                ComboBoxItem tmpLanguage = m_ctrlLanguageComboBox.SelectedItem as ComboBoxItem;
                // Null when the language selection is hidden, even though an item is selected.
                language = m_ctrlLanguageComboBox.Visibility == Visibility.Visible && tmpLanguage != null ? (string)tmpLanguage.Tag : null;
            }
            base.OnClosing(e);
        }
    }
}
