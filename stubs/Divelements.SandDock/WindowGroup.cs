// Small working replacement of the SandDock docking library: only the members the program uses.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;

namespace Divelements.SandDock
{
    /// <summary>
    /// A group of dockable windows shown as tabs with a title bar (close, pin and options buttons).
    /// It sits in a split container or floats in its own small window; unpinned in a side container
    /// it collapses to a bar of titles that expands on a click.
    /// </summary>
    [ContentProperty("Windows")]
    public class WindowGroup : Control
    {
        /// <summary>The window shown.</summary>
        public static readonly DependencyProperty SelectedWindowProperty = DependencyProperty.Register("SelectedWindow", typeof(DockableWindow), typeof(WindowGroup),
            new PropertyMetadata(null, (d, e) => ((WindowGroup)d).updateState()));
        private static Style m_defaultStyle;
        private StackPanel m_ctrlTabPanel;
        private StackPanel m_ctrlBarPanel;
        private FrameworkElement m_ctrlContentPart;
        private Window m_floatWindow;
        private Rect m_floatRect = Rect.Empty;
        private bool m_bFloating;
        private bool m_bExpanded;
        private bool m_bCollapsed;
        internal SplitContainer m_home;

        /// <summary>Constructor; the group's own style brings the default template before it is placed.</summary>
        public WindowGroup()
        {
            if (m_defaultStyle == null)
            {
                m_defaultStyle = (Style)((ResourceDictionary)Application.LoadComponent(
                    new Uri("/Divelements.SandDock;component/Themes/Generic.xaml", UriKind.Relative)))["windowGroupStyle"];
            }
            Windows = new ObservableCollection<DockableWindow>();
            Windows.CollectionChanged += onWindowsChanged;
            Style = m_defaultStyle;
        }

        /// <summary>The windows of the group; they have the group as logical parent.</summary>
        public ObservableCollection<DockableWindow> Windows { get; private set; }

        /// <summary>The window shown.</summary>
        public DockableWindow SelectedWindow
        {
            get { return (DockableWindow)GetValue(SelectedWindowProperty); }
            set { SetValue(SelectedWindowProperty, value); }
        }

        internal bool isFloating
        {
            get { return m_bFloating; }
        }

        internal bool isCollapsed
        {
            get { return m_bCollapsed; }
        }

        internal DockSite site
        {
            get
            {
                SplitContainer tmpContainer = (Parent as SplitContainer) ?? m_home;
                return tmpContainer == null ? null : tmpContainer.Parent as DockSite;
            }
        }

        internal Rect floatRect
        {
            get { return m_floatWindow == null ? m_floatRect : new Rect(m_floatWindow.Left, m_floatWindow.Top, m_floatWindow.Width, m_floatWindow.Height); }
        }

        /// <summary>The windows are the logical children.</summary>
        protected override IEnumerator LogicalChildren
        {
            get { return Windows.ToList().GetEnumerator(); }
        }

        internal bool allows(SplitContainer a_container)
        {
            return Windows.All(w => w.DockingRules == null || w.DockingRules.allows(a_container.side));
        }

        private void onWindowsChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
        {
            foreach (DockableWindow tmpWindow in a_args.OldItems ?? new DockableWindow[0])
            {
                RemoveLogicalChild(tmpWindow);
            }
            foreach (DockableWindow tmpWindow in a_args.NewItems ?? new DockableWindow[0])
            {
                AddLogicalChild(tmpWindow);
                tmpWindow.setSituation(m_bFloating ? DockSituation.Floating : DockSituation.Docked);
            }
            if (!Windows.Contains(SelectedWindow))
            {
                SelectedWindow = Windows.FirstOrDefault();
            }
            updateState();
        }

        /// <summary>Releases the selected window from the presenter of the old template, so the new one can show it.</summary>
        protected override void OnTemplateChanged(ControlTemplate a_oldTemplate, ControlTemplate a_newTemplate)
        {
            base.OnTemplateChanged(a_oldTemplate, a_newTemplate);
            m_ctrlTabPanel = m_ctrlBarPanel = null;
            m_ctrlContentPart = null;
            ContentPresenter tmpPresenter = SelectedWindow == null ? null : VisualTreeHelper.GetParent(SelectedWindow) as ContentPresenter;
            if (tmpPresenter != null)
            {
                tmpPresenter.Content = null;
                tmpPresenter.ApplyTemplate();
            }
        }

        /// <summary>Finds the template parts and wires the buttons.</summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_ctrlTabPanel = GetTemplateChild("PART_Tabs") as StackPanel;
            m_ctrlBarPanel = GetTemplateChild("PART_Bar") as StackPanel;
            m_ctrlContentPart = GetTemplateChild("PART_Content") as FrameworkElement;
            wire("PART_CloseButton", (s, e) =>
            {
                if (SelectedWindow != null)
                {
                    SelectedWindow.Close();
                }
            });
            wire("PART_PinButton", (s, e) =>
            {
                bool bPin = !Windows.Any(w => w.Pinned);
                m_bExpanded = false;
                Windows.ToList().ForEach(w => w.Pinned = bPin);
            });
            wire("PART_OptionsButton", (s, e) =>
            {
                DockSite tmpSite = site;
                if (tmpSite != null)
                {
                    tmpSite.showWindowControls(SelectedWindow, (UIElement)s);
                }
            });
            updateParts();
        }

        private void wire(string a_strName, RoutedEventHandler a_handler)
        {
            ButtonBase tmpButton = GetTemplateChild(a_strName) as ButtonBase;
            if (tmpButton != null)
            {
                tmpButton.Click += a_handler;
            }
        }

        internal void updateState()
        {
            SplitContainer tmpContainer = Parent as SplitContainer;
            Visibility = Windows.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            m_bCollapsed = tmpContainer != null && tmpContainer.side != null && !m_bExpanded && Windows.Count > 0 && !Windows.Any(w => w.Pinned);
            updateParts();
            if (m_bFloating)
            {
                showFloating(false);
            }
            if (tmpContainer != null)
            {
                tmpContainer.relayout();
            }
        }

        private void updateParts()
        {
            SplitContainer tmpContainer = Parent as SplitContainer;
            Dock? tmpSide = tmpContainer == null ? null : tmpContainer.side;
            if (m_ctrlContentPart != null && m_ctrlBarPanel != null && m_ctrlTabPanel != null)
            {
                m_ctrlContentPart.Visibility = m_bCollapsed ? Visibility.Collapsed : Visibility.Visible;
                m_ctrlBarPanel.Visibility = m_bCollapsed ? Visibility.Visible : Visibility.Collapsed;
                m_ctrlBarPanel.Orientation = tmpSide == Dock.Left || tmpSide == Dock.Right ? Orientation.Vertical : Orientation.Horizontal;
                m_ctrlTabPanel.Visibility = Windows.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
                fillTabs(m_ctrlBarPanel, m_ctrlBarPanel.Orientation == Orientation.Vertical);
                fillTabs(m_ctrlTabPanel, false);
            }
        }

        private void fillTabs(StackPanel a_panel, bool a_bRotate)
        {
            a_panel.Children.Clear();
            foreach (DockableWindow tmpWindow in Windows)
            {
                ToggleButton tmpTab = new ToggleButton { Tag = tmpWindow, IsChecked = tmpWindow == SelectedWindow, Padding = new Thickness(4, 1, 4, 1) };
                tmpTab.SetResourceReference(StyleProperty, ToolBar.ToggleButtonStyleKey);
                tmpTab.SetBinding(ContentControl.ContentProperty, new Binding("Title") { Source = tmpWindow });
                tmpTab.LayoutTransform = a_bRotate ? new RotateTransform(90) : null;
                tmpTab.Click += (s, e) =>
                {
                    tmpTab.IsChecked = true;
                    show(tmpWindow, m_bCollapsed ? WindowOpenMethod.OnScreenActivate : WindowOpenMethod.OnScreenSelect);
                };
                a_panel.Children.Add(tmpTab);
            }
        }

        /// <summary>Selects a window; activating also expands a collapsed group and activates its floating window.</summary>
        internal void show(DockableWindow a_window, WindowOpenMethod a_method)
        {
            SelectedWindow = a_window;
            if (a_method != WindowOpenMethod.OnScreenActivate)
            {
                return;
            }
            if (m_bCollapsed)
            {
                m_bExpanded = true;
                updateState();
            }
            if (m_floatWindow != null)
            {
                m_floatWindow.Activate();
            }
        }

        /// <summary>An expanded unpinned group collapses when the mouse leaves and the focus is not in it.</summary>
        protected override void OnMouseLeave(MouseEventArgs a_args)
        {
            base.OnMouseLeave(a_args);
            if (m_bExpanded && !IsKeyboardFocusWithin)
            {
                m_bExpanded = false;
                updateState();
            }
        }

        /// <summary>Floats the group in its own window (NaN bounds: the window's FloatingSize, a system position).</summary>
        public void Float(Rect a_bounds, WindowOpenMethod a_method)
        {
            floatAt(a_bounds.X, a_bounds.Y, a_bounds.Width, a_bounds.Height, a_method);
        }

        internal void floatAt(double a_fX, double a_fY, double a_fWidth, double a_fHeight, WindowOpenMethod a_method)
        {
            DockSite tmpSite = site;
            SplitContainer tmpContainer = Parent as SplitContainer;
            if (tmpContainer != null)
            {
                m_home = tmpContainer;
                tmpContainer.Children.Remove(this);
            }
            Size tmpSize = SelectedWindow != null ? SelectedWindow.FloatingSize : Size.Empty;
            m_floatRect = new Rect(valid(a_fX, double.NaN), valid(a_fY, double.NaN), valid(a_fWidth, valid(tmpSize.Width, 300), true), valid(a_fHeight, valid(tmpSize.Height, 250), true));
            if (m_floatWindow != null)
            {
                applyFloatRect();
            }
            m_bFloating = true;
            m_bExpanded = false;
            if (tmpSite != null && !tmpSite.m_floatingGroups.Contains(this))
            {
                tmpSite.m_floatingGroups.Add(this);
            }
            updateState();
            showFloating(a_method == WindowOpenMethod.OnScreenActivate);
            Windows.ToList().ForEach(w => w.setSituation(DockSituation.Floating));
        }

        private static double valid(double a_fValue, double a_fDefault, bool a_bPositive = false)
        {
            return double.IsNaN(a_fValue) || double.IsInfinity(a_fValue) || (a_bPositive && a_fValue <= 0) ? a_fDefault : a_fValue;
        }

        private void applyFloatRect()
        {
            m_floatWindow.Left = m_floatRect.X;
            m_floatWindow.Top = m_floatRect.Y;
            m_floatWindow.Width = m_floatRect.Width;
            m_floatWindow.Height = m_floatRect.Height;
        }

        private void showFloating(bool a_bActivate)
        {
            if (Windows.Count == 0)
            {
                if (m_floatWindow != null)
                {
                    m_floatWindow.Hide();
                }
                return;
            }
            if (m_floatWindow == null)
            {
                DockSite tmpSite = site;
                Window tmpOwner = tmpSite == null ? null : Window.GetWindow(tmpSite);
                m_floatWindow = new Window { WindowStyle = WindowStyle.ToolWindow, ShowInTaskbar = false, Content = this };
                m_floatWindow.WindowStartupLocation = double.IsNaN(m_floatRect.X) ? WindowStartupLocation.CenterOwner : WindowStartupLocation.Manual;
                m_floatWindow.Owner = tmpOwner != null && new WindowInteropHelper(tmpOwner).Handle != IntPtr.Zero ? tmpOwner : null;
                m_floatWindow.SetBinding(Window.TitleProperty, new Binding("SelectedWindow.Title") { Source = this });
                m_floatWindow.SetBinding(DataContextProperty, new Binding("DataContext") { Source = tmpSite });
                m_floatWindow.Closed += onFloatWindowClosed;
                applyFloatRect();
            }
            if (!m_floatWindow.IsVisible)
            {
                m_floatWindow.ShowActivated = a_bActivate;
                m_floatWindow.Show();
            }
            else if (a_bActivate)
            {
                m_floatWindow.Activate();
            }
        }

        private void onFloatWindowClosed(object a_sender, EventArgs a_args)
        {
            m_floatRect = floatRect;
            m_floatWindow.Content = null;
            m_floatWindow = null;
            m_bFloating = false;
            Windows.ToList().ForEach(w => w.Close());
            m_bFloating = true;
        }

        /// <summary>Leaves the floating state: closes the floating window without closing the windows.</summary>
        private void closeFloatWindow()
        {
            if (m_floatWindow != null)
            {
                Window tmpWindow = m_floatWindow;
                m_floatRect = floatRect;
                m_floatWindow = null;
                tmpWindow.Closed -= onFloatWindowClosed;
                tmpWindow.Content = null;
                tmpWindow.Close();
            }
            DockSite tmpSite = site;
            if (tmpSite != null)
            {
                tmpSite.m_floatingGroups.Remove(this);
            }
            m_bFloating = false;
        }

        /// <summary>Docks a floating group back into the container it came from (or the left one).</summary>
        internal void dock()
        {
            SplitContainer tmpTarget = m_home;
            if (tmpTarget == null || !allows(tmpTarget))
            {
                DockSite tmpSite = site;
                tmpTarget = tmpSite == null ? null : tmpSite.findContainer(this);
            }
            if (tmpTarget != null)
            {
                closeFloatWindow();
                tmpTarget.Children.Add(this);
                Windows.ToList().ForEach(w => w.setSituation(DockSituation.Docked));
            }
        }

        /// <summary>Takes an unused group out of its container or closes its floating window.</summary>
        internal void remove()
        {
            closeFloatWindow();
            SplitContainer tmpContainer = Parent as SplitContainer;
            if (tmpContainer != null)
            {
                tmpContainer.Children.Remove(this);
            }
        }
    }
}
