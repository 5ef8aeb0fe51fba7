/*
 * Keeps one application-wide language resource manager, loaded in the static constructor from the
 * language XML file in the configured language path. If settings give a default language, the same
 * language is also set on the common controls' manager, so both start in step.
 */
using System;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.BaseResourceManager;
using System.IO;
using IXRIRIO.TrovisView4SettingsManager;

namespace IXRIRIO.View4
{
    class CGUIResourceManager
    {
        static CWPFLanguageResourceManager m_resourceManager;

        const String LANGUAGE_DATABASE_NAME = "TrovisView4Language.xml";

        public static CWPFLanguageResourceManager resourceManager { get { return m_resourceManager; } }
        public static String language { get {return m_resourceManager.getLanguage();} }
         

        static CGUIResourceManager()
        {
             m_resourceManager = new CWPFLanguageResourceManager(Path.Combine(CSettingsManager.trovisViewLanguagePath, LANGUAGE_DATABASE_NAME));

            String defaultLang = CSettingsManager.languageDefault;
            // With no default configured, both managers keep whatever language they start with.
            if (defaultLang != null)
            {
                m_resourceManager.setLanguage(defaultLang);
                CWPFCommonLanguages.rm.setLanguage(defaultLang);
            }
        }
    
    }
}
