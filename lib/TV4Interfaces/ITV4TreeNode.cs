using System;
using System.Collections.Generic;
using System.Windows.Media;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// A node of the program's parameter tree.
    /// </summary>
    public interface ITV4TreeNode : IBaseTreeNode
    {
    }

    /// <summary>
    /// A directory node of the program's parameter tree.
    /// </summary>
    public interface ITV4DirectoryTreeNode : ITV4TreeNode, IBaseDirectoryTreeNode
    {
        /// <summary>The parent directory; null for the root.</summary>
        ITV4DirectoryTreeNode parentTreeNode { get; }

        /// <summary>The nodes of the directory in display order.</summary>
        IEnumerable<ITV4TreeNode> childNodes { get; }

        /// <summary>The kind of folder.</summary>
        ITV4DirectoryType directoryType { get; }
    }

    /// <summary>
    /// A kind of folder: its images and whether it is offered in the navigation.
    /// </summary>
    public interface ITV4DirectoryType
    {
        bool isInNavigation { get; }

        ImageSource closedFolderImage { get; }

        ImageSource openFolderImage { get; }
    }

    /// <summary>
    /// A parameter of the program's parameter tree.
    /// </summary>
    public interface ITV4Parameter : IBaseParameter
    {
        /// <summary>Time of the last device access.</summary>
        DateTime lastDeviceTime { get; }

        /// <summary>Lets the user edit the value of the parameter held by a_treeNode; true when it was changed.</summary>
        bool edit(IBaseTreeNode a_treeNode);
    }

    /// <summary>
    /// The images shown for a parameter node.
    /// </summary>
    public interface ITV4ParameterImageProvider
    {
        ImageSource getParameterImage(IBaseTreeNode a_parameterTreeNode);

        ImageSource getParameterOverlayImage(IBaseTreeNode a_parameterTreeNode);

        ImageSource getDataSourceImage(IBaseTreeNode a_parameterTreeNode, bool a_bUseDeviceBusyIcon, out bool a_bDeviceBusyIcon);

        ImageSource getDataSourceOverlayImage(IBaseTreeNode a_parameterTreeNode);

        ImageSource getParameterValueImage(IBaseTreeNode a_parameterTreeNode);
    }
}
