// Plain stand-in for an outside add-on: it contributes a window, a menu item, a toolbar item and a
// list column, and calls the manager's members that reach the main window, so the add-on hosting runs.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.SampleAddOn
{
    /// <summary>
    /// The add-on: a window showing the current directory and the nodes dropped on it, with buttons
    /// that print it and flash a toolbar button; a menu item that shows the window; a toolbar button
    /// that opens the main window by command; a list column with the node ids.
    /// </summary>
    public class CSampleAddOn : ITV4AddOn, IAddOnWindow, IAddOnMenuItem, IAddOnToolBarItem, IAddOnListViewColumn
    {
        const string FLASHED_ELEMENT = "IXRIRIO.View4.CMainWindow.m_ctrlReadFromDeviceToolbarButton";

        private StackPanel m_ctrlPanel = new StackPanel { Margin = new Thickness(5) };
        private TextBlock m_ctrlDirectoryTextBlock = new TextBlock();
        private TextBlock m_ctrlInfoTextBlock = new TextBlock { TextWrapping = TextWrapping.Wrap };
        private ListBox m_ctrlDroppedListBox = new ListBox { MinHeight = 80, AllowDrop = true };
        private bool m_bFlashing;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler visiblityRequestedEvent;

        /// <summary>
        /// Constructor: builds everything the add-on shows.
        /// </summary>
        public CSampleAddOn()
        {
            CTV4ApplicationControlManager tmpManager = CTV4ApplicationControlManager.applicationControlManager;
            Button tmpPrintButton = new Button { Content = "Print" };
            tmpPrintButton.Click += (s, e) => tmpManager.printFrameworkElement(m_ctrlDroppedListBox);
            Button tmpFlashButton = new Button { Content = "Flash" };
            tmpFlashButton.Click += (s, e) =>
            {
                m_bFlashing = !m_bFlashing;
                tmpManager.flashGUIElements(m_bFlashing ? new[] { FLASHED_ELEMENT } : new string[0]);
                m_ctrlInfoTextBlock.Text = m_bFlashing ? tmpManager.getGUIElementRect(FLASHED_ELEMENT).ToString() : "";
            };
            m_ctrlDroppedListBox.DragOver += (s, e) =>
            {
                e.Effects = e.Data.GetDataPresent(typeof(List<IBaseTreeNode>)) ? DragDropEffects.Copy : DragDropEffects.None;
                e.Handled = true;
            };
            m_ctrlDroppedListBox.Drop += (s, e) =>
            {
                foreach (IBaseTreeNode tmpNode in (List<IBaseTreeNode>)e.Data.GetData(typeof(List<IBaseTreeNode>)))
                {
                    m_ctrlDroppedListBox.Items.Add(tmpNode.treeItemParameter != null ? tmpNode.treeItemParameter.name : tmpNode.treeItemDirectory.name);
                }
            };
            foreach (UIElement tmpElement in new UIElement[] { m_ctrlDirectoryTextBlock, m_ctrlDroppedListBox, tmpPrintButton, tmpFlashButton, m_ctrlInfoTextBlock })
            {
                m_ctrlPanel.Children.Add(tmpElement);
            }
            MenuItem tmpMenuItem = new MenuItem { Name = "m_ctrlSampleAddOnMenuItem", Header = "Sample add-on window" };
            tmpMenuItem.Click += (s, e) =>
            {
                if (visiblityRequestedEvent != null)
                {
                    visiblityRequestedEvent(this, EventArgs.Empty);
                }
            };
            menuItem = tmpMenuItem;
            Button tmpToolBarButton = new Button { Name = "m_ctrlSampleAddOnToolbarButton", Content = "Main", ToolTip = "Show the parameters" };
            tmpToolBarButton.Click += (s, e) => tmpManager.executeCommand("View4.OpenMainWindow");
            toolBarItem = tmpToolBarButton;
            listViewColumn = new GridViewColumn { Header = "Id", Width = 50, DisplayMemberBinding = new Binding("treeNode.id") };
        }

        /// <summary>
        /// Shows the current directory from now on.
        /// </summary>
        public void startAddOn()
        {
            CTV4ApplicationControlManager tmpManager = CTV4ApplicationControlManager.applicationControlManager;
            tmpManager.currentDirectoryChangedEvent += (s, e) => m_ctrlDirectoryTextBlock.Text = tmpManager.currentDirectory.treeItemDirectory.name;
            m_ctrlDirectoryTextBlock.Text = tmpManager.currentDirectory.treeItemDirectory.name;
        }

        /// <summary>
        /// Tells how many add-ons run.
        /// </summary>
        public void startAddOnsCompleted()
        {
            m_ctrlInfoTextBlock.Text = CTV4ApplicationControlManager.applicationControlManager.addOns.Count + " add-on(s)";
        }

        public IEnumerable<IAddOnWindow> addOnWindows { get { return new IAddOnWindow[] { this }; } }

        public IEnumerable<IAddOnMenuItem> addOnMenuItems { get { return new IAddOnMenuItem[] { this }; } }

        public IEnumerable<IAddOnToolBarItem> addOnToolBarItems { get { return new IAddOnToolBarItem[] { this }; } }

        public IEnumerable<IAddOnListViewColumn> addOnListViewColumns { get { return new IAddOnListViewColumn[] { this }; } }

        public int order { get { return 1; } }

        public TDockSituations allowedDocking { get { return TDockSituations.DockedLeft | TDockSituations.DockedRight | TDockSituations.DockedBottom | TDockSituations.FloatingSingle; } }

        public TDockSituations defaultDock { get { return TDockSituations.DockedRight; } }

        public FrameworkElement frameworkElement { get { return m_ctrlPanel; } }

        public string windowTitle { get { return "Sample add-on"; } }

        public Guid guid { get { return new Guid("3b8e2c71-5d4a-4f0e-9a63-2e7c1d9b4f58"); } }

        public Guid mergeWithWindow { get { return Guid.Empty; } }

        public Size requestedSize { get { return new Size(250, 300); } }

        public FrameworkElement menuItem { get; private set; }

        public string parentMenuItemName { get { return "m_ctrlViewMenuItem"; } }

        public string nextName { get { return "m_ctrlFolderUpViewMenuItem"; } }

        public int nextOffset { get { return 0; } }

        public FrameworkElement toolBarItem { get; private set; }

        public string toolBarName { get { return "m_ctrlMainToolBar"; } }

        public string toolBarTitle { get { return windowTitle; } }

        public GridViewColumn listViewColumn { get; private set; }
    }
}
