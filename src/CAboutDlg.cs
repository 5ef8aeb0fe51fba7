/*
 * Fills the about window with version and environment details once it is built and translated. The
 * constructor runs each set-method in turn: the program version, the module version, the runtime
 * version and bitness, the graphics rendering tier, the beta assemblies list, and the source
 * revision. Several of these append to text that an earlier step wrote, so their order decides the
 * final text. The header, for example, gets the major version first and then a BETA or ALPHA
 * suffix. All version data comes from the application control manager, the loaded database and the
 * executing assembly's attributes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.PureBaseTools;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace IXRIRIO.View4
{
    /// <summary>
    /// Dialog for showing the about screen.
    /// </summary>
    public partial class CAboutDlg : Window
    {

        /// <summary>
        /// Constructor.
        /// </summary>
        public CAboutDlg()
        {
            InitializeComponent();

            // Translation runs before the set-methods, so their appended text is added to the
            // already translated strings.
            CGUIResourceManager.resourceManager.translateControl(this);

            setProgramVersion();
            setModuleVersion();
            setNetVersion();
            setRenderTier();
            setBetaAssembiesList();
            // This must stay after setProgramVersion, which assigns the program version text with
            // = and would otherwise wipe the appended revision.
            setSourceCodeRev();
        }


        private void setSourceCodeRev()
        {
            // Only the first SourceCodeRevisionAttribute is used. Without one, the version text is
            // left unchanged.
            Attribute[] tmpAttributes = Attribute.GetCustomAttributes(Assembly.GetExecutingAssembly(), typeof(SourceCodeRevisionAttribute));
            if (tmpAttributes.Length > 0)
            {
                SourceCodeRevisionAttribute tmpSourceCodeRevisionAttribute = (SourceCodeRevisionAttribute)tmpAttributes[0];
                m_ctrlProgramVersionTextBox.Text += " (" + tmpSourceCodeRevisionAttribute.sourceCodeRevInfo + ")";
            }
        }


        private void setBetaAssembiesList()
        {
            // This stays empty when the app domain is not beta and the alpha flag is off, so the
            // header then gets nothing appended.
            string tmpVersionString = "";

            if (BetaVersionAttribute.isBetaAppDomain())
            {
                m_ctrlBetaAssembliesTextBlock.Visibility = Visibility.Visible;
                m_ctrlBetaAssembliesListBox.Visibility = Visibility.Visible;

                tmpVersionString = " BETA";
                Assembly[] tmpAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach(Assembly tmpAssembly in tmpAssemblies)
                {
                    if(BetaVersionAttribute.isAssemblyBeta(tmpAssembly))
                    {
                        string tmpAssemblyString = tmpAssembly.ToString();

                        // The file path comes from cutting the first eight characters off the
                        // CodeBase string and turning forward slashes into backslashes. The date
                        // is added only when that path exists, so an assembly without a matching
                        // file is listed without a date.
                        string tmpPathName = tmpAssembly.CodeBase.Substring(8).Replace("/", @"\");
                        if (File.Exists(tmpPathName))
                        {
                            FileInfo tmpFileInfo = new FileInfo(tmpPathName);
                            DateTime tmpLastWrite = tmpFileInfo.LastWriteTime;
                            tmpAssemblyString += ", Date=" + tmpLastWrite.Date.ToShortDateString();
                        }
                        m_ctrlBetaAssembliesListBox.Items.Add(tmpAssemblyString);
                    }
                }
            }

            // This check comes after the beta check, so the ALPHA suffix replaces BETA when both
            // apply.
            if (CApplicationConfig.isAlphaVersion)
            {
                tmpVersionString = " ALPHA";
            }

            m_ctrlTVHeaderTextBlock.Text += tmpVersionString;


        }


        private void setRenderTier()
        {
            // The tier value sits in the high word of RenderCapability.Tier, so shifting by 16
            // gives 0, 1 or 2.
            int iCurrentRenderingTier = (RenderCapability.Tier >> 16);
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Avalon.Graphics");

            if (rk != null)
            {

                // GetValue should return null if the key is not present.
                object objValue = rk.GetValue("DisableHWAcceleration");

                // A nonzero DisableHWAcceleration value counts as tier 0, whatever the hardware
                // reports.
                if (objValue != null && (int)objValue != 0)
                {
                    // Override the rendering tier since user has chosen
                    // to forgo hardware acceleration.
                    iCurrentRenderingTier = 0;
                }

                rk.Close();
            }
            // Software-only rendering for the whole process also counts as tier 0.
            if (RenderOptions.ProcessRenderMode == System.Windows.Interop.RenderMode.SoftwareOnly)
            {
                iCurrentRenderingTier = 0;
            }

            // The colour marks the tier: red for 0, yellow for 1, light green for anything higher.
            if (iCurrentRenderingTier == 0)
            {
                this.m_ctrlRenderTierTextBox.Text = CGUIResourceManager.resourceManager.getString("strTier0Rendering");
                this.m_ctrlRenderTierTextBox.Background = System.Windows.Media.Brushes.Red;
            }
            else if (iCurrentRenderingTier == 1)
            {
                this.m_ctrlRenderTierTextBox.Text = CGUIResourceManager.resourceManager.getString("strTier1Rendering");
                this.m_ctrlRenderTierTextBox.Background = System.Windows.Media.Brushes.Yellow;
            }
            else
            {
                this.m_ctrlRenderTierTextBox.Text = CGUIResourceManager.resourceManager.getString("strTier2Rendering");
                this.m_ctrlRenderTierTextBox.Background = System.Windows.Media.Brushes.LightGreen;
            }
        }


        /// <summary>
        /// sets the .Net Framework version info.
        /// </summary>
        private void setNetVersion()
        {
            // IntPtr.Size is 4 or 8 bytes, which gives 32 or 64 Bit.
            m_ctrlNetVersionTextBox.Text = "v" + Environment.Version.ToString() + " (" + (IntPtr.Size * 8).ToString() + " Bit)";
        }


        private void setModuleVersion()
        {
            CTV4VersionInfo tmpTV4VersionInfo = CTV4ApplicationControlManager.applicationControlManager.getVersionInfo();

            m_ctrlModulVersionTextBox.Text = tmpTV4VersionInfo.moduleVersionText;

            // When the version info marks the database as modified, a translated note is appended.
            if (tmpTV4VersionInfo.isDatabaseModified)
            {
                m_ctrlModulVersionTextBox.Text += " " + CGUIResourceManager.resourceManager.getString("strNotOrgDatabase");
            }
        }


        private void setProgramVersion()
        {
            CTV4VersionInfo tmpVersionInfo = CTV4ApplicationControlManager.applicationControlManager.getVersionInfo();

            // A major version of 0 or less adds nothing to the header.
            if (tmpVersionInfo.tv4Version.Major > 0)
            {
                m_ctrlTVHeaderTextBlock.Text += " " + tmpVersionInfo.tv4Version.Major;
            }

            m_ctrlProgramVersionTextBox.Text = tmpVersionInfo.tv4VersionText;

            // The family key is the part of the module's full key before the first backslash. For
            // "A\B" it is "A".
            String tmpDatabaseFamilyResourceKey = CProgramm.database.moduleFullKey.Substring(0, CProgramm.database.moduleFullKey.IndexOf(@"\"));
            String tmpFamilyString = CGUIResourceManager.resourceManager.getString("strFor") + " " + CSettingsManager.getTranslatedFamilyName(tmpDatabaseFamilyResourceKey, CGUIResourceManager.language);

            m_ctrlFamilyTextBlock.Text = tmpFamilyString + " (" + CProgramm.database.moduleKey + ")";
        }


        private void m_ctrlHomePageIxririoHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // UseShellExecute makes the shell open the link's URI with the default handler.
            Process.Start(new ProcessStartInfo(m_ctrlHomePageIxririoHyperlink.NavigateUri.ToString()) { UseShellExecute = true });
        }

    }
}
