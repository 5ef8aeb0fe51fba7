// Small working replacement of the SandDock docking library: only the members the program uses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Divelements.SandDock
{
    /// <summary>
    /// Holds window groups (visual and logical children) side by side: stacked for a left or right
    /// container, in a row otherwise. Collapsed (unpinned) groups line up as thin bars at the outer edge.
    /// </summary>
    public class SplitContainer : Panel
    {
        internal Dock? side
        {
            get { return ReadLocalValue(DockSite.DockProperty) is Dock tmpDock ? tmpDock : (Dock?)null; }
        }

        private IEnumerable<WindowGroup> groups
        {
            get { return InternalChildren.OfType<WindowGroup>().Where(g => g.Visibility == Visibility.Visible); }
        }

        internal bool hasOpen
        {
            get { return groups.Any(g => !g.isCollapsed); }
        }

        internal bool hasCollapsed
        {
            get { return groups.Any(g => g.isCollapsed); }
        }

        /// <summary>Updates an added group and the layout of the site.</summary>
        protected override void OnVisualChildrenChanged(DependencyObject a_visualAdded, DependencyObject a_visualRemoved)
        {
            base.OnVisualChildrenChanged(a_visualAdded, a_visualRemoved);
            WindowGroup tmpGroup = a_visualAdded as WindowGroup;
            if (tmpGroup != null)
            {
                tmpGroup.updateState();
            }
            relayout();
        }

        internal void relayout()
        {
            InvalidateMeasure();
            UIElement tmpParent = VisualParent as UIElement;
            if (tmpParent != null)
            {
                tmpParent.InvalidateMeasure();
            }
        }

        /// <summary>Measures the groups.</summary>
        protected override Size MeasureOverride(Size a_availableSize)
        {
            layout(a_availableSize, false);
            return new Size(DockSite.finite(a_availableSize.Width), DockSite.finite(a_availableSize.Height));
        }

        /// <summary>Arranges the groups.</summary>
        protected override Size ArrangeOverride(Size a_finalSize)
        {
            layout(a_finalSize, true);
            return a_finalSize;
        }

        private void layout(Size a_size, bool a_bArrange)
        {
            Dock? tmpSide = side;
            bool bVertical = tmpSide == Dock.Left || tmpSide == Dock.Right;
            Rect tmpRest = new Rect(0, 0, DockSite.finite(a_size.Width), DockSite.finite(a_size.Height));
            List<WindowGroup> tmpCollapsed = groups.Where(g => g.isCollapsed).ToList();
            Rect tmpStrip = DockSite.cut(ref tmpRest, tmpSide ?? Dock.Left, tmpCollapsed.Count > 0 ? DockSite.BAR : 0);
            share(tmpCollapsed, tmpStrip, bVertical, a_bArrange);
            share(groups.Where(g => !g.isCollapsed).ToList(), tmpRest, bVertical, a_bArrange);
        }

        private static void share(List<WindowGroup> a_groups, Rect a_area, bool a_bVertical, bool a_bArrange)
        {
            double fLength = Math.Max(0, ((a_bVertical ? a_area.Height : a_area.Width) - DockSite.GAP * (a_groups.Count - 1)) / Math.Max(1, a_groups.Count));
            for (int i = 0; i < a_groups.Count; i++)
            {
                double fStart = i * (fLength + DockSite.GAP);
                Rect tmpRect = a_bVertical ? new Rect(a_area.X, a_area.Y + fStart, a_area.Width, fLength) : new Rect(a_area.X + fStart, a_area.Y, fLength, a_area.Height);
                DockSite.place(a_groups[i], tmpRect, a_bArrange);
            }
        }
    }
}
