using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.BaseResourceManager
{
    /// <summary>
    /// The texts of a language database: a DataSet XML file whose table "String" has a column
    /// "token" and one column per language, named by its three-letter ISO code.
    /// </summary>
    public class CBaseLanguageResourceManager
    {
        const string TABLE_NAME = "String";
        const string TOKEN_COLUMN = "token";

        private Dictionary<string, Dictionary<string, string>> m_texts = new Dictionary<string, Dictionary<string, string>>();
        private List<string> m_languages = new List<string>();
        private string m_strLanguage;

        /// <summary>
        /// Raised after the language was switched.
        /// </summary>
        public event EventHandler languageChangedEvent;

        /// <summary>
        /// Reads the language database. A missing file gives a manager without texts. The
        /// language is the user's, when the file has it, else the first of the file.
        /// </summary>
        public CBaseLanguageResourceManager(string a_strXmlFile)
        {
            if (File.Exists(a_strXmlFile))
            {
                CTurboDataSet tmpDataSet = new CTurboDataSet();
                tmpDataSet.readXml(a_strXmlFile);
                CTurboDataTable tmpTable = tmpDataSet.getTable(TABLE_NAME);
                if (tmpTable != null)
                {
                    m_languages.AddRange(tmpTable.getLanguageColumns(""));
                    for (int i = 0; i < tmpTable.rowCount; i++)
                    {
                        Dictionary<string, string> dictTexts = new Dictionary<string, string>();
                        foreach (string strIso in m_languages)
                        {
                            dictTexts[strIso] = tmpTable.getItem(strIso, i);
                        }
                        m_texts[tmpTable.getItem(TOKEN_COLUMN, i)] = dictTexts;
                    }
                }
            }
            string strUser = CultureInfo.CurrentUICulture.ThreeLetterISOLanguageName;
            m_strLanguage = m_languages.Contains(strUser) || m_languages.Count == 0 ? strUser : m_languages[0];
        }

        /// <summary>
        /// The text of a token in the current language. A text missing in that language is taken
        /// from the first language that has it; an unknown token is returned as it is.
        /// </summary>
        public string getString(string a_strToken)
        {
            return getStringInLanguage(a_strToken, m_strLanguage);
        }

        /// <summary>
        /// The text of a token in the given language (three-letter ISO code), with the fallback
        /// of getString.
        /// </summary>
        public string getStringInLanguage(string a_strToken, string a_strLanguage)
        {
            Dictionary<string, string> dictTexts;
            if (a_strToken == null || !m_texts.TryGetValue(a_strToken, out dictTexts))
            {
                return a_strToken;
            }
            string strText;
            if (dictTexts.TryGetValue(a_strLanguage, out strText) && strText != "")
            {
                return strText;
            }
            return dictTexts.Values.FirstOrDefault(s => s != "") ?? a_strToken;
        }

        /// <summary>
        /// The text of a token with the arguments put in place of {0}, {1}, ...
        /// </summary>
        public string getString(string a_strToken, params object[] a_args)
        {
            return string.Format(getString(a_strToken), a_args);
        }

        /// <summary>
        /// True when the database holds the token.
        /// </summary>
        public bool hasString(string a_strToken)
        {
            return a_strToken != null && m_texts.ContainsKey(a_strToken);
        }

        /// <summary>
        /// Switches the language, a three-letter ISO code.
        /// </summary>
        public void setLanguage(string a_strLanguage)
        {
            m_strLanguage = a_strLanguage;
            if (languageChangedEvent != null)
            {
                languageChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The current language, a three-letter ISO code.
        /// </summary>
        public string getLanguage()
        {
            return m_strLanguage;
        }

        /// <summary>
        /// The languages the database holds texts for.
        /// </summary>
        public IEnumerable<CultureInfo> getAvailableLanguages()
        {
            return m_languages.Select(s => CultureInfo.GetCultures(CultureTypes.NeutralCultures).First(c => c.ThreeLetterISOLanguageName == s)).ToList();
        }
    }
}
