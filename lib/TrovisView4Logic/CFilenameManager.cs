using System;
using System.Globalization;
using System.IO;
using System.Text;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>
    /// The automatic project file name: a format with the placeholders %T (module key), %D (date
    /// yyyy-MMM-dd), %y, %m, %d and %nP (the n-th file name parameter), kept in the settings.
    /// </summary>
    public class CFilenameManager
    {
        /// <summary>
        /// Keys of the two values in the settings.
        /// </summary>
        const string FORMAT_KEY = "fileNameFormat";
        const string ENABLED_KEY = "fileNameEnabled";
        private CTV4ApplicationControlManager m_manager;

        internal CFilenameManager(CTV4ApplicationControlManager a_manager)
        {
            m_manager = a_manager;
        }

        /// <summary>The automatic file name is used.</summary>
        public bool isEnabled
        {
            // Anything but exactly "true", including a value never stored, reads as disabled.
            get { return CSettingsManager.getValue(ENABLED_KEY) == "true"; }
            set { CSettingsManager.setValue(ENABLED_KEY, value ? "true" : "false"); }
        }

        /// <summary>The stored format; "%T_%D" when none is stored.</summary>
        public string getFormatString()
        {
            // The default applies only when nothing is stored; after setFormatString(null) the
            // stored "" is returned and the file name becomes just ".tro".
            return CSettingsManager.getValue(FORMAT_KEY) ?? "%T_%D";
        }

        /// <summary>Stores the format.</summary>
        public void setFormatString(string a_strFormat)
        {
            CSettingsManager.setValue(FORMAT_KEY, a_strFormat ?? "");
        }

        /// <summary>When enabled, makes the project's file name from the stored format.</summary>
        public void updateFilename()
        {
            if (isEnabled)
            {
                // The extension is always appended, so the format itself must not contain it.
                m_manager.setFileName(getFilename(getFormatString()) + ".tro");
            }
        }

        /// <summary>The format with its placeholders replaced; unknown or incomplete ones stay as typed.</summary>
        public string getFilename(string a_strFormat)
        {
            StringBuilder tmpName = new StringBuilder();
            string strFormat = a_strFormat ?? "";
            DateTime tmpNow = DateTime.Now;
            for (int i = 0; i < strFormat.Length; i++)
            {
                // '\0' unless this character is a '%' with a character after it, so plain text and
                // a trailing '%' take the literal path below.
                char cNext = i + 1 < strFormat.Length && strFormat[i] == '%' ? strFormat[i + 1] : '\0';
                string strValue = null;
                // For one-letter placeholders nEnd is the letter's index; setting i to it lets the
                // loop's i++ step past it, e.g. "%T_x" continues at '_'.
                int nEnd = i + 1;
                if (cNext == 'T')
                {
                    strValue = m_manager.database == null ? "" : m_manager.database.moduleKey;
                }
                else if (cNext == 'D' || cNext == 'y' || cNext == 'm' || cNext == 'd')
                {
                    // Invariant culture, so the %D month abbreviation does not follow the user
                    // interface language.
                    strValue = tmpNow.ToString(cNext == 'D' ? "yyyy-MMM-dd" : cNext == 'y' ? "yyyy" : cNext == 'm' ? "MM" : "dd", CultureInfo.InvariantCulture);
                }
                else if (char.IsDigit(cNext))
                {
                    while (nEnd < strFormat.Length && char.IsDigit(strFormat[nEnd]))
                    {
                        nEnd++;
                    }
                    // Only digits closed by 'P' count: "%12P" asks for parameter 12 and its 'P' is
                    // skipped through nEnd. "%12" without 'P' yields null and the text is copied
                    // character by character.
                    strValue = nEnd < strFormat.Length && strFormat[nEnd] == 'P' ? getParameterValue(strFormat.Substring(i + 1, nEnd - i - 1)) : null;
                }
                if (strValue == null)
                {
                    tmpName.Append(strFormat[i]);
                    continue;
                }
                tmpName.Append(strValue);
                i = nEnd;
            }
            return tmpName.ToString();
        }

        private string getParameterValue(string a_strNumber)
        {
            int nIndex;
            IBaseParameter[] tmpParameters = m_manager.database == null ? new IBaseParameter[0] : m_manager.database.currentMainTable.fileNameParameters;
            // Digits only and 1-based. Out of range or too long for an int returns null, so the
            // placeholder stays as typed.
            if (!int.TryParse(a_strNumber, NumberStyles.None, CultureInfo.InvariantCulture, out nIndex) || nIndex < 1 || nIndex > tmpParameters.Length)
            {
                return null;
            }
            string strValue = tmpParameters[nIndex - 1].getProcessed();
            // Only parameter values are cleaned: each character not allowed in a file name becomes
            // '_', e.g. "A/B" becomes "A_B".
            foreach (char cInvalid in Path.GetInvalidFileNameChars())
            {
                strValue = strValue.Replace(cInvalid, '_');
            }
            return strValue;
        }
    }
}
