using System;

namespace IXRIRIO.CoreObjects
{
    /// <summary>
    /// The kind of a tree node.
    /// </summary>
    public enum TTreeItemTypes
    {
        TTI_DIRECTORY,
        TTI_PARAMETER,
        TTI_SEPARATOR
    }

    /// <summary>
    /// Where the current value of a parameter came from.
    /// </summary>
    public enum TParameterDataSource
    {
        /// <summary>Not valid, or calculated.</summary>
        PARAMETER_DATA_NONE,
        PARAMETER_DATA_DEVICE,
        PARAMETER_DATA_HAND,
        PARAMETER_DATA_FILE,
        PARAMETER_DATA_FILE_ONLY,
        PARAMETER_DATA_MEMPEN,
        PARAMETER_DATA_IO,
        PARAMETER_DATA_FROM_FILE_AND_DEVICE,
        PARAMETER_DATA_FROM_FILE_AND_MEMPEN,
        PARAMETER_DATA_FROM_FILE_AND_IO,
        PARAMETER_DATA_FROM_FILE_AND_HAND
    }

    /// <summary>
    /// How a dependency of a tree node is resolved.
    /// </summary>
    [Flags]
    public enum TDependencyResolveFlags
    {
        DRF_NONE = 0,
        /// <summary>The node is a directory: its own dependency and those of everything below it count.</summary>
        DRF_DIRECTORY = 1
    }

    public delegate void TParameterValueChangedDelegate(IBaseParameter a_sender, EventArgs a_args);

    public delegate void TTreeFlagsChangedDelegate(IBaseTreeNode a_sender, EventArgs a_args);

    public delegate void TDirectoryFlagsChangedDelegate(IBaseDirectory a_sender, EventArgs a_args);
}
