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

namespace Divelements.SandDock
{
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

        internal bool allowsFloat
        {
            get { return m_bFloatGrouped || m_bFloatSingle; }
        }

        internal bool allows(Dock? a_side)
        {
            if (a_side == null)
            {
                return m_bAllowDocument;
            }
            if (a_side == Dock.Top)
            {
                return AllowDockTop;
            }
            if (a_side == Dock.Left)
            {
                return AllowDockLeft;
            }
            return a_side == Dock.Bottom ? AllowDockBottom : AllowDockRight;
        }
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
        public static Dock GetDock(UIElement a_element)
        {
            return (Dock)a_element.GetValue(DockProperty);
        }

        /// <summary>Sets the side of a split container.</summary>
        public static void SetDock(UIElement a_element, Dock a_value)
        {
            a_element.SetValue(DockProperty, a_value);
        }

        /// <summary>Gets the size of a docked split container.</summary>
        public static double GetContentSize(UIElement a_element)
        {
            return (double)a_element.GetValue(ContentSizeProperty);
        }

        /// <summary>Sets the size of a docked split container.</summary>
        public static void SetContentSize(UIElement a_element, double a_value)
        {
            a_element.SetValue(ContentSizeProperty, a_value);
        }

        /// <summary>Raised when a window's options button is pressed; the menu the handler sets is shown.</summary>
        public event EventHandler<ShowWindowControlsEventArgs> ShowWindowControls;

        internal IEnumerable<SplitContainer> containers
        {
            get { return InternalChildren.OfType<SplitContainer>(); }
        }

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
            StringBuilder tmpText = new StringBuilder(LAYOUT_TAG);
            foreach (SplitContainer tmpContainer in containers)
            {
                tmpText.Append(string.Format(CultureInfo.InvariantCulture, "\nC;{0};{1}", sideName(tmpContainer), GetContentSize(tmpContainer)));
            }
            List<WindowGroup> tmpGroups = new List<WindowGroup>();
            foreach (DockableWindow tmpWindow in GetAllWindows())
            {
                WindowGroup tmpGroup = tmpWindow.Parent as WindowGroup;
                bool bOpen = tmpGroup != null;
                tmpGroup = tmpGroup ?? tmpWindow.m_lastGroup;
                if (tmpGroup == null || (!bOpen && !a_bIncludeClosed))
                {
                    continue;
                }
                if (!tmpGroups.Contains(tmpGroup))
                {
                    tmpGroups.Add(tmpGroup);
                }
                Rect tmpBounds = tmpGroup.floatRect;
                tmpText.Append(string.Format(CultureInfo.InvariantCulture, "\nW;{0};{1};{2};{3};{4};{5};{6};{7};{8};{9};{10};{11}",
                    tmpWindow.Guid, tmpGroups.IndexOf(tmpGroup), sideName(tmpGroup.Parent as SplitContainer ?? tmpGroup.m_home),
                    bOpen ? tmpGroup.Windows.IndexOf(tmpWindow) : tmpWindow.m_nLastIndex, tmpGroup.SelectedWindow == tmpWindow, bOpen,
                    tmpWindow.Pinned, tmpGroup.isFloating, tmpBounds.X, tmpBounds.Y, tmpBounds.Width, tmpBounds.Height));
            }
            return tmpText.ToString();
        }

        /// <summary>Restores a layout of GetLayout; unknown windows, bad lines and other texts are skipped.</summary>
        public void SetLayout(string a_strLayout)
        {
            string[] tmpLines = (a_strLayout ?? "").Split('\n');
            if (tmpLines[0].Trim() != LAYOUT_TAG)
            {
                return;
            }
            Dictionary<Guid, DockableWindow> tmpWindows = GetAllWindows().GroupBy(w => w.Guid).ToDictionary(g => g.Key, g => g.First());
            List<string[]> tmpWindowLines = new List<string[]>();
            foreach (string[] tmpFields in tmpLines.Skip(1).Select(l => l.Trim().Split(';')))
            {
                if (tmpFields.Length == 3 && tmpFields[0] == "C" && container(tmpFields[1]) != null && isNumber(tmpFields[2]) && number(tmpFields[2]) > 0)
                {
                    SetContentSize(container(tmpFields[1]), number(tmpFields[2]));
                }
                else if (tmpFields.Length == 13 && tmpFields[0] == "W" && Guid.TryParse(tmpFields[1], out Guid tmpId) && tmpWindows.ContainsKey(tmpId)
                    && int.TryParse(tmpFields[2], out _) && int.TryParse(tmpFields[4], out _) && tmpFields.Skip(5).Take(4).All(b => bool.TryParse(b, out _))
                    && tmpFields.Skip(9).All(isNumber))
                {
                    tmpWindowLines.Add(tmpFields);
                }
            }
            List<WindowGroup> tmpOldGroups = new List<WindowGroup>();
            foreach (IGrouping<int, string[]> tmpEntries in tmpWindowLines.GroupBy(f => int.Parse(f[2])).OrderBy(g => g.Key))
            {
                WindowGroup tmpGroup = new WindowGroup();
                foreach (string[] tmpFields in tmpEntries.OrderBy(e => int.Parse(e[4])))
                {
                    DockableWindow tmpWindow = tmpWindows[Guid.Parse(tmpFields[1])];
                    WindowGroup tmpParent = tmpWindow.Parent as WindowGroup;
                    tmpOldGroups.Add(tmpParent ?? tmpWindow.m_lastGroup);
                    bool bWasOpen = tmpParent != null;
                    if (tmpParent != null)
                    {
                        tmpParent.Windows.Remove(tmpWindow);
                    }
                    tmpWindow.unhide();
                    tmpWindow.Pinned = bool.Parse(tmpFields[7]);
                    if (bool.Parse(tmpFields[6]))
                    {
                        tmpGroup.Windows.Add(tmpWindow);
                        tmpGroup.SelectedWindow = bool.Parse(tmpFields[5]) ? tmpWindow : tmpGroup.SelectedWindow;
                    }
                    else
                    {
                        tmpWindow.hide(this, tmpGroup, int.Parse(tmpFields[4]));
                        if (bWasOpen)
                        {
                            // As DockableWindow.Close does, so the window's owner sees it closed.
                            tmpWindow.raiseClosed();
                        }
                    }
                }
                string[] tmpFirst = tmpEntries.First();
                SplitContainer tmpHome = container(tmpFirst[3]) ?? findContainer(tmpGroup);
                if (tmpHome != null && bool.Parse(tmpFirst[8]))
                {
                    tmpGroup.m_home = tmpHome;
                    tmpGroup.floatAt(number(tmpFirst[9]), number(tmpFirst[10]), number(tmpFirst[11]), number(tmpFirst[12]), WindowOpenMethod.OnScreenSelect);
                }
                else if (tmpHome != null)
                {
                    tmpHome.Children.Add(tmpGroup);
                }
            }
            foreach (WindowGroup tmpOld in tmpOldGroups.Where(g => g != null && g.Windows.Count == 0 && !tmpWindows.Values.Any(w => w.m_lastGroup == g)).Distinct())
            {
                tmpOld.remove();
            }
        }

        private static bool isNumber(string a_strText)
        {
            return double.TryParse(a_strText, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
        }

        private static double number(string a_strText)
        {
            return double.Parse(a_strText, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static string sideName(SplitContainer a_container)
        {
            if (a_container == null)
            {
                return "";
            }
            Dock? tmpSide = a_container.side;
            return tmpSide == null ? "Main" : tmpSide.Value.ToString();
        }

        private SplitContainer container(string a_strSide)
        {
            return containers.FirstOrDefault(c => sideName(c) == a_strSide);
        }

        internal SplitContainer findContainer(WindowGroup a_group)
        {
            return containers.Where(c => c.side != null && a_group.allows(c)).OrderBy(c => c.side == Dock.Left ? 0 : 1).FirstOrDefault()
                ?? containers.FirstOrDefault(c => c.side == null);
        }

        internal void showWindowControls(DockableWindow a_window, UIElement a_target)
        {
            ShowWindowControlsEventArgs tmpArgs = new ShowWindowControlsEventArgs(a_window);
            if (ShowWindowControls != null)
            {
                ShowWindowControls(this, tmpArgs);
            }
            if (tmpArgs.ContextMenu != null)
            {
                tmpArgs.ContextMenu.PlacementTarget = a_target;
                tmpArgs.ContextMenu.Placement = PlacementMode.Bottom;
                tmpArgs.ContextMenu.IsOpen = true;
            }
        }

        internal static double finite(double a_fValue)
        {
            return double.IsInfinity(a_fValue) || double.IsNaN(a_fValue) ? 0 : a_fValue;
        }

        internal static Rect cut(ref Rect a_rest, Dock a_side, double a_fLength)
        {
            Rect tmpRect = a_rest;
            if (a_side == Dock.Left || a_side == Dock.Right)
            {
                double fWidth = Math.Max(0, Math.Min(a_fLength, tmpRect.Width));
                a_rest = new Rect(a_side == Dock.Left ? tmpRect.X + fWidth : tmpRect.X, tmpRect.Y, tmpRect.Width - fWidth, tmpRect.Height);
                return new Rect(a_side == Dock.Left ? tmpRect.X : tmpRect.Right - fWidth, tmpRect.Y, fWidth, tmpRect.Height);
            }
            double fHeight = Math.Max(0, Math.Min(a_fLength, tmpRect.Height));
            a_rest = new Rect(tmpRect.X, a_side == Dock.Top ? tmpRect.Y + fHeight : tmpRect.Y, tmpRect.Width, tmpRect.Height - fHeight);
            return new Rect(tmpRect.X, a_side == Dock.Top ? tmpRect.Y : tmpRect.Bottom - fHeight, tmpRect.Width, fHeight);
        }

        internal static void place(UIElement a_element, Rect a_rect, bool a_bArrange)
        {
            if (a_bArrange)
            {
                a_element.Arrange(a_rect);
            }
            else
            {
                a_element.Measure(a_rect.Size);
            }
        }

        private void layout(Size a_size, bool a_bArrange)
        {
            Rect tmpRest = new Rect(0, 0, finite(a_size.Width), finite(a_size.Height));
            m_splitters.Clear();
            foreach (SplitContainer tmpContainer in containers.Where(c => c.side != null))
            {
                Dock tmpSide = tmpContainer.side.Value;
                double fOpen = tmpContainer.hasOpen ? GetContentSize(tmpContainer) : 0;
                Rect tmpSlot = cut(ref tmpRest, tmpSide, fOpen + (tmpContainer.hasCollapsed ? BAR : 0));
                Rect tmpSplitter = cut(ref tmpRest, tmpSide, fOpen > 0 ? GAP : 0);
                if (fOpen > 0)
                {
                    m_splitters[tmpContainer] = tmpSplitter;
                }
                place(tmpContainer, tmpSlot, a_bArrange);
            }
            foreach (SplitContainer tmpContainer in containers.Where(c => c.side == null))
            {
                place(tmpContainer, tmpRest, a_bArrange);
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
            SplitContainer tmpHit = m_drag ?? hitSplitter(a_args);
            bool bHorizontal = tmpHit != null && (tmpHit.side == Dock.Left || tmpHit.side == Dock.Right);
            Cursor = tmpHit == null ? null : bHorizontal ? Cursors.SizeWE : Cursors.SizeNS;
            if (m_drag != null)
            {
                Point tmpPoint = a_args.GetPosition(this);
                Vector tmpOffset = VisualTreeHelper.GetOffset(m_drag);
                Dock tmpSide = m_drag.side.Value;
                double fSize;
                if (tmpSide == Dock.Left || tmpSide == Dock.Top)
                {
                    fSize = tmpSide == Dock.Left ? tmpPoint.X - tmpOffset.X : tmpPoint.Y - tmpOffset.Y;
                }
                else
                {
                    fSize = tmpSide == Dock.Right ? tmpOffset.X + m_drag.ActualWidth - tmpPoint.X : tmpOffset.Y + m_drag.ActualHeight - tmpPoint.Y;
                }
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
}
