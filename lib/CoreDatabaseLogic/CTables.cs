using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;
using IXRIRIO.TurboDataSet;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>The tree of one version with lookups by id.</summary>
    public class CTreeTable
    {
        internal CDirectoryTreeNode m_root;
        private Dictionary<int, CTreeNode> m_nodes = new Dictionary<int, CTreeNode>();
        private List<CBaseParameter> m_parameters = new List<CBaseParameter>();

        internal CTreeTable()
        {
        }

        /// <summary>The root directory node.</summary>
        public IBaseDirectoryTreeNode rootNode
        {
            get { return m_root; }
        }

        /// <summary>All parameters in row order.</summary>
        public IEnumerable<CBaseParameter> parameters
        {
            get { return m_parameters; }
        }

        /// <summary>The node of that id, or null.</summary>
        public CTreeNode getNode(int a_nId)
        {
            CTreeNode tmpNode;
            return m_nodes.TryGetValue(a_nId, out tmpNode) ? tmpNode : null;
        }

        /// <summary>The parameter of that id, or null.</summary>
        public CBaseParameter getParameter(int a_nId)
        {
            CTreeNode tmpNode = getNode(a_nId);
            return tmpNode == null ? null : tmpNode.m_item as CBaseParameter;
        }

        /// <summary>The parameters the named dependency of the node depends on; with DRF_DIRECTORY also those of every node below it.</summary>
        public IBaseParameter[] getDependentParameters(string a_strDependency, int a_nNodeId, TDependencyResolveFlags a_flags)
        {
            CTreeNode tmpNode = getNode(a_nNodeId);
            if (tmpNode == null)
            {
                return new IBaseParameter[0];
            }
            IEnumerable<CTreeNode> tmpNodes = new[] { tmpNode };
            if ((a_flags & TDependencyResolveFlags.DRF_DIRECTORY) != 0 && tmpNode is CDirectoryTreeNode)
            {
                tmpNodes = tmpNodes.Concat(((CDirectoryTreeNode)tmpNode).getAllTreeNodesInDirectory(true).Cast<CTreeNode>());
            }
            return tmpNodes.SelectMany(n => n.m_dependencies).Where(d => d.m_strName == a_strDependency)
                .Select(d => (IBaseParameter)d.m_parameter).Distinct().ToArray();
        }

        internal void add(CTreeNode a_node)
        {
            m_nodes[a_node.id] = a_node;
            if (a_node.m_item is CBaseParameter)
            {
                m_parameters.Add((CBaseParameter)a_node.m_item);
            }
        }
    }

    /// <summary>The module-wide settings of one version: address, file name parameters, icons, protocols.</summary>
    public class CMainTable
    {
        internal Dictionary<int, string> m_icons = new Dictionary<int, string>();

        /// <summary>The device address parameter, or null.</summary>
        public CBaseParameter address { get; internal set; }

        /// <summary>The info bar shows the address (only with an address).</summary>
        public bool addressInfobar { get; internal set; }

        /// <summary>The module supports online mode.</summary>
        public bool onlineModus { get; internal set; }

        /// <summary>The parameters offered as file name placeholders, in order.</summary>
        public IBaseParameter[] fileNameParameters { get; internal set; } = new IBaseParameter[0];

        /// <summary>All protocols, hidden ones included.</summary>
        public IBaseSdcTable[] sdcProtcolTables { get; internal set; } = new IBaseSdcTable[0];

        /// <summary>The index of the selected protocol in sdcProtcolTables.</summary>
        public int sdcCurrentProtocolIndex { get; set; }

        /// <summary>The file name of an icon index; "" when unknown.</summary>
        public string getIconFilename(int a_nIconIndex)
        {
            string strFile;
            return m_icons.TryGetValue(a_nIconIndex, out strFile) ? strFile : "";
        }
    }

    /// <summary>A communication protocol.</summary>
    public class CSdcTable : IBaseSdcTable
    {
        /// <summary>The display name.</summary>
        public string protocolName { get; internal set; }

        /// <summary>Not offered to the user.</summary>
        public bool hidden { get; internal set; }

        /// <summary>The device port name, e.g. COM1.</summary>
        public string port { get; set; }
    }

    /// <summary>The module menu entries (all rows; visibility by user level and version).</summary>
    public class CMenuTable
    {
        private CBaseDatabase m_database;
        private int[] m_minLevels;
        private string[] m_versions;
        private bool[] m_buttons;
        private bool[] m_separators;

        internal CMenuTable(CBaseDatabase a_database, CTurboDataTable a_table)
        {
            m_database = a_database;
            int[] tmpRows = Enumerable.Range(0, a_table.rowCount).ToArray();
            names = tmpRows.Select(i => a_table.getItem("name", i)).ToArray();
            m_minLevels = tmpRows.Select(i => CBaseDatabase.toInt(a_table.getItem("minLevel", i), 0)).ToArray();
            m_versions = tmpRows.Select(i => a_table.getItem("versions", i)).ToArray();
            m_buttons = tmpRows.Select(i => CBaseDatabase.toBool(a_table.getItem("button", i))).ToArray();
            m_separators = tmpRows.Select(i => CBaseDatabase.toBool(a_table.getItem("separator", i))).ToArray();
        }

        /// <summary>The entry keys (translation keys and icon names).</summary>
        public string[] names { get; private set; }

        /// <summary>The entry is shown at the current user level and version.</summary>
        public bool isVisible(int a_nIndex)
        {
            return m_database.userLevel >= m_minLevels[a_nIndex] && CBaseDatabase.isInVersion(m_versions[a_nIndex], m_database.versionTable.currentVersionNr);
        }

        /// <summary>The entry also gets a toolbar button.</summary>
        public bool isButton(int a_nIndex)
        {
            return m_buttons[a_nIndex];
        }

        /// <summary>The entry is a separator.</summary>
        public bool isSeparator(int a_nIndex)
        {
            return m_separators[a_nIndex];
        }
    }

    /// <summary>The user levels of one version.</summary>
    public class CLevelTable
    {
        private CBaseDatabase m_database;
        private List<Dictionary<string, string>> m_names = new List<Dictionary<string, string>>();
        private List<bool> m_visible = new List<bool>();
        private List<int> m_ids = new List<int>();

        internal CLevelTable(CBaseDatabase a_database, CTurboDataTable a_table, int a_nVersionNr)
        {
            m_database = a_database;
            for (int i = 0; i < CBaseDatabase.rows(a_table); i++)
            {
                if (CBaseDatabase.isInVersion(a_table.getItem("versions", i), a_nVersionNr))
                {
                    m_ids.Add(CBaseDatabase.toInt(a_table.getItem("id", i), i));
                    m_names.Add(a_database.readTexts(a_table, "name", i));
                    m_visible.Add(!a_table.getItem("visible", i).Equals("false", StringComparison.OrdinalIgnoreCase));
                }
            }
        }

        /// <summary>The level ids in display order.</summary>
        public int[] ids
        {
            get { return m_ids.ToArray(); }
        }

        /// <summary>The level names in the current language, parallel to ids.</summary>
        public string[] names
        {
            get { return m_names.Select(m_database.getText).ToArray(); }
        }

        /// <summary>The level of that id is offered.</summary>
        public bool isVisible(int a_nLevelId)
        {
            int nIndex = m_ids.IndexOf(a_nLevelId);
            return nIndex >= 0 && m_visible[nIndex];
        }
    }

    /// <summary>All versions of the module and the current one.</summary>
    public class CVersionTable
    {
        private CBaseDatabase m_database;
        private int[] m_nrs;
        private string[] m_names;
        private int[][] m_compatible;
        internal int m_nCurrentIndex;

        internal CVersionTable(CBaseDatabase a_database, CTurboDataTable a_table)
        {
            m_database = a_database;
            int[] tmpRows = Enumerable.Range(0, a_table.rowCount).ToArray();
            m_nrs = tmpRows.Select(i => CBaseDatabase.toInt(a_table.getItem("nr", i), i)).ToArray();
            m_names = tmpRows.Select(i => a_table.getItem("name", i)).ToArray();
            m_compatible = tmpRows.Select(i => CBaseDatabase.splitList(a_table.getItem("compatible", i)).Select(s => CBaseDatabase.toInt(s, 0)).ToArray()).ToArray();
        }

        /// <summary>The number of the current version.</summary>
        public int currentVersionNr
        {
            get { return m_nrs[m_nCurrentIndex]; }
        }

        /// <summary>The name of the current version.</summary>
        public string currentVersionName
        {
            get { return m_names[m_nCurrentIndex]; }
        }

        /// <summary>The number of versions.</summary>
        public int getVersionCount()
        {
            return m_nrs.Length;
        }

        /// <summary>The version number at an index.</summary>
        public int getVersionNr(int a_nIndex)
        {
            return m_nrs[a_nIndex];
        }

        /// <summary>The index of a version number; -1 when unknown.</summary>
        public int getVersionIndex(int a_nVersionNr)
        {
            return Array.IndexOf(m_nrs, a_nVersionNr);
        }

        /// <summary>The current data can be converted to the version at that index.</summary>
        public bool isVersionCompatible(int a_nIndex)
        {
            return a_nIndex != m_nCurrentIndex && m_compatible[m_nCurrentIndex].Contains(m_nrs[a_nIndex]);
        }

        /// <summary>Moves the user level to the highest level of the current table not above it, else 0.</summary>
        public void updateUserLevelInNewVersion()
        {
            int[] tmpIds = m_database.currentLevelTable.ids;
            int nLevel = m_database.userLevel;
            if (!tmpIds.Contains(nLevel))
            {
                m_database.userLevel = tmpIds.Where(n => n < nLevel).DefaultIfEmpty(0).Max();
            }
        }
    }

    /// <summary>The entries of all combo parameters, keyed by parameter id.</summary>
    public class CUserTable : IBaseUserTable
    {
        internal class CEntry
        {
            internal double m_fValue;
            internal Dictionary<string, string> m_names;
            internal int m_nIcon;
        }

        private CBaseDatabase m_database;
        private Dictionary<int, List<CEntry>> m_entries = new Dictionary<int, List<CEntry>>();

        internal CUserTable(CBaseDatabase a_database, CTurboDataTable a_table)
        {
            m_database = a_database;
            for (int i = 0; i < CBaseDatabase.rows(a_table); i++)
            {
                int nKey = CBaseDatabase.toInt(a_table.getItem("key", i), -1);
                if (!m_entries.ContainsKey(nKey))
                {
                    m_entries[nKey] = new List<CEntry>();
                }
                m_entries[nKey].Add(new CEntry { m_fValue = CBaseDatabase.parse(a_table.getItem("value", i)), m_names = a_database.readTexts(a_table, "name", i), m_nIcon = CBaseDatabase.toInt(a_table.getItem("icon", i), -1) });
            }
        }

        /// <summary>The entry names of the key in the current language; entries outside the range give "".</summary>
        public string[] getCurrentNameColumn(int a_nKey, string a_strValueColumn, string a_strNameColumn, string a_strRangeString)
        {
            string[] tmpRange = CBaseDatabase.splitList(a_strRangeString ?? "");
            return getEntries(a_nKey).Select(e => tmpRange.Length == 0 || CBaseDatabase.containsValue(tmpRange, CBaseDatabase.format(e.m_fValue)) ? m_database.getText(e.m_names) : "").ToArray();
        }

        /// <summary>The icon index of each entry of the key; -1 for none.</summary>
        public int[] getAllIcons(int a_nKey)
        {
            return getEntries(a_nKey).Select(e => e.m_nIcon).ToArray();
        }

        /// <summary>The value of the entry at that index.</summary>
        public double getValueForIndex(int a_nKey, string a_strValueColumn, int a_nRowIndex)
        {
            return getEntries(a_nKey)[a_nRowIndex].m_fValue;
        }

        internal List<CEntry> getEntries(int a_nKey)
        {
            List<CEntry> tmpEntries;
            return m_entries.TryGetValue(a_nKey, out tmpEntries) ? tmpEntries : new List<CEntry>();
        }
    }
}
