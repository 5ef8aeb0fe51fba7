using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TroFileManager;
using Xunit;

namespace IXRIRIO.View4.Tests
{
    public class CDatabaseTests : IDisposable
    {
        // One row per line, "Table:column=value|column=value".
        private const string MODULE = @"Module:key=Valve|fullKey=Fam\Valve|name=Valve|title_eng=Valve|title_deu=Ventil|defaultLanguage=eng
Version:nr=1|name=1.0|compatible=2
Version:nr=2|name=2.0|compatible=1
Level:id=0|name_eng=User|name_deu=Benutzer
Level:id=1|name_eng=Service
Level:id=2|name_eng=Expert|versions=2
Node:id=1|kind=directory|name_eng=Root|name_deu=Wurzel
Node:id=2|parentId=1|kind=parameter|type=value|name_eng=Temp|unit=C|address=10|access=rw|min=0|max=1000|factor=0.1|step=0.5|decimals=1|default=200
Node:id=3|parentId=1|kind=parameter|type=combo|name_eng=Mode|address=11|access=rw|range=0;1|default=1
Node:id=4|parentId=1|kind=directory|name_eng=Service|minLevel=1
Node:id=5|parentId=4|kind=parameter|type=string|name_eng=Tag|address=12|access=rw|stringType=UTF8|maxBytes=5|editLevel=2
Node:id=6|parentId=4|kind=parameter|type=value|name_eng=Gain|address=13|access=r
Node:id=9|parentId=4|kind=parameter|type=string|name_eng=Code|charRange=48-57;65-90|maxBytes=4
Node:id=10|parentId=4|kind=parameter|type=string|name_eng=Wide|stringType=UTF16|maxBytes=4
Node:id=7|parentId=1|kind=separator|name_eng=Group|editable=true
Node:id=8|parentId=1|kind=parameter|type=value|name_eng=New|versions=2|default=5
Node:id=11|parentId=1|kind=parameter|type=combo|name_eng=Pump|toggle=true
Node:id=12|parentId=4|kind=parameter|type=string|name_eng=Note|versions=2|minLevel=2
Node:id=12|parentId=4|kind=parameter|type=value|name_eng=Note|versions=1|minLevel=2|default=3
Entry:key=3|value=0|name_eng=Off|name_deu=Aus|icon=0
Entry:key=3|value=1|name_eng=On|name_deu=Ein|icon=1
Entry:key=3|value=2|name_eng=Auto
Entry:key=11|value=0|name_eng=Stop
Entry:key=11|value=1|name_eng=Run
Dependency:nodeId=6|name=READ|parameterId=3|values=1
Dependency:nodeId=5|name=WRITE|parameterId=2|values=200
Dependency:nodeId=4|name=READ|parameterId=2|values=100;200
Main:addressParameterId=3|addressInfobar=true|fileNameParameterIds=5;2
Icon:index=1|file=on.png
Protocol:name=P1|port=COM1
Protocol:name=P2|hidden=true|current=true
Menu:name=Reset|minLevel=1
Menu:name=Sep|separator=true
Menu:name=Tool|button=true|versions=1";

        private sealed class CTestDatabase : CBaseDatabase
        {
            private readonly string m_strXml;

            public CTestDatabase(string a_strModule)
            {
                // Each line becomes <Table><column>value</column>...</Table>. Trim removes the
                // '\r' of CRLF lines. Values are inserted unescaped, so they must not contain '|',
                // '=', '<' or '&'.
                m_strXml = "<Db>" + string.Concat(a_strModule.Split('\n').Select(l => l.Trim()).Select(l => "<" + l.Split(':')[0] + ">"
                    + string.Concat(l.Substring(l.IndexOf(':') + 1).Split('|').Select(c => c.Split('=')).Select(c => "<" + c[0] + ">" + c[1] + "</" + c[0] + ">"))
                    + "</" + l.Split(':')[0] + ">")) + "</Db>";
                // The module is loaded at construction, so the shared field is ready for every
                // test.
                init();
            }

            public override void init()
            {
                loadModule(m_strXml);
            }

            public void watch(string a_strPath)
            {
                watchXmlFile(a_strPath);
            }
        }

        /// <summary>
        /// targetThread is never started and so is never the calling thread, which makes every
        /// event get posted. post only counts and never runs the action, so handlers stay silent.
        /// </summary>
        private sealed class CForeignThreadWrapper : CInvokeWrapper
        {
            public int m_nPosted;
            private readonly Thread m_thread = new Thread(() => { });

            protected override Thread targetThread
            {
                get { return m_thread; }
            }

            protected override void post(Action a_action)
            {
                m_nPosted++;
            }
        }

        private readonly CTestFolder m_folder = new CTestFolder();
        private readonly CTestDatabase m_db = new CTestDatabase(MODULE);

        public void Dispose()
        {
            m_folder.Dispose();
        }

        private T p<T>(int a_nId) where T : CBaseParameter
        {
            return (T)m_db.currentTreeTable.getParameter(a_nId);
        }

        private CTreeNode node(int a_nId)
        {
            return m_db.currentTreeTable.getNode(a_nId);
        }

        [Fact]
        public void valuesAreRoundedToStepAndDecimalsAndHeldInTheirLimits()
        {
            CValueParameter tmpTemp = p<CValueParameter>(2);
            int nChanges = 0;
            tmpTemp.parameterValueChangedEvent += (s, e) => nChanges++;
            // Raw 200 with factor 0.1 shows as "20.0". The limits 0 and 1000 become "0.0 ...
            // 100.0", and raw 33 shows as "3.3".
            Assert.Equal("20.0", tmpTemp.getProcessed());
            Assert.Equal("0.0 ... 100.0", tmpTemp.getProcessedRangeString());
            Assert.Equal("3.3", tmpTemp.getProcessedFromRaw("33"));
            CultureInfo tmpCulture = CultureInfo.CurrentCulture;
            // Under de-DE, "r" formats 20.25 as "20,25". Read as 20.25, times 0.1 gives 2.025,
            // which rounds to step 0.5 and shows as "2.0".
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // CEditValueDlg passes the limits in the user's number format.
                Assert.Equal("2.0", tmpTemp.getProcessedFromRaw(20.25.ToString("r")));
            }
            finally
            {
                CultureInfo.CurrentCulture = tmpCulture;
            }

            // 12.25 sits halfway between steps and goes up to 12.5, which is raw 125. A hand entry
            // sets the source to HAND.
            tmpTemp.setProcessed("12.25");
            Assert.Equal("125", tmpTemp.getInvariantValue());
            Assert.Equal(TParameterDataSource.PARAMETER_DATA_HAND, tmpTemp.parameterSource);
            Assert.False(tmpTemp.upperLimitFlag || tmpTemp.lowerLimitFlag);
            // Entries outside the limits are clamped and raise the matching limit flag. The
            // clamped node does not count as invalid.
            tmpTemp.setProcessed("150");
            Assert.Equal("100.0", tmpTemp.getProcessed());
            Assert.True(tmpTemp.upperLimitFlag);
            tmpTemp.setProcessed("-3");
            Assert.Equal("0", tmpTemp.getInvariantValue());
            Assert.True(tmpTemp.lowerLimitFlag);
            Assert.False(node(2).isInvalid);
            // A device value is not clamped: raw 1200 shows as 120.0 and marks the node invalid.
            tmpTemp.setInvariantValue("1200", TParameterDataSource.PARAMETER_DATA_DEVICE);
            Assert.Equal("120.0", tmpTemp.getProcessed());
            Assert.True(node(2).isInvalid);
            // Each of the four sets raised the event exactly once.
            Assert.Equal(4, nChanges);

            // Node 8 has no min or max, so there is no range text, no flag and no invalid mark.
            CValueParameter tmpUnlimited = p<CValueParameter>(8);
            tmpUnlimited.setProcessed("1e9");
            Assert.Equal("", tmpUnlimited.getProcessedRangeString());
            Assert.False(tmpUnlimited.upperLimitFlag || node(8).isInvalid);
        }

        [Fact]
        public void stringsKeepTheirByteLimitInTheirEncodingAndOnlyAllowedAsciiCharacters()
        {
            CStringParameter tmpUtf8 = p<CStringParameter>(5), tmpAscii = p<CStringParameter>(9), tmpUtf16 = p<CStringParameter>(10);
            // UTF-8 with a 5-byte limit: "abcd" plus 'é' needs 6 bytes, so 'é' is dropped whole,
            // while "ab€" fills exactly 5. UTF-16 with a 4-byte limit: the surrogate pair would
            // make 6, so it is dropped rather than split.
            tmpUtf8.setProcessed("abcd\u00e9");
            Assert.Equal("abcd", tmpUtf8.getProcessed());
            tmpUtf8.setProcessed("ab\u20ac");
            Assert.Equal("ab\u20ac", tmpUtf8.getProcessed());
            tmpUtf16.setProcessed("a\U0001F600");
            Assert.Equal("a", tmpUtf16.getProcessed());
            Assert.True(tmpAscii.isCharInRange('Z'));
            Assert.False(tmpAscii.isCharInRange('a'));
            // The disallowed 'a' is removed, and of "1B2C3" only the first 4 bytes fit.
            tmpAscii.setProcessed("a1B2C3");
            Assert.Equal("1B2C", tmpAscii.getProcessed());
        }

        [Fact]
        public void combosShowTheCurrentEntryFilterByRangeAndToggle()
        {
            CComboParameter tmpMode = p<CComboParameter>(3), tmpPump = p<CComboParameter>(11);
            IBaseUserTable tmpTable = tmpMode.getLinkedTable();
            Assert.Equal("On", tmpMode.getProcessed());
            Assert.Equal(1, tmpMode.iconIndex);
            // The range "0;1" blanks the third entry's name but keeps its slot, so indexes still
            // match the entries. Entries without an icon report -1.
            Assert.Equal(new[] { "Off", "On", "" }, tmpTable.getCurrentNameColumn(3, tmpMode.getValueColumn(), tmpMode.getNameColumn(), tmpMode.rangeString));
            Assert.Equal(new[] { 0, 1, -1 }, tmpTable.getAllIcons(3));

            // A name outside the range is still accepted, but it marks the node invalid.
            tmpMode.setProcessed("Auto");
            Assert.Equal(2, tmpMode.doubleValue);
            Assert.True(node(3).isInvalid);
            // A value with no entry shows as the raw number and has no icon.
            tmpMode.setProcessed("7");
            Assert.Equal("7", tmpMode.getProcessed());
            Assert.Equal(-1, tmpMode.iconIndex);
            tmpMode.setProcessed("Off");
            Assert.False(node(3).isInvalid);

            // The main window's toggle: the last entry whose name differs from the shown one.
            Assert.True(tmpPump.isToggle);
            // Pump has no default, so it starts at value 0, "Stop".
            Assert.Equal("Stop", tmpPump.getProcessed());
            string[] tmpNames = tmpTable.getCurrentNameColumn(11, "value", "name", tmpPump.rangeString);
            int nIndex = Array.FindLastIndex(tmpNames, s => s != tmpPump.getProcessed());
            tmpPump.doubleValue = tmpTable.getValueForIndex(11, "value", nIndex);
            Assert.Equal("Run", tmpPump.getProcessed());
            Assert.Equal(TParameterDataSource.PARAMETER_DATA_HAND, tmpPump.parameterSource);
        }

        [Fact]
        public void theUserLevelDecidesVisibilityLocksAndMenusAndIsAnnounced()
        {
            int nLevel = 0, nTree = 0, nDir = 0;
            m_db.userLevelChangedEvent += (s, e) => nLevel++;
            m_db.currentTreeTable.rootNode.treeFlagsChangedEvent += (s, e) => nTree++;
            m_db.currentTreeTable.rootNode.treeItemDirectory.directoryFlagsChangedEvent += (s, e) => nDir++;
            // At level 0, node 4 (minLevel=1) hides its child 5. Node 5's editLevel=2 also locks
            // it.
            Assert.False(node(4).isItemVisible);
            Assert.False(node(5).isItemVisible);
            Assert.True(node(5).isItemLocked);
            Assert.False(m_db.currentMenuTable.isVisible(0));

            m_db.userLevel = 2;
            // Setting the same level again raises nothing, so each counter stays at 1.
            m_db.userLevel = 2;
            Assert.True(node(5).isItemVisible);
            Assert.False(node(5).isItemLocked);
            Assert.Equal(new[] { 1, 1, 1 }, new[] { nLevel, nTree, nDir });
            Assert.True(m_db.currentMenuTable.isVisible(0) && m_db.currentMenuTable.isSeparator(1));
            // The "Tool" menu exists only in version 1.
            Assert.False(m_db.currentMenuTable.isVisible(2));

            CForeignThreadWrapper tmpWrapper = new CForeignThreadWrapper();
            // With a wrapper for another thread, the level, tree and directory events are posted
            // (3) and not raised, so nLevel stays 1.
            m_db.invokeObject = tmpWrapper;
            m_db.userLevel = 1;
            Assert.Equal(1, nLevel);
            Assert.Equal(3, tmpWrapper.m_nPosted);
        }

        [Fact]
        public void readAndWriteFollowAccessAndDependencies()
        {
            CTreeTable tmpTree = m_db.currentTreeTable;
            int nGain = 0, nRoot = 0;
            node(6).treeFlagsChangedEvent += (s, e) => nGain++;
            tmpTree.rootNode.treeFlagsChangedEvent += (s, e) => nRoot++;
            Assert.True(node(6).isItemReadable);
            // Node 6 is read-only. Node 8 has no address, so it is not readable.
            Assert.False(node(6).isItemWriteable || node(8).isItemReadable);
            Assert.True(node(5).isItemWriteable && node(4).isItemReadable);

            // Gain needs Mode=1. The change raises one flags event on node 6 and one on the root.
            p<CComboParameter>(3).doubleValue = 0;
            Assert.False(node(6).isItemReadable);
            Assert.Equal(new[] { 1, 1 }, new[] { nGain, nRoot });
            // Raw 300 fails node 5's WRITE dependency (200) and node 4's READ dependency
            // (100;200). The root stays readable.
            p<CValueParameter>(2).setProcessed("30");
            Assert.False(node(5).isItemWriteable || node(4).isItemReadable);
            Assert.True(node(5).isItemReadable && tmpTree.rootNode.isItemReadable);

            // DRF_DIRECTORY also collects the dependencies of the nodes below, here on 2 and then
            // 3. The root alone has none.
            Assert.Equal(new IBaseParameter[] { p<CValueParameter>(2), p<CComboParameter>(3) }, tmpTree.getDependentParameters("READ", 1, TDependencyResolveFlags.DRF_DIRECTORY));
            Assert.Empty(tmpTree.getDependentParameters("READ", 1, TDependencyResolveFlags.DRF_NONE));
            Assert.Equal(new IBaseParameter[] { p<CValueParameter>(2) }, tmpTree.getDependentParameters("WRITE", 4, TDependencyResolveFlags.DRF_DIRECTORY));
        }

        [Fact]
        public void aVersionSwitchBuildsFreshTablesAndAConversionCarriesTheValues()
        {
            Assert.Equal("2.0", m_db.versionTable.currentVersionName);
            Assert.True(m_db.versionTable.isVersionCompatible(0));
            Assert.False(m_db.versionTable.isVersionCompatible(1));
            // Level 2 exists only in version 2, which the level update after the conversion relies
            // on.
            m_db.userLevel = 2;
            p<CValueParameter>(2).setProcessed("30");
            p<CStringParameter>(5).setInvariantValue("xy", TParameterDataSource.PARAMETER_DATA_DEVICE);
            p<CStringParameter>(12).setProcessed("abc");
            CTreeNode tmpOld = node(2);

            bool bReset, bUpdated, bChanged;
            // Node 12 turns from string into value in version 1, so it takes that version's
            // default 3 and not "abc". Node 8 disappears. Temp and Tag keep their values, and Tag
            // keeps its DEVICE source.
            m_db.convertVersion(1, out bReset, out bUpdated, out bChanged);
            Assert.Equal(new[] { true, true, true }, new[] { bReset, bUpdated, bChanged });
            Assert.Equal("3", p<CValueParameter>(12).getInvariantValue());
            Assert.Equal(1, m_db.versionTable.currentVersionNr);
            Assert.NotSame(tmpOld, node(2));
            Assert.Null(node(8));
            Assert.Equal("30.0", p<CValueParameter>(2).getProcessed());
            Assert.Equal(TParameterDataSource.PARAMETER_DATA_DEVICE, p<CStringParameter>(5).parameterSource);
            Assert.Equal("xy", p<CStringParameter>(5).getProcessed());
            m_db.versionTable.updateUserLevelInNewVersion();
            Assert.Equal(1, m_db.userLevel);

            // Unlike convertVersion, setVersion builds the tables with defaults and source NONE.
            m_db.setVersion(2);
            Assert.Equal("20.0", p<CValueParameter>(2).getProcessed());
            Assert.Equal(TParameterDataSource.PARAMETER_DATA_NONE, p<CValueParameter>(2).parameterSource);
            Assert.NotNull(node(8));
        }

        [Fact]
        public void loadDefaultsResetsEveryParameter()
        {
            p<CValueParameter>(2).setProcessed("30");
            p<CComboParameter>(3).doubleValue = 0;
            p<CStringParameter>(5).setProcessed("abc");
            m_db.loadDefaults();
            // The defaults are 200 and 1, and a string without a default becomes "".
            Assert.Equal(new[] { "200", "1", "" }, new[] { 2, 3, 5 }.Select(n => m_db.currentTreeTable.getParameter(n).getInvariantValue()));
            Assert.All(m_db.currentTreeTable.parameters, x => Assert.Equal(TParameterDataSource.PARAMETER_DATA_NONE, x.parameterSource));
        }

        [Fact]
        public void theLanguageSwitchesTextsAndFallsBack()
        {
            int nChanged = 0;
            m_db.languageChangedEvent += (s, e) => nChanged++;
            m_db.language = "deu";
            Assert.Equal("Ventil", m_db.applicationTitle);
            Assert.Equal("Wurzel", m_db.currentTreeTable.rootNode.treeItemDirectory.name);
            // Levels without a German name fall back to the English one.
            Assert.Equal(new[] { "Benutzer", "Service", "Expert" }, m_db.currentLevelTable.names);
            Assert.Equal("Ein", p<CComboParameter>(3).getProcessed());
            // Entry names are parsed in the current language.
            p<CComboParameter>(3).setProcessed("Aus");
            Assert.Equal(0, p<CComboParameter>(3).doubleValue);

            CSeparator tmpSeparator = (CSeparator)node(7).treeItemSeparator;
            // The editable separator keeps an empty name until the language changes.
            tmpSeparator.currentLanguageName = "";
            Assert.Equal("", tmpSeparator.currentLanguageName);
            // An unknown language falls back to the module's default "eng". The separator then
            // shows its module name again, and the event fired twice in all.
            m_db.language = "fra";
            Assert.Equal("eng", m_db.language);
            Assert.Equal("Group", tmpSeparator.currentLanguageName);
            Assert.Equal(2, nChanged);
        }

        [Fact]
        public void aParameterFileKeepsValuesAndProjectDataForItsModuleOnly()
        {
            string strFile = Path.Combine(m_folder.path, "a.tro");
            p<CValueParameter>(2).setProcessed("30");
            p<CStringParameter>(5).setProcessed("hi");
            CTroProjectData tmpData = new CTroProjectData { projectName = "P", author = "A", consistentDataSet = true, creationTime = new DateTime(2020, 1, 2, 3, 4, 5) };
            CTroFile.write(strFile, m_db, m_db.currentTreeTable.rootNode, tmpData);

            // This reads into a second instance of the same module.
            CTestDatabase tmpOther = new CTestDatabase(MODULE);
            CTroProjectData tmpRead = CTroFile.read(strFile, tmpOther);
            Assert.Equal("30.0", ((CValueParameter)tmpOther.currentTreeTable.getParameter(2)).getProcessed());
            Assert.Equal("hi", tmpOther.currentTreeTable.getParameter(5).getProcessed());
            Assert.Equal(TParameterDataSource.PARAMETER_DATA_FILE, tmpOther.currentTreeTable.getParameter(5).parameterSource);
            Assert.Equal(new object[] { "P", "A", true, tmpData.creationTime }, new object[] { tmpRead.projectName, tmpRead.author, tmpRead.consistentDataSet, tmpRead.creationTime });
            string strKey;
            int nVersion;
            CTroFile.readHeader(strFile, out strKey, out nVersion);
            Assert.Equal(new object[] { "Fam\\Valve", 2 }, new object[] { strKey, nVersion });

            // A file from another module is refused, and the message names both keys.
            CTroFile.write(strFile, new CTestDatabase(MODULE.Replace("Fam\\Valve", "Fam\\Other")), m_db.currentTreeTable.rootNode, tmpData);
            Exception tmpError = Assert.Throws<InvalidDataException>(() => CTroFile.read(strFile, m_db));
            Assert.Contains("Fam\\Other", tmpError.Message);
            Assert.Contains("Fam\\Valve", tmpError.Message);

            // The unknown ID 99 is skipped. Raw 40 shows as "4.0".
            File.WriteAllText(strFile, "<TroFile moduleFullKey=\"Fam\\Valve\" version=\"2\"><Parameter id=\"99\">1</Parameter><Parameter id=\"2\">40</Parameter></TroFile>");
            CTroFile.read(strFile, m_db);
            Assert.Equal("4.0", p<CValueParameter>(2).getProcessed());
            File.WriteAllText(strFile, "<TroFile moduleFullKey=\"Fam\\Valve\" version=\"2\"><Parameter id=\"2\">abc</Parameter></TroFile>");
            Assert.Throws<InvalidDataException>(() => CTroFile.read(strFile, m_db));
            // A truncated header is also reported as InvalidDataException.
            File.WriteAllText(strFile, "<TroFile moduleFullKey=\"Fam\\Valve\" vers");
            Assert.Throws<InvalidDataException>(() => CTroFile.readHeader(strFile, out strKey, out nVersion));
        }

        [Fact]
        public void aDamagedFileIsFoundInItsOwnVersionBeforeAnyValueIsSet()
        {
            // The file is for version 2 and holds node 8, which version 1 lacks, plus "4,25",
            // which is not an invariant number. After the failure, neither the values nor the
            // version may change.
            string strFile = m_folder.file("d.tro", "<TroFile moduleFullKey=\"Fam\\Valve\" version=\"2\"><Parameter id=\"2\">300</Parameter><Parameter id=\"8\">4,25</Parameter></TroFile>");
            m_db.setVersion(1);
            string[] tmpValues = m_db.currentTreeTable.parameters.Select(x => x.getInvariantValue()).ToArray();
            Assert.Throws<InvalidDataException>(() => CTroFile.read(strFile, m_db, true));
            Assert.Equal(tmpValues, m_db.currentTreeTable.parameters.Select(x => x.getInvariantValue()));
            Assert.Equal(1, m_db.versionTable.currentVersionNr);
        }

        [Fact]
        public void theExportNestsTheVisibleDirectoriesWithShownValues()
        {
            string strFile = Path.Combine(m_folder.path, "e.xml");
            CTroFile.exportXml(strFile, m_db, m_db.currentTreeTable.rootNode);
            XElement tmpRoot = XElement.Load(strFile);
            Assert.Equal("Fam\\Valve|2.0", (string)tmpRoot.Attribute("module") + "|" + (string)tmpRoot.Attribute("version"));
            XElement tmpDir = tmpRoot.Element("Directory");
            Assert.Equal("Root", (string)tmpDir.Attribute("name"));
            // Only items visible at level 0 are exported: Service is hidden and the separator is
            // left out. A parameter without a unit gets an empty unit attribute.
            Assert.Equal(new[] { "Temp=20.0 C", "Mode=On ", "New=5 ", "Pump=Stop " },
                tmpDir.Elements("Parameter").Select(e => e.Attribute("name").Value + "=" + e.Attribute("value").Value + " " + e.Attribute("unit").Value));
            Assert.Empty(tmpDir.Elements("Directory"));

            m_db.userLevel = 1;
            CTroFile.exportXml(strFile, m_db, m_db.currentTreeTable.rootNode);
            XElement tmpService = XElement.Load(strFile).Element("Directory").Element("Directory");
            Assert.Equal("Service", (string)tmpService.Attribute("name"));
            // At level 1 Service shows 5, 6, 9 and 10. Node 12 needs level 2.
            Assert.Equal(4, tmpService.Elements("Parameter").Count());
        }

        [Fact]
        public void aChangeOfTheWatchedModuleFileIsReported()
        {
            string strFile = m_folder.file("m.xml", "a");
            using (ManualResetEvent tmpChanged = new ManualResetEvent(false))
            {
                // The event comes from the watcher's thread, so the test waits on a signal with a
                // 5 s limit.
                m_db.xmlFileChangedEvent += (s, e) => tmpChanged.Set();
                m_db.watch(strFile);
                File.AppendAllText(strFile, "b");
                Assert.True(tmpChanged.WaitOne(5000));
            }
        }
    }
}
