using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace IXRIRIO.TV4Interfaces
{
    /// <summary>
    /// Where an add-on window may be or is placed.
    /// </summary>
    [Flags]
    public enum TDockSituations
    {
        None = 0,
        DockedLeft = 1,
        DockedTop = 2,
        DockedBottom = 4,
        DockedRight = 8,
        FloatingGrouped = 16,
        FloatingSingle = 32,
        showInPinMode = 64
    }

    /// <summary>
    /// What a drag of tree nodes may do.
    /// </summary>
    [Flags]
    public enum TDragOperation
    {
        None = 0,
        Copy = 1,
        Move = 2
    }

    /// <summary>
    /// An add-on: a part loaded from its own assembly that adds windows, menu items, toolbar
    /// items and list columns to the main window. The objects it returns are built before
    /// <see cref="startAddOn"/> and stay the same.
    /// </summary>
    public interface ITV4AddOn
    {
        void startAddOn();

        void startAddOnsCompleted();

        IEnumerable<IAddOnWindow> addOnWindows { get; }

        IEnumerable<IAddOnMenuItem> addOnMenuItems { get; }

        IEnumerable<IAddOnToolBarItem> addOnToolBarItems { get; }

        IEnumerable<IAddOnListViewColumn> addOnListViewColumns { get; }
    }

    /// <summary>
    /// A dockable window of an add-on.
    /// </summary>
    public interface IAddOnWindow : INotifyPropertyChanged
    {
        int order { get; }

        TDockSituations allowedDocking { get; }

        TDockSituations defaultDock { get; }

        FrameworkElement frameworkElement { get; }

        string windowTitle { get; }

        Guid guid { get; }

        /// <summary>The window whose group this one joins; empty for its own group.</summary>
        Guid mergeWithWindow { get; }

        Size requestedSize { get; }

        /// <summary>Raised by the add-on to have the window shown; the sender is the window.</summary>
        event EventHandler visiblityRequestedEvent;
    }

    /// <summary>
    /// A menu item of an add-on.
    /// </summary>
    public interface IAddOnMenuItem
    {
        FrameworkElement menuItem { get; }

        int order { get; }

        string parentMenuItemName { get; }

        string nextName { get; }

        int nextOffset { get; }
    }

    /// <summary>
    /// A toolbar item of an add-on.
    /// </summary>
    public interface IAddOnToolBarItem
    {
        FrameworkElement toolBarItem { get; }

        int order { get; }

        string toolBarName { get; }

        string toolBarTitle { get; }

        string nextName { get; }

        int nextOffset { get; }
    }

    /// <summary>
    /// A column of an add-on in the parameter list; its cells are bound to the row, whose
    /// property treeNode is the node shown.
    /// </summary>
    public interface IAddOnListViewColumn
    {
        int order { get; }

        GridViewColumn listViewColumn { get; }
    }
}
