using System;
using System.IO;
using System.Linq;
using System.Threading;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TrovisView4SettingsManager;
using IXRIRIO.TurboDataSet;
using Xunit;

namespace IXRIRIO.View4.Tests
{
    public class CSettingsAndLanguageTests : IDisposable
    {
        private readonly CTestFolder m_folder = new CTestFolder();
        private readonly string m_strShipped = Path.Combine(CSettingsManager.trovisViewInstallPath, "View4Settings.xml");

        public void Dispose()
        {
            // The test writes this file into the install path, so it is removed here to keep it
            // from leaking into other tests.
            File.Delete(m_strShipped);
            m_folder.Dispose();
        }

        [Fact]
        public void theUsersSettingWinsOverTheShippedOneAndIsKeptInItsOwnFile()
        {
            File.WriteAllText(m_strShipped, "<Settings><Setting><Key>password\\F\\M\\1</Key><Value>AAAA</Value></Setting>"
                + "<Setting><Key>family\\F\\deu</Key><Value>Familie</Value></Setting></Settings>");
            Assert.Equal("AAAA", CSettingsManager.getUserLevelPassword("F\\M", 1));
            // Level 2 has no entry in the shipped file, so no password comes back.
            Assert.Null(CSettingsManager.getUserLevelPassword("F\\M", 2));

            CSettingsManager.setUserLevelPassword("F\\M", 1, "BBBB");
            CSettingsManager.languageDefault = "deu";
            Assert.Equal("BBBB", CSettingsManager.getUserLevelPassword("F\\M", 1));
            Assert.Equal("deu", CSettingsManager.languageDefault);
            Assert.StartsWith(m_folder.path, CSettingsManager.userSettingsFile);
            // The user's value lands in the user settings file, and the shipped file is left as
            // written.
            Assert.DoesNotContain("BBBB", File.ReadAllText(m_strShipped));

            Assert.Equal("Familie", CSettingsManager.getTranslatedFamilyName("F", "deu"));
            // With no "eng" entry, the family name itself is returned.
            Assert.Equal("F", CSettingsManager.getTranslatedFamilyName("F", "eng"));
        }

        [Fact]
        public void aModuleIsFoundInstalledAndALocalCopyOverridesItOnlyWhenAsked()
        {
            string strInstalled = CSettingsManager.getModuleDirectory("Fam\\Mod", false);
            Assert.Equal(Path.Combine(CSettingsManager.trovisViewInstallPath, "Modules", "Fam", "Mod"), strInstalled);
            // With no local copy yet, both flags resolve to the installed directory.
            Assert.Equal(strInstalled, CSettingsManager.getModuleDirectory("Fam\\Mod", true));

            string strLocal = Path.Combine(m_folder.path, "data", "IXRIRIO AG", "View4", "Modules", "Fam", "Mod");
            Directory.CreateDirectory(strLocal);
            Assert.Equal(strLocal, CSettingsManager.getModuleDirectory("Fam\\Mod", true));
            Assert.Equal(strInstalled, CSettingsManager.getModuleDirectory("Fam\\Mod", false));
            // "Fam\Mod" gives "Fam_Mod", with the backslash replaced by an underscore.
            Assert.Equal("Fam_Mod", CSettingsManager.getModuleDatabaseName("Fam\\Mod"));
        }

        [Fact]
        public void languageTextsFallBackAndUnknownTokensStayAsTheyAre()
        {
            string strFile = m_folder.file("lang.xml", "<Language>"
                + "<String><token>strYes</token><eng>Yes</eng><deu>Ja</deu></String>"
                + "<String><token>strOnlyEng</token><eng>Only {0}</eng><deu></deu></String></Language>");
            CBaseLanguageResourceManager tmpManager = new CBaseLanguageResourceManager(strFile);
            int nChanged = 0;
            tmpManager.languageChangedEvent += (s, e) => nChanged++;

            tmpManager.setLanguage("deu");
            Assert.Equal("deu", tmpManager.getLanguage());
            Assert.Equal(1, nChanged);
            Assert.Equal("Ja", tmpManager.getString("strYes"));
            // The empty "deu" text falls back to the "eng" text, and "x" then fills {0}.
            Assert.Equal("Only x", tmpManager.getString("strOnlyEng", "x"));
            // An unknown token is returned unchanged.
            Assert.Equal("strReloadXMLFile", tmpManager.getString("strReloadXMLFile"));
            Assert.Equal(new[] { "deu", "eng" }, tmpManager.getAvailableLanguages().Select(c => c.ThreeLetterISOLanguageName).OrderBy(s => s));
        }

        [Fact]
        public void anEmptyCellReadsAsEmptyText()
        {
            CTurboDataSet tmpDataSet = new CTurboDataSet();
            tmpDataSet.readXml(m_folder.file("t.xml", "<R><T><A>1</A><B>x</B></T><T><A>2</A></T></R>"));
            CTurboDataTable tmpTable = tmpDataSet.getTable("T");
            Assert.Equal(2, tmpTable.rowCount);
            // Row 1 has no B element, yet it reads as "" rather than null.
            Assert.Equal("", tmpTable.getItem("B", 1));
            Assert.Null(tmpDataSet.getTable("U"));
        }

        [Fact]
        public void savedMessageBoxAnswersAreKeptWithTheirTextPerLanguage()
        {
            string strFile = Path.Combine(m_folder.path, "answers.xml");
            new CBaseMessageBoxProvider(strFile).saveAnswer("strReloadXMLFile", "Button2", "deu", "Neu laden?");
            CBaseMessageBoxProvider tmpProvider = new CBaseMessageBoxProvider(strFile);
            // Constructing a provider makes it the static provider.
            Assert.Same(tmpProvider, CBaseMessageBoxProvider.provider);
            Assert.Equal("Button2", tmpProvider.getSavedAnswer("strReloadXMLFile"));
            Assert.Equal("Neu laden?", tmpProvider.getAnswerDescTranslation("strReloadXMLFile", "deu"));
            Assert.Null(tmpProvider.getAnswerDescTranslation("strReloadXMLFile", "eng"));
            // Passing null clears every answer, and the reload shows the change was written to the
            // file.
            tmpProvider.deleteAnswer(null);
            Assert.Empty(new CBaseMessageBoxProvider(strFile).getAllSavedAnswers());
        }

        /// <summary>
        /// post does nothing, so a queued call runs only when pumpInvokes is called on the target
        /// thread.
        /// </summary>
        private class CPolledWrapper : CInvokeWrapper
        {
            internal Thread m_thread = Thread.CurrentThread;
            protected override Thread targetThread { get { return m_thread; } }
            protected override void post(Action a_action) { }
        }

        [Fact]
        public void anInvokeFromAnotherThreadIsServedByThePollingThread()
        {
            CPolledWrapper tmpWrapper = new CPolledWrapper();
            Assert.False(tmpWrapper.isInvokeRequired);
            int nCaller = 0;
            // The worker blocks in invoke until this thread serves the call.
            Thread tmpWorker = new Thread(() => tmpWrapper.invoke(new MethodInvoker(() => nCaller = Thread.CurrentThread.ManagedThreadId)));
            tmpWorker.Start();
            while (tmpWorker.IsAlive)
            {
                // A fresh wrapper aimed at this same thread serves the call queued through
                // tmpWrapper.
                new CPolledWrapper().pumpInvokes();
                Thread.Sleep(10);
            }
            Assert.Equal(Thread.CurrentThread.ManagedThreadId, nCaller);
            // On the target thread itself, an exception from the delegate reaches the caller of
            // invoke.
            Assert.Throws<InvalidOperationException>(() => tmpWrapper.invoke(new MethodInvoker(() => { throw new InvalidOperationException(); })));
        }
    }
}
