using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using IXRIRIO.BaseResourceManager;
using IXRIRIO.CoreObjects;
using IXRIRIO.PureBaseTools;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// The model of one module: identity, texts, user levels, versions and the tables of the current
    /// version, read from the module XML.
    /// </summary>
    public abstract class CBaseDatabase
    {
        private CTurboDataSet m_data;
        private Dictionary<string, string> m_titles;
        private List<string> m_languages = new List<string>();
        private string m_strLanguage;
        private int m_nUserLevel;
        private IBaseSdcTable[] m_protocols;
        private int m_nStartProtocol;
        private Dictionary<int, string> m_icons = new Dictionary<int, string>();
        private FileSystemWatcher m_watcher;

        /// <summary>Raised after the language was switched.</summary>
        public event EventHandler languageChangedEvent;

        /// <summary>Raised after the user level changed.</summary>
        public event EventHandler userLevelChangedEvent;

        /// <summary>Raised, from the watcher thread, when the watched module XML changes on disk.</summary>
        public event EventHandler xmlFileChangedEvent;

        /// <summary>Builds the module; the generated class calls loadModule here.</summary>
        public abstract void init();

        /// <summary>The module title in the current language.</summary>
        public string applicationTitle
        {
            get { return getText(m_titles); }
        }

        /// <summary>The short module key.</summary>
        public string moduleKey { get; private set; }

        /// <summary>The key "Family\Module".</summary>
        public string moduleFullKey { get; private set; }

        /// <summary>The base name of the module's files.</summary>
        public string moduleName { get; private set; }

        /// <summary>The language whose texts stand in for missing ones.</summary>
        public string defaultLanguage { get; private set; }

        /// <summary>The text language; a language the module lacks gives the default language.</summary>
        public string language
        {
            get { return m_strLanguage; }
            set
            {
                m_strLanguage = isLanguageAvailable(value) ? value : defaultLanguage;
                raiseEvent(languageChangedEvent, this, EventArgs.Empty);
            }
        }

        /// <summary>The current user level id.</summary>
        public int userLevel
        {
            get { return m_nUserLevel; }
            set
            {
                if (value == m_nUserLevel)
                {
                    return;
                }
                m_nUserLevel = value;
                raiseEvent(userLevelChangedEvent, this, EventArgs.Empty);
                currentTreeTable.m_root.onTreeFlagsChanged();
                ((CDirectory)currentTreeTable.m_root.treeItemDirectory).onDirectoryFlagsChanged();
            }
        }

        /// <summary>Marshals the events to the user interface thread; null raises them directly.</summary>
        public CInvokeWrapper invokeObject { get; set; }

        /// <summary>The provider of the saved message box answers.</summary>
        public CBaseMessageBoxProvider messageBoxProvider { get; protected set; }

        /// <summary>The tree of the current version.</summary>
        public CTreeTable currentTreeTable { get; private set; }

        /// <summary>The main table of the current version.</summary>
        public CMainTable currentMainTable { get; private set; }

        /// <summary>The module menu entries; null when the module has none.</summary>
        public CMenuTable currentMenuTable { get; private set; }

        /// <summary>The user levels of the current version.</summary>
        public CLevelTable currentLevelTable { get; private set; }

        /// <summary>All versions and the current one.</summary>
        public CVersionTable versionTable { get; private set; }

        /// <summary>The entries of all combo parameters.</summary>
        public CUserTable userTable { get; private set; }

        /// <summary>True when the module has texts in that language (three-letter ISO code).</summary>
        public bool isLanguageAvailable(string a_strIso3)
        {
            return a_strIso3 != null && m_languages.Contains(a_strIso3);
        }

        /// <summary>A table of the module XML, or null.</summary>
        public CTurboDataTable getModuleTable(string a_strName)
        {
            return m_data.getTable(a_strName);
        }

        /// <summary>The text of a per-language column (<c>column_iso3</c>) of a row, with the language fallback.</summary>
        public string getText(CTurboDataTable a_table, string a_strColumn, int a_nRow)
        {
            return getText(readTexts(a_table, a_strColumn, a_nRow));
        }

        /// <summary>Calls the handler with the arguments, through invokeObject when that is needed.</summary>
        public void raiseEvent(Delegate a_handler, params object[] a_args)
        {
            if (a_handler == null)
            {
                return;
            }
            if (invokeObject != null && invokeObject.isInvokeRequired)
            {
                invokeObject.beginInvoke(a_handler, a_args);
                return;
            }
            try
            {
                a_handler.DynamicInvoke(a_args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>Switches to another version: new tables with default values.</summary>
        public void setVersion(int a_nVersionNr)
        {
            int nIndex = versionTable.getVersionIndex(a_nVersionNr);
            if (nIndex < 0)
            {
                throw new ArgumentException("The module " + moduleFullKey + " has no version " + a_nVersionNr + ".");
            }
            versionTable.m_nCurrentIndex = nIndex;
            currentLevelTable = new CLevelTable(this, getModuleTable("Level"), a_nVersionNr);
            currentTreeTable = buildTree(a_nVersionNr);
            currentMainTable = buildMainTable();
        }

        /// <summary>
        /// Switches to another version and carries every parameter value over by its id. a_bHardReset: a
        /// value could not be carried over and its parameter took its default; a_bConfigUpdated: values
        /// were carried over; a_bConfigChanged: a parameter of the old version has no counterpart in the new one.
        /// </summary>
        public void convertVersion(int a_nVersionNr, out bool a_bHardReset, out bool a_bConfigUpdated, out bool a_bConfigChanged)
        {
            List<CBaseParameter> tmpOld = currentTreeTable.parameters.ToList();
            setVersion(a_nVersionNr);
            a_bHardReset = a_bConfigUpdated = a_bConfigChanged = false;
            foreach (CBaseParameter tmpPar in tmpOld)
            {
                CBaseParameter tmpNew = currentTreeTable.getParameter(tmpPar.id);
                a_bConfigChanged |= tmpNew == null;
                if (tmpNew != null)
                {
                    try
                    {
                        tmpNew.setInvariantValue(tmpPar.getInvariantValue(), tmpPar.parameterSource);
                        a_bConfigUpdated = true;
                    }
                    catch (FormatException)
                    {
                        tmpNew.setInvariantValue(tmpNew.defaultValue, TParameterDataSource.PARAMETER_DATA_NONE);
                        a_bHardReset = true;
                    }
                }
            }
        }

        /// <summary>Sets every parameter of the current tree back to its default.</summary>
        public void loadDefaults()
        {
            foreach (CBaseParameter tmpPar in currentTreeTable.parameters)
            {
                tmpPar.setInvariantValue(tmpPar.defaultValue, TParameterDataSource.PARAMETER_DATA_NONE);
            }
        }

        /// <summary>Reads the module from XML text.</summary>
        protected void loadModule(string a_strXml)
        {
            CTurboDataSet tmpData = new CTurboDataSet();
            tmpData.readXmlText(a_strXml);
            loadModule(tmpData);
        }

        /// <summary>Reads the module tables and builds the tables of the last version.</summary>
        protected void loadModule(CTurboDataSet a_data)
        {
            m_data = a_data;
            CTurboDataTable tmpModule = requireTable("Module");
            moduleKey = tmpModule.getItem("key", 0);
            moduleFullKey = tmpModule.getItem("fullKey", 0);
            moduleName = tmpModule.getItem("name", 0);
            if (!moduleFullKey.Contains('\\'))
            {
                throw new InvalidDataException("The module key '" + moduleFullKey + "' is not of the form Family\\Module.");
            }
            m_languages = tmpModule.getLanguageColumns("title_").ToList();
            defaultLanguage = tmpModule.getItem("defaultLanguage", 0);
            if (!m_languages.Contains(defaultLanguage) && m_languages.Count > 0)
            {
                defaultLanguage = m_languages[0];
            }
            m_strLanguage = defaultLanguage;
            m_titles = readTexts(tmpModule, "title", 0);
            userTable = new CUserTable(this, getModuleTable("Entry"));
            versionTable = new CVersionTable(this, requireTable("Version"));

            CTurboDataTable tmpTable = getModuleTable("Protocol");
            m_protocols = new IBaseSdcTable[rows(tmpTable)];
            for (int i = m_protocols.Length - 1; i >= 0; i--)
            {
                m_protocols[i] = new CSdcTable { protocolName = tmpTable.getItem("name", i), hidden = toBool(tmpTable.getItem("hidden", i)), port = tmpTable.getItem("port", i) };
                m_nStartProtocol = toBool(tmpTable.getItem("current", i)) ? i : m_nStartProtocol;
            }
            tmpTable = getModuleTable("Icon");
            for (int i = 0; i < rows(tmpTable); i++)
            {
                m_icons[toInt(tmpTable.getItem("index", i), i)] = tmpTable.getItem("file", i);
            }
            tmpTable = getModuleTable("Menu");
            currentMenuTable = rows(tmpTable) > 0 ? new CMenuTable(this, tmpTable) : null;
            setVersion(versionTable.getVersionNr(versionTable.getVersionCount() - 1));
        }

        /// <summary>Starts watching the file; a change raises xmlFileChangedEvent.</summary>
        protected void watchXmlFile(string a_strPath)
        {
            if (m_watcher != null)
            {
                m_watcher.Dispose();
            }
            string strPath = Path.GetFullPath(a_strPath);
            m_watcher = new FileSystemWatcher(Path.GetDirectoryName(strPath), Path.GetFileName(strPath));
            m_watcher.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName;
            FileSystemEventHandler tmpHandler = (s, e) =>
            {
                EventHandler tmpEvent = xmlFileChangedEvent;
                if (tmpEvent != null)
                {
                    tmpEvent(this, EventArgs.Empty);
                }
            };
            m_watcher.Changed += tmpHandler;
            m_watcher.Created += tmpHandler;
            m_watcher.Renamed += (s, e) => tmpHandler(s, e);
            m_watcher.EnableRaisingEvents = true;
        }

        /// <summary>Creates the item of a directory node.</summary>
        protected virtual CDirectory createDirectory(int a_nId)
        {
            return new CDirectory();
        }

        /// <summary>Creates the item of a separator node.</summary>
        protected virtual CSeparator createSeparator()
        {
            return new CSeparator();
        }

        /// <summary>Creates a value parameter.</summary>
        protected virtual CValueParameter createValueParameter()
        {
            return new CValueParameter();
        }

        /// <summary>Creates a string parameter.</summary>
        protected virtual CStringParameter createStringParameter()
        {
            return new CStringParameter();
        }

        /// <summary>Creates a combo parameter.</summary>
        protected virtual CComboParameter createComboParameter()
        {
            return new CComboParameter();
        }

        /// <summary>Creates a parameter or separator node.</summary>
        protected virtual CTreeNode createTreeNode()
        {
            return new CTreeNode();
        }

        /// <summary>Creates a directory node.</summary>
        protected virtual CDirectoryTreeNode createDirectoryTreeNode()
        {
            return new CDirectoryTreeNode();
        }

        /// <summary>Creates the main table.</summary>
        protected virtual CMainTable createMainTable()
        {
            return new CMainTable();
        }

        /// <summary>Builds the tree of a version with default values; the current tree stays.</summary>
        public CTreeTable buildTree(int a_nVersionNr)
        {
            CTreeTable tmpTree = new CTreeTable();
            CTurboDataTable tmpTable = requireTable("Node");
            for (int i = 0; i < tmpTable.rowCount; i++)
            {
                if (!isInVersion(tmpTable.getItem("versions", i), a_nVersionNr))
                {
                    continue;
                }
                string strParent = tmpTable.getItem("parentId", i);
                CDirectoryTreeNode tmpParent = strParent == "" ? null : tmpTree.getNode(toInt(strParent, -1)) as CDirectoryTreeNode;
                if ((tmpParent == null) != (strParent == "") || (tmpParent == null && tmpTree.m_root != null))
                {
                    continue;
                }
                CTreeNode tmpNode = createNode(tmpTable, i, toInt(tmpTable.getItem("id", i), 0));
                tmpNode.database = this;
                tmpNode.m_nMinLevel = toInt(tmpTable.getItem("minLevel", i), 0);
                tmpNode.m_nEditLevel = toInt(tmpTable.getItem("editLevel", i), 0);
                tmpNode.parentNode = tmpParent;
                if (tmpParent != null)
                {
                    tmpParent.children.Add(tmpNode);
                }
                else if ((tmpTree.m_root = tmpNode as CDirectoryTreeNode) == null)
                {
                    throw new InvalidDataException("The root node " + tmpNode.id + " is no directory.");
                }
                tmpTree.add(tmpNode);
            }
            if (tmpTree.m_root == null)
            {
                throw new InvalidDataException("The module has no root directory in version " + a_nVersionNr + ".");
            }
            tmpTable = getModuleTable("Dependency");
            for (int i = 0; i < rows(tmpTable); i++)
            {
                CTreeNode tmpNode = tmpTree.getNode(toInt(tmpTable.getItem("nodeId", i), -1));
                CBaseParameter tmpPar = tmpTree.getParameter(toInt(tmpTable.getItem("parameterId", i), -1));
                if (tmpNode != null && tmpPar != null && isInVersion(tmpTable.getItem("versions", i), a_nVersionNr))
                {
                    tmpNode.addDependency(tmpTable.getItem("name", i), tmpPar, splitList(tmpTable.getItem("values", i)));
                }
            }
            return tmpTree;
        }

        private CTreeNode createNode(CTurboDataTable a_table, int a_nRow, int a_nId)
        {
            string strKind = a_table.getItem("kind", a_nRow);
            CTreeNode tmpNode;
            if (strKind == "directory")
            {
                tmpNode = createDirectoryTreeNode();
                CDirectory tmpDirectory = createDirectory(a_nId);
                tmpDirectory.database = this;
                tmpDirectory.m_names = readTexts(a_table, "name", a_nRow);
                tmpNode.m_item = tmpDirectory;
                tmpNode.treeItemType = TTreeItemTypes.TTI_DIRECTORY;
            }
            else if (strKind == "separator")
            {
                tmpNode = createTreeNode();
                CSeparator tmpSeparator = createSeparator();
                tmpSeparator.database = this;
                tmpSeparator.m_names = readTexts(a_table, "name", a_nRow);
                tmpSeparator.isNameEditable = toBool(a_table.getItem("editable", a_nRow));
                tmpNode.m_item = tmpSeparator;
                tmpNode.treeItemType = TTreeItemTypes.TTI_SEPARATOR;
            }
            else if (strKind == "parameter")
            {
                tmpNode = createTreeNode();
                tmpNode.m_item = createParameter(a_table, a_nRow, a_nId);
                tmpNode.treeItemType = TTreeItemTypes.TTI_PARAMETER;
            }
            else
            {
                throw new InvalidDataException("Node " + a_nId + " has the unknown kind '" + strKind + "'.");
            }
            tmpNode.id = a_nId;
            return tmpNode;
        }

        private CBaseParameter createParameter(CTurboDataTable a_table, int a_nRow, int a_nId)
        {
            Func<string, string> cell = s => a_table.getItem(s, a_nRow);
            string strType = cell("type");
            string strDefault = cell("default");
            CBaseParameter tmpPar;
            if (strType == "value")
            {
                CValueParameter tmpValue = createValueParameter();
                tmpValue.minValue = toDouble(cell("min"), double.MinValue);
                tmpValue.maxValue = toDouble(cell("max"), double.MaxValue);
                tmpValue.m_fFactor = toDouble(cell("factor"), 1);
                tmpValue.stepWidth = toDouble(cell("step"), 1);
                tmpValue.m_nDecimals = toInt(cell("decimals"), 0);
                strDefault = strDefault == "" ? "0" : strDefault;
                tmpPar = tmpValue;
            }
            else if (strType == "string")
            {
                CStringParameter tmpString = createStringParameter();
                tmpString.stringType = cell("stringType") == "" ? StringType.ASCII : (StringType)Enum.Parse(typeof(StringType), cell("stringType"), true);
                tmpString.maxStringByteLength = toInt(cell("maxBytes"), int.MaxValue);
                tmpString.setCharRange(cell("charRange") == "" ? "32-126" : cell("charRange"));
                tmpPar = tmpString;
            }
            else if (strType == "combo")
            {
                CComboParameter tmpCombo = createComboParameter();
                tmpCombo.rangeString = cell("range");
                tmpCombo.isToggle = toBool(cell("toggle"));
                if (strDefault == "")
                {
                    List<CUserTable.CEntry> tmpEntries = userTable.getEntries(a_nId);
                    strDefault = format(tmpEntries.Count > 0 ? tmpEntries[0].m_fValue : 0);
                }
                tmpPar = tmpCombo;
            }
            else
            {
                throw new InvalidDataException("Parameter " + a_nId + " has the unknown type '" + strType + "'.");
            }
            tmpPar.database = this;
            tmpPar.id = a_nId;
            tmpPar.m_names = readTexts(a_table, "name", a_nRow);
            tmpPar.unit = cell("unit");
            tmpPar.deviceAddress = toInt(cell("address"), -1);
            tmpPar.readFlag = cell("access").Contains('r');
            tmpPar.writeFlag = cell("access").Contains('w');
            tmpPar.actionFlag = toBool(cell("action"));
            tmpPar.executeFlag = toBool(cell("execute"));
            tmpPar.infoFlag = toBool(cell("info"));
            tmpPar.directFlag = toBool(cell("direct"));
            tmpPar.defaultValue = strDefault;
            tmpPar.assignInvariantValue(strDefault);
            return tmpPar;
        }

        private CMainTable buildMainTable()
        {
            CMainTable tmpMain = createMainTable();
            CTurboDataTable tmpTable = getModuleTable("Main");
            if (rows(tmpTable) > 0)
            {
                tmpMain.address = currentTreeTable.getParameter(toInt(tmpTable.getItem("addressParameterId", 0), -1));
                tmpMain.addressInfobar = tmpMain.address != null && toBool(tmpTable.getItem("addressInfobar", 0));
                tmpMain.onlineModus = toBool(tmpTable.getItem("onlineModus", 0));
                tmpMain.fileNameParameters = splitList(tmpTable.getItem("fileNameParameterIds", 0))
                    .Select(s => (IBaseParameter)currentTreeTable.getParameter(toInt(s, -1))).Where(p => p != null).ToArray();
            }
            tmpMain.m_icons = m_icons;
            tmpMain.sdcProtcolTables = m_protocols;
            tmpMain.sdcCurrentProtocolIndex = currentMainTable != null ? currentMainTable.sdcCurrentProtocolIndex : m_nStartProtocol;
            return tmpMain;
        }

        private CTurboDataTable requireTable(string a_strName)
        {
            CTurboDataTable tmpTable = getModuleTable(a_strName);
            if (rows(tmpTable) == 0)
            {
                throw new InvalidDataException("The module XML has no rows in table " + a_strName + ".");
            }
            return tmpTable;
        }

        internal Dictionary<string, string> readTexts(CTurboDataTable a_table, string a_strColumn, int a_nRow)
        {
            return m_languages.ToDictionary(s => s, s => a_table.getItem(a_strColumn + "_" + s, a_nRow));
        }

        internal string getText(Dictionary<string, string> a_texts)
        {
            string strText;
            if (a_texts.TryGetValue(m_strLanguage, out strText) && strText != "")
            {
                return strText;
            }
            if (a_texts.TryGetValue(defaultLanguage, out strText) && strText != "")
            {
                return strText;
            }
            return a_texts.Values.FirstOrDefault(s => s != "") ?? "";
        }

        internal static int rows(CTurboDataTable a_table)
        {
            return a_table == null ? 0 : a_table.rowCount;
        }

        internal static int toInt(string a_strValue, int a_nDefault)
        {
            return a_strValue == "" ? a_nDefault : int.Parse(a_strValue, CultureInfo.InvariantCulture);
        }

        internal static bool toBool(string a_strValue)
        {
            return a_strValue.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        internal static double toDouble(string a_strValue, double a_fDefault)
        {
            return a_strValue == "" ? a_fDefault : parse(a_strValue);
        }

        internal static double parse(string a_strValue)
        {
            return double.Parse(a_strValue, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        internal static string format(double a_fValue)
        {
            return a_fValue.ToString("R", CultureInfo.InvariantCulture);
        }

        internal static string[] splitList(string a_strList)
        {
            return a_strList.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }

        internal static bool isInVersion(string a_strVersions, int a_nVersionNr)
        {
            string[] tmpList = splitList(a_strVersions);
            return tmpList.Length == 0 || tmpList.Contains(a_nVersionNr.ToString(CultureInfo.InvariantCulture));
        }

        internal static bool containsValue(string[] a_list, string a_strValue)
        {
            double fValue, fItem;
            bool bNumber = double.TryParse(a_strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue);
            return a_list.Any(s => s == a_strValue || (bNumber && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out fItem) && fItem == fValue));
        }
    }
}
