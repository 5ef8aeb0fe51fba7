using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace IXRIRIO.BaseResourceManager
{
    /// <summary>
    /// Keeps the answers the user gave to message boxes that may be answered once for all, with
    /// the box's text in the language it was shown in. The answers live in one file; the last
    /// provider made is the one the message boxes use.
    /// </summary>
    public class CBaseMessageBoxProvider
    {
        private class CSavedAnswer
        {
            internal string m_strAnswer;
            internal Dictionary<string, string> m_descriptions = new Dictionary<string, string>();
        }

        private string m_strFile;
        private Dictionary<string, CSavedAnswer> m_answers = new Dictionary<string, CSavedAnswer>();

        /// <summary>
        /// The provider the message boxes use; null before one is made.
        /// </summary>
        public static CBaseMessageBoxProvider provider { get; private set; }

        /// <summary>
        /// Constructor: reads the answers kept in the file.
        /// </summary>
        public CBaseMessageBoxProvider(string a_strFile)
        {
            m_strFile = a_strFile;
            loadAnswers();
            provider = this;
        }

        /// <summary>
        /// Reads the answers from the file again.
        /// </summary>
        public void loadAnswers()
        {
            m_answers.Clear();
            if (File.Exists(m_strFile))
            {
                foreach (XElement tmpElement in XElement.Load(m_strFile).Elements("Answer"))
                {
                    CSavedAnswer tmpAnswer = new CSavedAnswer { m_strAnswer = (string)tmpElement.Attribute("answer") };
                    foreach (XElement tmpDesc in tmpElement.Elements("Description"))
                    {
                        tmpAnswer.m_descriptions[(string)tmpDesc.Attribute("language")] = tmpDesc.Value;
                    }
                    m_answers[(string)tmpElement.Attribute("key")] = tmpAnswer;
                }
            }
        }

        /// <summary>
        /// The keys of all saved answers.
        /// </summary>
        public IEnumerable<string> getAllSavedAnswers()
        {
            return m_answers.Keys.ToList();
        }

        /// <summary>
        /// The saved answer of a key, or null.
        /// </summary>
        public string getSavedAnswer(string a_strKey)
        {
            CSavedAnswer tmpAnswer;
            return m_answers.TryGetValue(a_strKey, out tmpAnswer) ? tmpAnswer.m_strAnswer : null;
        }

        /// <summary>
        /// The text of the box a saved answer belongs to, in a language; null when it was not
        /// shown in that language.
        /// </summary>
        public string getAnswerDescTranslation(string a_strKey, string a_strLanguage)
        {
            CSavedAnswer tmpAnswer;
            string strDesc = null;
            if (m_answers.TryGetValue(a_strKey, out tmpAnswer))
            {
                tmpAnswer.m_descriptions.TryGetValue(a_strLanguage, out strDesc);
            }
            return strDesc;
        }

        /// <summary>
        /// Saves the answer of a key with the box's text in the language it was shown in.
        /// </summary>
        public void saveAnswer(string a_strKey, string a_strAnswer, string a_strLanguage, string a_strDescription)
        {
            CSavedAnswer tmpAnswer = new CSavedAnswer { m_strAnswer = a_strAnswer };
            tmpAnswer.m_descriptions[a_strLanguage] = a_strDescription;
            m_answers[a_strKey] = tmpAnswer;
            save();
        }

        /// <summary>
        /// Deletes the saved answer of a key; with null, deletes all.
        /// </summary>
        public void deleteAnswer(string a_strKey)
        {
            if (a_strKey == null)
            {
                m_answers.Clear();
            }
            else
            {
                m_answers.Remove(a_strKey);
            }
            save();
        }

        private void save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(m_strFile)));
            new XElement("Answers", m_answers.Select(kv => new XElement("Answer",
                new XAttribute("key", kv.Key), new XAttribute("answer", kv.Value.m_strAnswer),
                kv.Value.m_descriptions.Select(d => new XElement("Description", new XAttribute("language", d.Key), d.Value))))).Save(m_strFile);
        }
    }
}
