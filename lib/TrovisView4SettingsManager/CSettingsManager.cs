using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace IXRIRIO.TrovisView4SettingsManager
{
    /// <summary>
    /// The program's paths and settings. The user's own settings are kept in one file under the
    /// user's application data; a setting the user has not made is taken from the settings file
    /// shipped in the installation folder.
    /// </summary>
    public static class CSettingsManager
    {
        const string SETTINGS_FILE_NAME = "View4Settings.xml";
        const string MODULES_FOLDER = "Modules";

        /// <summary>
        /// The installation folder: the folder of the program.
        /// </summary>
        public static string trovisViewInstallPath
        {
            get { return AppContext.BaseDirectory; }
        }

        /// <summary>
        /// The folder of the language database.
        /// </summary>
        public static string trovisViewLanguagePath
        {
            get { return Path.Combine(trovisViewInstallPath, "Language"); }
        }

        /// <summary>
        /// The file holding the user's settings.
        /// </summary>
        public static string userSettingsFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "IXRIRIO AG", "View4", SETTINGS_FILE_NAME); }
        }

        /// <summary>
        /// The language the program starts in, a three-letter ISO code; null for none.
        /// </summary>
        public static string languageDefault
        {
            get { return getValue("languageDefault"); }
            set { setValue("languageDefault", value); }
        }

        /// <summary>
        /// The folder of a module. With a_bLocalOverride a copy of the module in the user's local
        /// application data is taken instead, when there is one.
        /// </summary>
        public static string getModuleDirectory(string a_strModuleFullKey, bool a_bLocalOverride)
        {
            string strRelative = Path.Combine(a_strModuleFullKey.Split('\\'));
            if (a_bLocalOverride)
            {
                string strLocal = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "IXRIRIO AG", "View4", MODULES_FOLDER, strRelative);
                if (Directory.Exists(strLocal))
                {
                    return strLocal;
                }
            }
            return Path.Combine(trovisViewInstallPath, MODULES_FOLDER, strRelative);
        }

        /// <summary>
        /// The base name of the module's database files; also the name of its compiled assembly.
        /// </summary>
        public static string getModuleDatabaseName(string a_strModuleFullKey)
        {
            return a_strModuleFullKey.Replace('\\', '_').Replace(' ', '_');
        }

        /// <summary>
        /// The full keys of the installed modules: each folder Modules\family\module that holds
        /// its database XML.
        /// </summary>
        public static string[] getInstalledModules()
        {
            List<string> lstKeys = new List<string>();
            string strModules = Path.Combine(trovisViewInstallPath, MODULES_FOLDER);
            if (Directory.Exists(strModules))
            {
                foreach (string strFamily in Directory.GetDirectories(strModules).OrderBy(s => s))
                {
                    foreach (string strModule in Directory.GetDirectories(strFamily).OrderBy(s => s))
                    {
                        string strKey = Path.GetFileName(strFamily) + "\\" + Path.GetFileName(strModule);
                        if (File.Exists(Path.Combine(strModule, getModuleDatabaseName(strKey) + ".xml")))
                        {
                            lstKeys.Add(strKey);
                        }
                    }
                }
            }
            return lstKeys.ToArray();
        }

        /// <summary>
        /// The stored password hash of a user level; null when none is stored.
        /// </summary>
        public static string getUserLevelPassword(string a_strModuleFullKey, int a_nLevelId)
        {
            return getValue("password\\" + a_strModuleFullKey + "\\" + a_nLevelId);
        }

        /// <summary>
        /// Stores the password hash of a user level.
        /// </summary>
        public static void setUserLevelPassword(string a_strModuleFullKey, int a_nLevelId, string a_strHash)
        {
            setValue("password\\" + a_strModuleFullKey + "\\" + a_nLevelId, a_strHash);
        }

        /// <summary>
        /// The name of a module family in a language; the key itself when there is no translation.
        /// </summary>
        public static string getTranslatedFamilyName(string a_strFamilyKey, string a_strLanguage)
        {
            return getValue("family\\" + a_strFamilyKey + "\\" + a_strLanguage) ?? a_strFamilyKey;
        }

        /// <summary>
        /// A setting of the user, else the shipped one, else null.
        /// </summary>
        public static string getValue(string a_strKey)
        {
            return readSettings(userSettingsFile).GetValueOrDefault(a_strKey)
                ?? readSettings(Path.Combine(trovisViewInstallPath, SETTINGS_FILE_NAME)).GetValueOrDefault(a_strKey);
        }

        /// <summary>
        /// Stores a setting of the user; null removes it.
        /// </summary>
        public static void setValue(string a_strKey, string a_strValue)
        {
            Dictionary<string, string> dictSettings = readSettings(userSettingsFile);
            if (a_strValue == null)
            {
                dictSettings.Remove(a_strKey);
            }
            else
            {
                dictSettings[a_strKey] = a_strValue;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(userSettingsFile));
            new XElement("Settings", dictSettings.Select(kv => new XElement("Setting", new XElement("Key", kv.Key), new XElement("Value", kv.Value))))
                .Save(userSettingsFile);
        }

        private static Dictionary<string, string> readSettings(string a_strFile)
        {
            Dictionary<string, string> dictSettings = new Dictionary<string, string>();
            if (File.Exists(a_strFile))
            {
                foreach (XElement tmpSetting in XElement.Load(a_strFile).Elements("Setting"))
                {
                    dictSettings[(string)tmpSetting.Element("Key")] = (string)tmpSetting.Element("Value") ?? "";
                }
            }
            return dictSettings;
        }
    }
}
