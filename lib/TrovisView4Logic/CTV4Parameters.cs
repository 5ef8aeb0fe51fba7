using System;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.TrovisView4Logic
{
    /// <summary>A value parameter of the program; the window edits it through editDelegate.</summary>
    public class CTV4ValueParameter : CValueParameter, ITV4Parameter
    {
        /// <summary>Edits a parameter held by a node; true when the value was changed.</summary>
        public delegate bool doEditDelegate(CValueParameter a_parameter, IBaseTreeNode a_treeNode);

        /// <summary>The editor; null when none is set.</summary>
        public static doEditDelegate editDelegate;

        /// <inheritdoc/>
        public bool edit(IBaseTreeNode a_treeNode)
        {
            doEditDelegate tmpEdit = editDelegate;
            return tmpEdit != null && tmpEdit(this, a_treeNode);
        }
    }

    /// <summary>A string parameter of the program; the window edits it through editDelegate.</summary>
    public class CTV4StringParameter : CStringParameter, ITV4Parameter
    {
        /// <summary>Edits a parameter held by a node; true when the value was changed.</summary>
        public delegate bool doEditDelegate(CStringParameter a_parameter, IBaseTreeNode a_treeNode);

        /// <summary>The editor; null when none is set.</summary>
        public static doEditDelegate editDelegate;

        /// <inheritdoc/>
        public bool edit(IBaseTreeNode a_treeNode)
        {
            doEditDelegate tmpEdit = editDelegate;
            return tmpEdit != null && tmpEdit(this, a_treeNode);
        }
    }

    /// <summary>A combo parameter of the program; the window edits it through editDelegate.</summary>
    public class CTV4ComboParameter : CComboParameter, ITV4Parameter
    {
        /// <summary>Edits a parameter held by a node; true when the value was changed.</summary>
        public delegate bool doEditDelegate(CComboParameter a_parameter, IBaseTreeNode a_treeNode);

        /// <summary>The editor; null when none is set.</summary>
        public static doEditDelegate editDelegate;

        /// <inheritdoc/>
        public bool edit(IBaseTreeNode a_treeNode)
        {
            doEditDelegate tmpEdit = editDelegate;
            return tmpEdit != null && tmpEdit(this, a_treeNode);
        }
    }
}
