using System;
using System.IO;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// The base of the compiled module database: the model with the program's node, directory and
    /// parameter classes, the saved message box answers and the menu functions.
    /// </summary>
    public abstract class CTV4BaseDatabase : CBaseDatabase
    {
        internal string m_strXmlFileName;

        /// <summary>Constructor: the saved answers are kept beside the user's settings file.</summary>
        protected CTV4BaseDatabase()
        {
            messageBoxProvider = new CWPFMessageBoxProvider(Path.Combine(Path.GetDirectoryName(CSettingsManager.userSettingsFile), "MessageBoxAnswers.xml"));
        }

        /// <summary>True when the compiled database was loaded from the program's folder.</summary>
        public bool loadedFromMainPath { get; set; }

        /// <summary>Runs the function of the menu entry with that row index.</summary>
        public abstract void executeMenuFunction(int a_nIndex);

        /// <summary>Stores the path of the module XML and watches it for changes.</summary>
        public void setXMLFileName(string a_strPath)
        {
            m_strXmlFileName = Path.GetFullPath(a_strPath);
            watchXmlFile(m_strXmlFileName);
        }

        /// <inheritdoc/>
        protected override CDirectory createDirectory(int a_nId)
        {
            return new CTV4Directory();
        }

        /// <inheritdoc/>
        protected override CSeparator createSeparator()
        {
            return new CTV4Separator();
        }

        /// <inheritdoc/>
        protected override CValueParameter createValueParameter()
        {
            return new CTV4ValueParameter();
        }

        /// <inheritdoc/>
        protected override CStringParameter createStringParameter()
        {
            return new CTV4StringParameter();
        }

        /// <inheritdoc/>
        protected override CComboParameter createComboParameter()
        {
            return new CTV4ComboParameter();
        }

        /// <inheritdoc/>
        protected override CTreeNode createTreeNode()
        {
            return new CTV4TreeNode();
        }

        /// <inheritdoc/>
        protected override CDirectoryTreeNode createDirectoryTreeNode()
        {
            return new CTV4DirectoryTreeNode();
        }
    }
}
