// Small working replacement of the SandDock docking library: only the members the program uses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Divelements.SandDock;

/// <summary>Where a window is shown.</summary>
public enum DockSituation
{
    /// <summary>In a split container of the site.</summary>
    Docked,
    /// <summary>In its own small window.</summary>
    Floating
}

/// <summary>How a window is brought on screen.</summary>
public enum WindowOpenMethod
{
    /// <summary>Shown and selected in its group.</summary>
    OnScreenSelect,
    /// <summary>Shown, selected, expanded and its window activated.</summary>
    OnScreenActivate
}

/// <summary>Where a window may be docked or floated.</summary>
public class DockingRules
{
    private readonly bool m_bAllowDocument;
    internal readonly bool m_bFloatGrouped;
    internal readonly bool m_bFloatSingle;

    /// <summary>Rules: docked in the main (document) container, floating with its group, floating alone. All sides are allowed.</summary>
    public DockingRules(bool a_bAllowDocument, bool a_bAllowFloatGrouped, bool a_bAllowFloatSingle)
    {
        m_bAllowDocument = a_bAllowDocument;
        m_bFloatGrouped = a_bAllowFloatGrouped;
        m_bFloatSingle = a_bAllowFloatSingle;
        AllowDockTop = AllowDockLeft = AllowDockBottom = AllowDockRight = true;
    }

    /// <summary>Docking at the top is allowed.</summary>
    public bool AllowDockTop { get; set; }
    /// <summary>Docking at the left is allowed.</summary>
    public bool AllowDockLeft { get; set; }
    /// <summary>Docking at the bottom is allowed.</summary>
    public bool AllowDockBottom { get; set; }
    /// <summary>Docking at the right is allowed.</summary>
    public bool AllowDockRight { get; set; }

    internal bool allowsFloat => m_bFloatGrouped || m_bFloatSingle;

    internal bool allows(Dock? a_side) => a_side == null ? m_bAllowDocument : a_side == Dock.Top ? AllowDockTop
        : a_side == Dock.Left ? AllowDockLeft : a_side == Dock.Bottom ? AllowDockBottom : AllowDockRight;
}

/// <summary>Data of the ShowWindowControls event: the handler may set the context menu the site then shows.</summary>
public class ShowWindowControlsEventArgs : EventArgs
{
    internal ShowWindowControlsEventArgs(DockableWindow a_window)
    {
        Window = a_window;
    }

    /// <summary>The window whose controls are requested.</summary>
    public DockableWindow Window { get; private set; }
    /// <summary>The menu to show, null for none.</summary>
    public ContextMenu ContextMenu { get; set; }
}

/// <summary>
/// Root of the docking layout: split containers with a Dock value take ContentSize at their side
/// (in child order, resizable by dragging the gap), the one without fills the rest.
/// </summary>
public class DockSite : Panel
{
    /// <summary>Side of a split container.</summary>
    public static readonly DependencyProperty DockProperty = DependencyProperty.RegisterAttached("Dock", typeof(Dock), typeof(DockSite),
        new FrameworkPropertyMetadata(Dock.Left, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
    /// <summary>Width (left, right) or height (top, bottom) of a docked split container.</summary>
    public static readonly DependencyProperty ContentSizeProperty = DependencyProperty.RegisterAttached("ContentSize", typeof(double), typeof(DockSite),
        new FrameworkPropertyMetadata(200.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
    internal const double BAR = 24;
    internal const double GAP = 4;
    private const string LAYOUT_TAG = "SDL1";
    internal readonly List<WindowGroup> m_floatingGroups = new List<WindowGroup>();
    internal readonly List<DockableWindow> m_hidden = new List<DockableWindow>();
    private readonly Dictionary<SplitContainer, Rect> m_splitters = new Dictionary<SplitContainer, Rect>();
    private SplitContainer m_drag;

    /// <summary>Constructor.</summary>
    public DockSite()
    {
        SetResourceReference(BackgroundProperty, SystemColors.ControlBrushKey);
    }

    /// <summary>Gets the side of a split container.</summary>
    public static Dock GetDock(UIElement a_element) => (Dock)a_element.GetValue(DockProperty);
    /// <summary>Sets the side of a split container.</summary>
    public static void SetDock(UIElement a_element, Dock a_value) => a_element.SetValue(DockProperty, a_value);
    /// <summary>Gets the size of a docked split container.</summary>
    public static double GetContentSize(UIElement a_element) => (double)a_element.GetValue(ContentSizeProperty);
    /// <summary>Sets the size of a docked split container.</summary>
    public static void SetContentSize(UIElement a_element, double a_value) => a_element.SetValue(ContentSizeProperty, a_value);

    /// <summary>Raised when a window's options button is pressed; the menu the handler sets is shown.</summary>
    public event EventHandler<ShowWindowControlsEventArgs> ShowWindowControls;

    internal IEnumerable<SplitContainer> containers => InternalChildren.OfType<SplitContainer>();

    /// <summary>All windows of the site: docked, floating and closed ones.</summary>
    public IEnumerable<DockableWindow> GetAllWindows()
    {
        return containers.SelectMany(c => c.Children.OfType<WindowGroup>()).Concat(m_floatingGroups).SelectMany(g => g.Windows).Concat(m_hidden).ToList();
    }

    /// <summary>
    /// The layout as text: container sizes and per window its group, side, index, selected, open,
    /// pinned, floating state and bounds; closed windows only with a_bIncludeClosed.
    /// </summary>
    public string GetLayout(bool a_bIncludeClosed)
    {
        StringBuilder text = new StringBuilder(LAYOUT_TAG);
        foreach (SplitContainer c in containers)
        {
            text.Append(string.Format(CultureInfo.InvariantCulture, "\nC;{0};{1}", sideName(c), GetContentSize(c)));
        }
        List<WindowGroup> groups = new List<WindowGroup>();
        foreach (DockableWindow window in GetAllWindows())
        {
            WindowGroup group = window.Parent as WindowGroup;
            bool bOpen = group != null;
            group = group ?? window.m_lastGroup;
            if (group == null || (!bOpen && !a_bIncludeClosed))
            {
                continue;
            }
            if (!groups.Contains(group))
            {
                groups.Add(group);
            }
            Rect bounds = group.floatRect;
            text.Append(string.Format(CultureInfo.InvariantCulture, "\nW;{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11}",
                window.Guid, groups.IndexOf(group), sideName(group.Parent as SplitContainer ?? group.m_home),
                bOpen ? group.Windows.IndexOf(window) : window.m_nLastIndex, group.SelectedWindow == window, bOpen,
                window.Pinned, group.isFloating, bounds.X, bounds.Y, bounds.Width, bounds.Height));
        }
        return text.ToString();
    }

    /// <summary>Restores a layout of GetLayout; unknown windows, bad lines and other texts are skipped.</summary>
    public void SetLayout(string a_strLayout)
    {
        string[] lines = (a_strLayout ?? "").Split('\n');
        if (lines[0].Trim() != LAYOUT_TAG)
        {
            return;
        }
        Dictionary<Guid, DockableWindow> windows = GetAllWindows().GroupBy(w => w.Guid).ToDictionary(g => g.Key, g => g.First());
        List<string[]> windowLines = new List<string[]>();
        foreach (string[] f in lines.Skip(1).Select(l => l.Trim().Split(';')))
        {
            if (f.Length == 3 && f[0] == "C" && container(f[1]) != null && isNumber(f[2]) && number(f[2]) > 0)
            {
                SetContentSize(container(f[1]), number(f[2]));
            }
            else if (f.Length == 13 && f[0] == "W" && Guid.TryParse(f[1], out Guid id) && windows.ContainsKey(id) && int.TryParse(f[2], out _)
                && int.TryParse(f[4], out _) && f.Skip(5).Take(4).All(b => bool.TryParse(b, out _)) && f.Skip(9).All(isNumber))
            {
                windowLines.Add(f);
            }
        }
        List<WindowGroup> oldGroups = new List<WindowGroup>();
        foreach (IGrouping<int, string[]> entries in windowLines.GroupBy(f => int.Parse(f[2])).OrderBy(g => g.Key))
        {
            WindowGroup group = new WindowGroup();
            foreach (string[] f in entries.OrderBy(e => int.Parse(e[4])))
            {
                DockableWindow window = windows[Guid.Parse(f[1])];
                oldGroups.Add(window.Parent as WindowGroup ?? window.m_lastGroup);
                bool bWasOpen = window.Parent is WindowGroup;
                (window.Parent as WindowGroup)?.Windows.Remove(window);
                window.unhide();
                window.Pinned = bool.Parse(f[7]);
                if (bool.Parse(f[6]))
                {
                    group.Windows.Add(window);
                    group.SelectedWindow = bool.Parse(f[5]) ? window : group.SelectedWindow;
                }
                else
                {
                    window.hide(this, group, int.Parse(f[4]));
                    if (bWasOpen)
                    {
                        // As DockableWindow.Close does, so the window's owner sees it closed.
                        window.raiseClosed();
                    }
                }
            }
            string[] first = entries.First();
            SplitContainer home = container(first[3]) ?? findContainer(group);
            if (home != null && bool.Parse(first[8]))
            {
                group.m_home = home;
                group.floatAt(number(first[9]), number(first[10]), number(first[11]), number(first[12]), WindowOpenMethod.OnScreenSelect);
            }
            else
            {
                home?.Children.Add(group);
            }
        }
        foreach (WindowGroup old in oldGroups.Where(g => g != null && g.Windows.Count == 0 && !windows.Values.Any(w => w.m_lastGroup == g)).Distinct())
        {
            old.remove();
        }
    }

    private static bool isNumber(string a_strText) => double.TryParse(a_strText, NumberStyles.Float, CultureInfo.InvariantCulture, out _);

    private static double number(string a_strText) => double.Parse(a_strText, NumberStyles.Float, CultureInfo.InvariantCulture);

    private static string sideName(SplitContainer a_container) => a_container == null ? "" : (a_container.side?.ToString() ?? "Main");

    private SplitContainer container(string a_strSide) => containers.FirstOrDefault(c => sideName(c) == a_strSide);

    internal SplitContainer findContainer(WindowGroup a_group)
    {
        return containers.Where(c => c.side != null && a_group.allows(c)).OrderBy(c => c.side == Dock.Left ? 0 : 1).FirstOrDefault()
            ?? containers.FirstOrDefault(c => c.side == null);
    }

    internal void showWindowControls(DockableWindow a_window, UIElement a_target)
    {
        ShowWindowControlsEventArgs args = new ShowWindowControlsEventArgs(a_window);
        ShowWindowControls?.Invoke(this, args);
        if (args.ContextMenu != null)
        {
            args.ContextMenu.PlacementTarget = a_target;
            args.ContextMenu.Placement = PlacementMode.Bottom;
            args.ContextMenu.IsOpen = true;
        }
    }

    internal static double finite(double a_fValue) => double.IsInfinity(a_fValue) || double.IsNaN(a_fValue) ? 0 : a_fValue;

    internal static Rect cut(ref Rect a_rest, Dock a_side, double a_fLength)
    {
        Rect r = a_rest;
        if (a_side == Dock.Left || a_side == Dock.Right)
        {
            double w = Math.Max(0, Math.Min(a_fLength, r.Width));
            a_rest = new Rect(a_side == Dock.Left ? r.X + w : r.X, r.Y, r.Width - w, r.Height);
            return new Rect(a_side == Dock.Left ? r.X : r.Right - w, r.Y, w, r.Height);
        }
        double h = Math.Max(0, Math.Min(a_fLength, r.Height));
        a_rest = new Rect(r.X, a_side == Dock.Top ? r.Y + h : r.Y, r.Width, r.Height - h);
        return new Rect(r.X, a_side == Dock.Top ? r.Y : r.Bottom - h, r.Width, h);
    }

    internal static void place(UIElement a_element, Rect a_rect, bool a_bArrange)
    {
        if (a_bArrange) a_element.Arrange(a_rect); else a_element.Measure(a_rect.Size);
    }

    private void layout(Size a_size, bool a_bArrange)
    {
        Rect rest = new Rect(0, 0, finite(a_size.Width), finite(a_size.Height));
        m_splitters.Clear();
        foreach (SplitContainer container in containers.Where(c => c.side != null))
        {
            Dock side = container.side.Value;
            double fOpen = container.hasOpen ? GetContentSize(container) : 0;
            Rect slot = cut(ref rest, side, fOpen + (container.hasCollapsed ? BAR : 0));
            Rect splitter = cut(ref rest, side, fOpen > 0 ? GAP : 0);
            if (fOpen > 0)
            {
                m_splitters[container] = splitter;
            }
            place(container, slot, a_bArrange);
        }
        foreach (SplitContainer container in containers.Where(c => c.side == null))
        {
            place(container, rest, a_bArrange);
        }
    }

    protected override Size MeasureOverride(Size a_availableSize)
    {
        layout(a_availableSize, false);
        return new Size(finite(a_availableSize.Width), finite(a_availableSize.Height));
    }

    protected override Size ArrangeOverride(Size a_finalSize)
    {
        layout(a_finalSize, true);
        return a_finalSize;
    }

    private SplitContainer hitSplitter(MouseEventArgs a_args)
    {
        return a_args.OriginalSource == this ? m_splitters.FirstOrDefault(s => s.Value.Contains(a_args.GetPosition(this))).Key : null;
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs a_args)
    {
        base.OnMouseLeftButtonDown(a_args);
        m_drag = hitSplitter(a_args);
        a_args.Handled = m_drag != null && CaptureMouse();
    }

    protected override void OnMouseMove(MouseEventArgs a_args)
    {
        base.OnMouseMove(a_args);
        SplitContainer hit = m_drag ?? hitSplitter(a_args);
        bool bHorizontal = hit != null && (hit.side == Dock.Left || hit.side == Dock.Right);
        Cursor = hit == null ? null : bHorizontal ? Cursors.SizeWE : Cursors.SizeNS;
        if (m_drag != null)
        {
            Point p = a_args.GetPosition(this);
            Vector o = VisualTreeHelper.GetOffset(m_drag);
            Dock side = m_drag.side.Value;
            double fSize = side == Dock.Left ? p.X - o.X : side == Dock.Right ? o.X + m_drag.ActualWidth - p.X : side == Dock.Top ? p.Y - o.Y : o.Y + m_drag.ActualHeight - p.Y;
            fSize -= m_drag.hasCollapsed ? BAR : 0;
            SetContentSize(m_drag, Math.Max(20, Math.Min(fSize, (bHorizontal ? ActualWidth : ActualHeight) - 50)));
        }
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs a_args)
    {
        base.OnMouseLeftButtonUp(a_args);
        if (m_drag != null)
        {
            m_drag = null;
            ReleaseMouseCapture();
        }
    }
}
