using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using IXRIRIO.CommonWPFControls;
using IXRIRIO.CoreObjects;
using IXRIRIO.TrovisView4Logic;
using IXRIRIO.TV4Interfaces;

namespace IXRIRIO.View4
{
    /// <summary>
    /// The parameter list: the directories and parameters of the current directory, grouped under
    /// its separators. Opening a row opens its directory or edits its parameter.
    /// </summary>
    public partial class CTrovisViewListView : ListView
    {
        private ObservableCollection<CListViewEntry> m_entries = new ObservableCollection<CListViewEntry>();
        private List<IAddOnListViewColumn> m_addOnColumns = new List<IAddOnListViewColumn>();
        private DispatcherTimer m_busyTimer;
        private int m_nFixedColumns;
        private Point? m_dragStart;

        /// <summary>
        /// Raised when the list shows a new directory.
        /// </summary>
        public event EventHandler currentDirectoryChangeCompletedEvent;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CTrovisViewListView()
        {
            InitializeComponent();
            // Counted right after InitializeComponent, so only the columns from XAML count as
            // fixed; add-on columns always go after them.
            m_nFixedColumns = m_ctrlGridView.Columns.Count;
            m_ctrlNameColumn.CellTemplateSelector = new CDirectoryParameterTemplateSelector
            {
                directoryTemplate = (DataTemplate)FindResource("directoryTemplate"),
                parameterTemplate = (DataTemplate)FindResource("parameterTemplate")
            };
            // Rows are grouped by the CListViewGroupDesc of each entry. Each group's Name is that
            // object, which the group header handlers read back.
            ListCollectionView tmpView = new ListCollectionView(m_entries);
            tmpView.GroupDescriptions.Add(new PropertyGroupDescription("group"));
            ItemsSource = tmpView;
            ScaleTransform tmpZoom = new ScaleTransform();
            BindingOperations.SetBinding(tmpZoom, ScaleTransform.ScaleXProperty, new Binding("zoomFactor") { Source = CZoomFactor.globalZoomFactor });
            BindingOperations.SetBinding(tmpZoom, ScaleTransform.ScaleYProperty, new Binding("zoomFactor") { Source = CZoomFactor.globalZoomFactor });
            LayoutTransform = tmpZoom;
            m_busyTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(CTV4ParameterImageProvider.DEVICE_BUSY_ICON_DELAY), DispatcherPriority.Normal, busyTimer_Tick, Dispatcher);
            // This DispatcherTimer constructor starts the timer at once, so it is stopped until a
            // busy entry starts it.
            m_busyTimer.Stop();
            // Without a database nothing is subscribed and the list is never filled.
            if (CProgramm.database == null)
            {
                return;
            }
            CTV4ApplicationControlManager.applicationControlManager.currentDirectoryChangedEvent += new EventHandler(rebuild);
            CTV4ApplicationControlManager.applicationControlManager.allChangedEvent += new EventHandler<CRebuildAllEventArgs>(rebuild);
            CTV4ApplicationControlManager.applicationControlManager.parametersRebuildAndTreeVisualsEvent += new EventHandler(refresh);
            CProgramm.database.userLevelChangedEvent += new EventHandler(rebuild);
            updateLanguage();
        }

        /// <summary>
        /// Shows the texts in the current language.
        /// </summary>
        public void updateLanguage()
        {
            m_ctrlNameColumn.Header = CGUIResourceManager.resourceManager.getString("strListColumnName");
            m_ctrlValueColumn.Header = CGUIResourceManager.resourceManager.getString("strListColumnValue");
            m_ctrlUnitColumn.Header = CGUIResourceManager.resourceManager.getString("strListColumnUnit");
            m_ctrlSourceColumn.Header = CGUIResourceManager.resourceManager.getString("strListColumnSource");
            rebuild(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds the column of an add-on, after the list's own columns and ordered by the add-on
        /// columns' order.
        /// </summary>
        public void insertListViewColumn(IAddOnListViewColumn a_column)
        {
            // The new column goes after every add-on column of lower or equal order. For example,
            // orders 1,3,3,5 and a new 3 give index 3, i.e. grid column m_nFixedColumns + 3.
            int nIndex = m_addOnColumns.Count(c => c.order <= a_column.order);
            m_addOnColumns.Insert(nIndex, a_column);
            m_ctrlGridView.Columns.Insert(m_nFixedColumns + nIndex, a_column.listViewColumn);
        }

        public bool containsListViewColumn(IAddOnListViewColumn a_column)
        {
            return m_addOnColumns.Contains(a_column);
        }

        public void removeListViewColumn(IAddOnListViewColumn a_column)
        {
            m_addOnColumns.Remove(a_column);
            m_ctrlGridView.Columns.Remove(a_column.listViewColumn);
        }

        private void rebuild(object sender, EventArgs e)
        {
            // Handlers are removed before the rows are dropped. Otherwise each rebuild would
            // subscribe again, and a parameter shown again would run the handler once per rebuild.
            foreach (CListViewEntry tmpEntry in m_entries.Where(x => x.treeNode.treeItemParameter != null))
            {
                tmpEntry.treeNode.treeItemParameter.parameterValueChangedEvent -= new TParameterValueChangedDelegate(parameter_parameterValueChangedEvent);
            }
            m_entries.Clear();
            ITV4DirectoryTreeNode tmpDirectory = CTV4ApplicationControlManager.applicationControlManager.currentDirectory;
            if (tmpDirectory == null)
            {
                return;
            }
            // Rows before the first separator fall under a group for the directory itself.
            CListViewGroupDesc tmpGroup = new CListViewGroupDesc(tmpDirectory);
            foreach (IBaseTreeNode tmpNode in tmpDirectory.getAllTreeNodesInDirectory(false).Where(n => n.isItemVisible))
            {
                if (tmpNode.treeItemType == TTreeItemTypes.TTI_SEPARATOR)
                {
                    // A separator only starts a new group and gets no row of its own.
                    tmpGroup = new CListViewGroupDesc(tmpNode);
                    tmpGroup.setGroupItemRef();
                    continue;
                }
                if (tmpNode.treeItemParameter != null)
                {
                    tmpNode.treeItemParameter.parameterValueChangedEvent += new TParameterValueChangedDelegate(parameter_parameterValueChangedEvent);
                }
                m_entries.Add(new CListViewEntry { treeNode = tmpNode, listView = this, group = tmpGroup });
            }
            // The event is raised at Loaded priority, after the new rows have been laid out. It is
            // not raised when there is no current directory.
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                if (currentDirectoryChangeCompletedEvent != null)
                {
                    currentDirectoryChangeCompletedEvent(this, EventArgs.Empty);
                }
            }));
        }

        private void refresh(object sender, EventArgs e)
        {
            foreach (CListViewEntry tmpEntry in m_entries)
            {
                tmpEntry.update();
                if (tmpEntry.isDeviceBusy)
                {
                    // The tick stops the timer and refreshes again, so refreshing repeats while
                    // any row stays busy.
                    m_busyTimer.Start();
                }
            }
        }

        private void busyTimer_Tick(object sender, EventArgs e)
        {
            m_busyTimer.Stop();
            refresh(sender, e);
        }

        private void parameter_parameterValueChangedEvent(IBaseParameter a_sender, EventArgs a_args)
        {
            // One parameter may be shown in several rows, so every matching row is updated.
            foreach (CListViewEntry tmpEntry in m_entries.Where(x => x.treeNode.treeItemParameter == a_sender))
            {
                tmpEntry.update();
                if (tmpEntry.isDeviceBusy)
                {
                    m_busyTimer.Start();
                }
            }
        }

        /// <summary>
        /// Opens the directory of the row, or edits its parameter when that is not locked.
        /// </summary>
        private void openEntry(CListViewEntry a_entry)
        {
            if (a_entry == null)
            {
                return;
            }
            if (a_entry.treeNode.treeItemType == TTreeItemTypes.TTI_DIRECTORY)
            {
                CTV4ApplicationControlManager.applicationControlManager.openDirectory((ITV4DirectoryTreeNode)a_entry.treeNode);
            }
            else if (!a_entry.treeNode.isItemLocked)
            {
                ((ITV4Parameter)a_entry.treeNode.treeItemParameter).edit(a_entry.treeNode);
                a_entry.update();
            }
        }

        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement tmpSource = e.OriginalSource as FrameworkElement;
            // Only double clicks inside a row open it; headers, group headers and empty space are
            // ignored.
            if (tmpSource != null && ItemsControl.ContainerFromElement(this, tmpSource) is ListViewItem)
            {
                openEntry(tmpSource.DataContext as CListViewEntry);
            }
        }

        private void listView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // With no selection, openEntry gets null and does nothing.
                openEntry(SelectedItem as CListViewEntry);
                e.Handled = true;
            }
        }

        private void listView_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag can only start from a press inside a row; a press elsewhere clears the start
            // point.
            m_dragStart = ItemsControl.ContainerFromElement(this, (DependencyObject)e.OriginalSource) is ListViewItem ? e.GetPosition(this) : (Point?)null;
        }

        /// <summary>
        /// Dragging selected rows starts a drag of their nodes through the manager.
        /// </summary>
        private void listView_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (m_dragStart == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            Vector tmpMove = e.GetPosition(this) - m_dragStart.Value;
            if (Math.Abs(tmpMove.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(tmpMove.Y) > SystemParameters.MinimumVerticalDragDistance)
            {
                // The start point is cleared first so that one press starts at most one drag.
                m_dragStart = null;
                // All selected rows are dragged, not just the row under the mouse.
                List<IBaseTreeNode> tmpNodes = SelectedItems.Cast<CListViewEntry>().Select(x => x.treeNode).ToList();
                if (tmpNodes.Count > 0)
                {
                    CTV4ApplicationControlManager.applicationControlManager.doDragNDrop(this, tmpNodes, TDragOperation.Copy);
                }
            }
        }

        private void groupHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CListViewGroupDesc tmpGroup = ((CollectionViewGroup)((FrameworkElement)sender).DataContext).Name as CListViewGroupDesc;
            // A double click only starts editing on groups whose name is editable.
            if (e.ClickCount == 2 && tmpGroup.isNameEditable)
            {
                tmpGroup.isInEditMode = true;
                e.Handled = true;
            }
        }

        private void groupHeaderTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TextBox tmpTextBox = (TextBox)sender;
            if (tmpTextBox.IsVisible)
            {
                // The box becomes visible when edit mode starts. Focusing it here is what lets
                // LostFocus end the edit.
                tmpTextBox.Focus();
                tmpTextBox.SelectAll();
            }
        }

        private void groupHeaderTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            (((CollectionViewGroup)((FrameworkElement)sender).DataContext).Name as CListViewGroupDesc).isInEditMode = false;
        }

        private void groupHeaderTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Escape)
            {
                BindingExpression tmpBinding = ((TextBox)sender).GetBindingExpression(TextBox.TextProperty);
                if (e.Key == Key.Enter)
                {
                    // Enter writes the text to the group. Escape reloads it from the group,
                    // dropping what was typed. Both leave edit mode.
                    tmpBinding.UpdateSource();
                }
                else
                {
                    tmpBinding.UpdateTarget();
                }
                (((CollectionViewGroup)((FrameworkElement)sender).DataContext).Name as CListViewGroupDesc).isInEditMode = false;
                e.Handled = true;
            }
        }
    }
}
