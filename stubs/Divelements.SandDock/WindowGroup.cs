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

namespace Divelements.SandDock;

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
    private static Style s_defaultStyle;
    private StackPanel m_tabPanel;
    private StackPanel m_barPanel;
    private FrameworkElement m_contentPart;
    private Window m_floatWindow;
    private Rect m_floatRect = Rect.Empty;
    private bool m_bFloating;
    private bool m_bExpanded;
    private bool m_bCollapsed;
    internal SplitContainer m_home;

    /// <summary>Constructor; the group's own style brings the default template before it is placed.</summary>
    public WindowGroup()
    {
        s_defaultStyle = s_defaultStyle ?? (Style)((ResourceDictionary)Application.LoadComponent(
            new Uri("/Divelements.SandDock;component/Themes/Generic.xaml", UriKind.Relative)))["windowGroupStyle"];
        Windows = new ObservableCollection<DockableWindow>();
        Windows.CollectionChanged += onWindowsChanged;
        Style = s_defaultStyle;
    }

    /// <summary>The windows of the group; they have the group as logical parent.</summary>
    public ObservableCollection<DockableWindow> Windows { get; private set; }

    /// <summary>The window shown.</summary>
    public DockableWindow SelectedWindow
    {
        get { return (DockableWindow)GetValue(SelectedWindowProperty); }
        set { SetValue(SelectedWindowProperty, value); }
    }

    internal bool isFloating => m_bFloating;

    internal bool isCollapsed => m_bCollapsed;

    internal DockSite site => ((Parent as SplitContainer) ?? m_home)?.Parent as DockSite;

    internal Rect floatRect => m_floatWindow == null ? m_floatRect : new Rect(m_floatWindow.Left, m_floatWindow.Top, m_floatWindow.Width, m_floatWindow.Height);

    /// <summary>The windows are the logical children.</summary>
    protected override IEnumerator LogicalChildren => Windows.ToList().GetEnumerator();

    internal bool allows(SplitContainer a_container) => Windows.All(w => w.DockingRules == null || w.DockingRules.allows(a_container.side));

    private void onWindowsChanged(object a_sender, NotifyCollectionChangedEventArgs a_args)
    {
        foreach (DockableWindow window in a_args.OldItems ?? new DockableWindow[0])
        {
            RemoveLogicalChild(window);
        }
        foreach (DockableWindow window in a_args.NewItems ?? new DockableWindow[0])
        {
            AddLogicalChild(window);
            window.setSituation(m_bFloating ? DockSituation.Floating : DockSituation.Docked);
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
        m_tabPanel = m_barPanel = null;
        m_contentPart = null;
        ContentPresenter presenter = SelectedWindow == null ? null : VisualTreeHelper.GetParent(SelectedWindow) as ContentPresenter;
        if (presenter != null)
        {
            presenter.Content = null;
            presenter.ApplyTemplate();
        }
    }

    /// <summary>Finds the template parts and wires the buttons.</summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        m_tabPanel = GetTemplateChild("PART_Tabs") as StackPanel;
        m_barPanel = GetTemplateChild("PART_Bar") as StackPanel;
        m_contentPart = GetTemplateChild("PART_Content") as FrameworkElement;
        wire("PART_CloseButton", (s, e) => SelectedWindow?.Close());
        wire("PART_PinButton", (s, e) =>
        {
            bool bPin = !Windows.Any(w => w.Pinned);
            m_bExpanded = false;
            Windows.ToList().ForEach(w => w.Pinned = bPin);
        });
        wire("PART_OptionsButton", (s, e) => site?.showWindowControls(SelectedWindow, (UIElement)s));
        updateParts();
    }

    private void wire(string a_strName, RoutedEventHandler a_handler)
    {
        ButtonBase button = GetTemplateChild(a_strName) as ButtonBase;
        if (button != null)
        {
            button.Click += a_handler;
        }
    }

    internal void updateState()
    {
        SplitContainer container = Parent as SplitContainer;
        Visibility = Windows.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        m_bCollapsed = container?.side != null && !m_bExpanded && Windows.Count > 0 && !Windows.Any(w => w.Pinned);
        updateParts();
        if (m_bFloating)
        {
            showFloating(false);
        }
        container?.relayout();
    }

    private void updateParts()
    {
        Dock? side = (Parent as SplitContainer)?.side;
        if (m_contentPart != null && m_barPanel != null && m_tabPanel != null)
        {
            m_contentPart.Visibility = m_bCollapsed ? Visibility.Collapsed : Visibility.Visible;
            m_barPanel.Visibility = m_bCollapsed ? Visibility.Visible : Visibility.Collapsed;
            m_barPanel.Orientation = side == Dock.Left || side == Dock.Right ? Orientation.Vertical : Orientation.Horizontal;
            m_tabPanel.Visibility = Windows.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
            fillTabs(m_barPanel, m_barPanel.Orientation == Orientation.Vertical);
            fillTabs(m_tabPanel, false);
        }
    }

    private void fillTabs(StackPanel a_panel, bool a_bRotate)
    {
        a_panel.Children.Clear();
        foreach (DockableWindow window in Windows)
        {
            ToggleButton tab = new ToggleButton { Tag = window, IsChecked = window == SelectedWindow, Padding = new Thickness(4, 1, 4, 1) };
            tab.SetResourceReference(StyleProperty, ToolBar.ToggleButtonStyleKey);
            tab.SetBinding(ContentControl.ContentProperty, new Binding("Title") { Source = window });
            tab.LayoutTransform = a_bRotate ? new RotateTransform(90) : null;
            tab.Click += (s, e) =>
            {
                tab.IsChecked = true;
                show(window, m_bCollapsed ? WindowOpenMethod.OnScreenActivate : WindowOpenMethod.OnScreenSelect);
            };
            a_panel.Children.Add(tab);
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
        m_floatWindow?.Activate();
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
        DockSite site = this.site;
        SplitContainer container = Parent as SplitContainer;
        if (container != null)
        {
            m_home = container;
            container.Children.Remove(this);
        }
        Size size = SelectedWindow != null ? SelectedWindow.FloatingSize : Size.Empty;
        m_floatRect = new Rect(valid(a_fX, double.NaN), valid(a_fY, double.NaN), valid(a_fWidth, valid(size.Width, 300), true), valid(a_fHeight, valid(size.Height, 250), true));
        if (m_floatWindow != null)
        {
            applyFloatRect();
        }
        m_bFloating = true;
        m_bExpanded = false;
        if (site != null && !site.m_floatingGroups.Contains(this))
        {
            site.m_floatingGroups.Add(this);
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
            m_floatWindow?.Hide();
            return;
        }
        if (m_floatWindow == null)
        {
            DockSite site = this.site;
            Window owner = site == null ? null : Window.GetWindow(site);
            m_floatWindow = new Window { WindowStyle = WindowStyle.ToolWindow, ShowInTaskbar = false, Content = this };
            m_floatWindow.WindowStartupLocation = double.IsNaN(m_floatRect.X) ? WindowStartupLocation.CenterOwner : WindowStartupLocation.Manual;
            m_floatWindow.Owner = owner != null && new WindowInteropHelper(owner).Handle != IntPtr.Zero ? owner : null;
            m_floatWindow.SetBinding(Window.TitleProperty, new Binding("SelectedWindow.Title") { Source = this });
            m_floatWindow.SetBinding(DataContextProperty, new Binding("DataContext") { Source = site });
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
            Window window = m_floatWindow;
            m_floatRect = floatRect;
            m_floatWindow = null;
            window.Closed -= onFloatWindowClosed;
            window.Content = null;
            window.Close();
        }
        site?.m_floatingGroups.Remove(this);
        m_bFloating = false;
    }

    /// <summary>Docks a floating group back into the container it came from (or the left one).</summary>
    internal void dock()
    {
        SplitContainer target = m_home != null && allows(m_home) ? m_home : site?.findContainer(this);
        if (target != null)
        {
            closeFloatWindow();
            target.Children.Add(this);
            Windows.ToList().ForEach(w => w.setSituation(DockSituation.Docked));
        }
    }

    /// <summary>Takes an unused group out of its container or closes its floating window.</summary>
    internal void remove()
    {
        closeFloatWindow();
        (Parent as SplitContainer)?.Children.Remove(this);
    }
}
