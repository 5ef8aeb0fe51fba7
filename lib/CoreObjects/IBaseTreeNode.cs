using System;
using System.Collections.Generic;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// A node of the parameter tree: a directory, a parameter or a separator.
    /// </summary>
    public interface IBaseTreeNode
    {
        TTreeItemTypes treeItemType { get; }

        /// <summary>The directory item of a directory node, else null.</summary>
        IBaseDirectory treeItemDirectory { get; }

        /// <summary>The parameter item of a parameter node, else null.</summary>
        IBaseParameter treeItemParameter { get; }

        /// <summary>The separator item of a separator node, else null.</summary>
        IBaseSeparator treeItemSeparator { get; }

        /// <summary>Visible at the current user level.</summary>
        bool isItemVisible { get; }

        /// <summary>Cannot be edited at the current user level.</summary>
        bool isItemLocked { get; }

        /// <summary>Can be read from the device.</summary>
        bool isItemReadable { get; }

        /// <summary>Can be written to the device.</summary>
        bool isItemWriteable { get; }

        /// <summary>The value is not valid.</summary>
        bool isInvalid { get; }

        /// <summary>The last device access of the parameter failed.</summary>
        bool hasErrorMessage { get; }

        /// <summary>Raised when visible, locked, readable or writeable changes.</summary>
        event TTreeFlagsChangedDelegate treeFlagsChangedEvent;
    }

    /// <summary>
    /// A directory node of the parameter tree.
    /// </summary>
    public interface IBaseDirectoryTreeNode : IBaseTreeNode
    {
        /// <summary>The id of the directory, unique in its tree.</summary>
        int id { get; }

        /// <summary>The parent directory; null for the root.</summary>
        IBaseDirectoryTreeNode parentDirectoryTreeNode { get; }

        /// <summary>The nodes of the directory, with everything below them when recursive.</summary>
        IList<IBaseTreeNode> getAllTreeNodesInDirectory(bool a_bRecursive);
    }

    /// <summary>
    /// The directory item of a directory node.
    /// </summary>
    public interface IBaseDirectory
    {
        /// <summary>The name in the current language.</summary>
        string name { get; }

        /// <summary>The directory shows a SIF panel instead of a view.</summary>
        bool hasSIF { get; }

        /// <summary>Raised when the flags of the directory change.</summary>
        event TDirectoryFlagsChangedDelegate directoryFlagsChangedEvent;
    }

    /// <summary>
    /// The separator item of a separator node: a group header in a directory.
    /// </summary>
    public interface IBaseSeparator
    {
        /// <summary>The header text in the current language; "" removes the header.</summary>
        string currentLanguageName { get; set; }

        /// <summary>The user may rename the header.</summary>
        bool isNameEditable { get; }
    }
}
