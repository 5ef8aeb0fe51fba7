using System;
using System.Collections.Generic;
using System.IO;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>The documentation of a module, read from its Help table.</summary>
    public class CHelpFileManager
    {
        private CBaseDatabase m_database;

        /// <summary>Constructor: the entries are read in the database's current language.</summary>
        public CHelpFileManager(CBaseDatabase a_database)
        {
            m_database = a_database;
        }

        /// <summary>The entries in row order; local files are made absolute against the module folder.</summary>
        public List<CHelpEntry> getHelpEntries()
        {
            List<CHelpEntry> lstEntries = new List<CHelpEntry>();
            CTurboDataTable tmpTable = m_database.getModuleTable("Help");
            for (int i = 0; tmpTable != null && i < tmpTable.rowCount; i++)
            {
                string strPath = tmpTable.getItem("path", i);
                bool bHttp = strPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || strPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
                if (!bHttp)
                {
                    strPath = Path.GetFullPath(Path.Combine(CSettingsManager.getModuleDirectory(m_database.moduleFullKey, true), strPath));
                }
                lstEntries.Add(new CHelpEntry(m_database.getText(tmpTable, "name", i), strPath, bHttp));
            }
            return lstEntries;
        }
    }

    /// <summary>One documentation entry: a local file or a web link.</summary>
    public class CHelpEntry
    {
        /// <summary>Constructor.</summary>
        public CHelpEntry(string a_strName, string a_strPathOrUrl, bool a_bHttpLink)
        {
            name = a_strName;
            pathOrUrl = a_strPathOrUrl;
            isHttpLink = a_bHttpLink;
        }

        /// <summary>The menu text.</summary>
        public string name { get; private set; }

        /// <summary>The absolute file path or the URL.</summary>
        public string pathOrUrl { get; private set; }

        /// <summary>True for an http or https link.</summary>
        public bool isHttpLink { get; private set; }
    }
}
