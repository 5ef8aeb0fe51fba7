using System;
using System.Collections.Generic;
using System.Linq;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.CoreDatabaseLogic
{
    /// <summary>
    /// A node of the tree: holds a directory, separator or parameter item. Its flags are computed
    /// on each read from the user level, the access of the parameter and its dependencies.
    /// </summary>
    public class CTreeNode : IBaseTreeNode
    {
        internal class CDependency
        {
            internal string m_strName;
            internal CBaseParameter m_parameter;
            internal string[] m_values;
        }

        internal object m_item;
        internal int m_nMinLevel;
        internal int m_nEditLevel;
        internal List<CDependency> m_dependencies = new List<CDependency>();

        /// <summary>The owning database.</summary>
        public CBaseDatabase database { get; internal set; }

        /// <summary>The node id, unique in the module; a parameter has the id of its node.</summary>
        public int id { get; internal set; }

        /// <summary>The parent directory node; null for the root.</summary>
        public CDirectoryTreeNode parentNode { get; internal set; }

        /// <summary>The kind of the node.</summary>
        public TTreeItemTypes treeItemType { get; internal set; }

        /// <summary>The directory item, or null.</summary>
        public IBaseDirectory treeItemDirectory
        {
            get { return m_item as IBaseDirectory; }
        }

        /// <summary>The parameter item, or null.</summary>
        public IBaseParameter treeItemParameter
        {
            get { return m_item as IBaseParameter; }
        }

        /// <summary>The separator item, or null.</summary>
        public IBaseSeparator treeItemSeparator
        {
            get { return m_item as IBaseSeparator; }
        }

        /// <summary>Visible at the current user level, as every parent.</summary>
        public bool isItemVisible
        {
            get { return database.userLevel >= m_nMinLevel && (parentNode == null || parentNode.isItemVisible); }
        }

        /// <summary>Locked below the edit level.</summary>
        public bool isItemLocked
        {
            get { return database.userLevel < m_nEditLevel; }
        }

        /// <summary>A parameter on the device, readable, with its READ dependencies met.</summary>
        public virtual bool isItemReadable
        {
            get { return isOnDevice(true) && areDependenciesMet("READ"); }
        }

        /// <summary>A parameter on the device, writeable, with its WRITE dependencies met.</summary>
        public virtual bool isItemWriteable
        {
            get { return isOnDevice(false) && areDependenciesMet("WRITE"); }
        }

        /// <summary>A parameter whose value is outside its limits.</summary>
        public bool isInvalid
        {
            get { return m_item is CBaseParameter && ((CBaseParameter)m_item).isValueInvalid; }
        }

        /// <summary>A parameter with an error message.</summary>
        public bool hasErrorMessage
        {
            get { return m_item is CBaseParameter && !string.IsNullOrEmpty(((CBaseParameter)m_item).errorMessage); }
        }

        /// <summary>Raised when visible, locked, readable or writeable may have changed.</summary>
        public event TTreeFlagsChangedDelegate treeFlagsChangedEvent;

        /// <summary>Raises treeFlagsChangedEvent.</summary>
        protected internal void onTreeFlagsChanged()
        {
            database.raiseEvent(treeFlagsChangedEvent, this, EventArgs.Empty);
        }

        private bool isOnDevice(bool a_bRead)
        {
            CBaseParameter tmpParameter = m_item as CBaseParameter;
            return tmpParameter != null && tmpParameter.deviceAddress >= 0 && (a_bRead ? tmpParameter.readFlag : tmpParameter.writeFlag);
        }

        internal bool areDependenciesMet(string a_strName)
        {
            return m_dependencies.All(d => d.m_strName != a_strName || CBaseDatabase.containsValue(d.m_values, d.m_parameter.getInvariantValue()));
        }

        internal void addDependency(string a_strName, CBaseParameter a_parameter, string[] a_values)
        {
            m_dependencies.Add(new CDependency { m_strName = a_strName, m_parameter = a_parameter, m_values = a_values });
            a_parameter.parameterValueChangedEvent += dependency_parameterValueChangedEvent;
        }

        private void dependency_parameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            onTreeFlagsChanged();
            CTreeNode tmpRoot = this;
            while (tmpRoot.parentNode != null)
            {
                tmpRoot = tmpRoot.parentNode;
            }
            if (tmpRoot != this)
            {
                tmpRoot.onTreeFlagsChanged();
            }
        }
    }

    /// <summary>A directory node with its children in row order.</summary>
    public class CDirectoryTreeNode : CTreeNode, IBaseDirectoryTreeNode
    {
        /// <summary>The direct children in display order.</summary>
        public List<CTreeNode> children { get; } = new List<CTreeNode>();

        /// <summary>The parent directory; null for the root.</summary>
        public IBaseDirectoryTreeNode parentDirectoryTreeNode
        {
            get { return parentNode; }
        }

        /// <summary>Own READ dependencies met and any child readable.</summary>
        public override bool isItemReadable
        {
            get { return areDependenciesMet("READ") && children.Any(c => c.isItemReadable); }
        }

        /// <summary>Own WRITE dependencies met and any child writeable.</summary>
        public override bool isItemWriteable
        {
            get { return areDependenciesMet("WRITE") && children.Any(c => c.isItemWriteable); }
        }

        /// <summary>The children; when recursive, each directory child is followed by its contents.</summary>
        public IList<IBaseTreeNode> getAllTreeNodesInDirectory(bool a_bRecursive)
        {
            List<IBaseTreeNode> tmpList = new List<IBaseTreeNode>();
            foreach (CTreeNode tmpChild in children)
            {
                tmpList.Add(tmpChild);
                if (a_bRecursive && tmpChild is CDirectoryTreeNode)
                {
                    tmpList.AddRange(((CDirectoryTreeNode)tmpChild).getAllTreeNodesInDirectory(true));
                }
            }
            return tmpList;
        }
    }

    /// <summary>The item of a directory node.</summary>
    public class CDirectory : IBaseDirectory
    {
        internal Dictionary<string, string> m_names;

        /// <summary>The owning database.</summary>
        public CBaseDatabase database { get; internal set; }

        /// <summary>The name in the current language.</summary>
        public string name
        {
            get { return database.getText(m_names); }
        }

        /// <summary>The directory shows a SIF panel; none in the base.</summary>
        public virtual bool hasSIF
        {
            get { return false; }
        }

        /// <summary>Raised when the flags of the directory may have changed.</summary>
        public event TDirectoryFlagsChangedDelegate directoryFlagsChangedEvent;

        /// <summary>Raises directoryFlagsChangedEvent.</summary>
        protected internal void onDirectoryFlagsChanged()
        {
            database.raiseEvent(directoryFlagsChangedEvent, this, EventArgs.Empty);
        }
    }

    /// <summary>The item of a separator node: a group header.</summary>
    public class CSeparator : IBaseSeparator
    {
        internal Dictionary<string, string> m_names;
        private Dictionary<string, string> m_edited = new Dictionary<string, string>();

        /// <summary>The owning database.</summary>
        public CBaseDatabase database { get; internal set; }

        /// <summary>The header in the current language; a set text (also "") wins in its language.</summary>
        public string currentLanguageName
        {
            get
            {
                string strName;
                return m_edited.TryGetValue(database.language, out strName) ? strName : database.getText(m_names);
            }
            set { m_edited[database.language] = value; }
        }

        /// <summary>The user may rename the header.</summary>
        public bool isNameEditable { get; internal set; }
    }
}
