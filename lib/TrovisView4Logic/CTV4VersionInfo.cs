using System;
using System.IO;
using System.Reflection;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>The versions of the program and of the loaded module.</summary>
    public class CTV4VersionInfo
    {
        internal CTV4VersionInfo(CTV4BaseDatabase a_database)
        {
            Assembly tmpEntry = Assembly.GetEntryAssembly();
            tv4Version = (tmpEntry == null ? null : tmpEntry.GetName().Version) ?? new Version(0, 0);
            tv4VersionText = tv4Version.ToString();
            if (a_database == null)
            {
                moduleVersionText = "";
                return;
            }
            moduleVersionText = a_database.versionTable.currentVersionName;
            string strOriginal = Path.GetFullPath(CSettingsManager.getModuleDirectory(a_database.moduleFullKey, false));
            string strUsed = a_database.m_strXmlFileName == null ? Path.GetFullPath(CSettingsManager.getModuleDirectory(a_database.moduleFullKey, true)) : Path.GetDirectoryName(a_database.m_strXmlFileName);
            isDatabaseModified = !string.Equals(strOriginal.TrimEnd(Path.DirectorySeparatorChar), strUsed.TrimEnd(Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The name of the module's current version.</summary>
        public string moduleVersionText { get; private set; }

        /// <summary>The module was taken from a local override folder, not from the installation.</summary>
        public bool isDatabaseModified { get; private set; }

        /// <summary>The version of the program.</summary>
        public Version tv4Version { get; private set; }

        /// <summary>The version of the program as text.</summary>
        public string tv4VersionText { get; private set; }
    }
}
