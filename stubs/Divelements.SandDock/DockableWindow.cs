// Small working replacement of the SandDock docking library: only the members the program uses.
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Divelements.SandDock
{
    /// <summary>
    /// A window of the docking layout hosting one child; it lives in a window group (its logical
    /// parent), which is docked or floating. A closed window leaves its group and returns there on Open.
    /// </summary>
    public class DockableWindow : Decorator
    {
        /// <summary>The title shown in the group's title bar and tabs.</summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DockableWindow), new PropertyMetadata(""));
        private static readonly DependencyPropertyKey DockSituationPropertyKey = DependencyProperty.RegisterReadOnly("DockSituation", typeof(DockSituation), typeof(DockableWindow),
            new PropertyMetadata(DockSituation.Docked, new PropertyChangedCallback(dockSituationChanged)));
        private bool m_bPinned = true;
        private DockSite m_hiddenSite;
        internal WindowGroup m_lastGroup;
        internal int m_nLastIndex;

        /// <summary>Constructor.</summary>
        public DockableWindow()
        {
            FloatingSize = new Size(300, 250);
        }

        private static void dockSituationChanged(DependencyObject a_object, DependencyPropertyChangedEventArgs a_args)
        {
            DockableWindow tmpWindow = (DockableWindow)a_object;
            if (tmpWindow.DockSituationChanged != null)
            {
                tmpWindow.DockSituationChanged(a_object, EventArgs.Empty);
            }
        }

        /// <summary>The title.</summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>Identity of the window in layouts.</summary>
        [TypeConverter(typeof(GuidConverter))]
        public Guid Guid { get; set; }

        /// <summary>Where the window may go; null allows everything.</summary>
        public DockingRules DockingRules { get; set; }

        /// <summary>Docked or floating (bindable).</summary>
        public DockSituation DockSituation
        {
            get { return (DockSituation)GetValue(DockSituationPropertyKey.DependencyProperty); }
        }

        /// <summary>Raised when DockSituation changes.</summary>
        public event EventHandler DockSituationChanged;

        /// <summary>Raised when the window is closed.</summary>
        public event EventHandler Closed;

        /// <summary>Size of the window when it floats.</summary>
        public Size FloatingSize { get; set; }

        /// <summary>Screen position when it floats; null lets the system place it.</summary>
        public Point? FloatingLocation { get; set; }

        /// <summary>False: the docked group collapses to a bar of titles until clicked.</summary>
        public bool Pinned
        {
            get { return m_bPinned; }
            set
            {
                m_bPinned = value;
                WindowGroup tmpGroup = Parent as WindowGroup;
                if (tmpGroup != null)
                {
                    tmpGroup.updateState();
                }
            }
        }

        internal void setSituation(DockSituation a_situation)
        {
            SetValue(DockSituationPropertyKey, a_situation);
        }

        internal void hide(DockSite a_site, WindowGroup a_group, int a_nIndex)
        {
            m_lastGroup = a_group;
            m_nLastIndex = a_nIndex;
            m_hiddenSite = a_site;
            if (m_hiddenSite != null)
            {
                m_hiddenSite.m_hidden.Add(this);
            }
        }

        internal void unhide()
        {
            if (m_hiddenSite != null)
            {
                m_hiddenSite.m_hidden.Remove(this);
            }
            m_hiddenSite = null;
            m_lastGroup = null;
        }

        /// <summary>Raises Closed, for a window the site's layout has hidden.</summary>
        internal void raiseClosed()
        {
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        /// <summary>Shows and selects the window (again where it was when closed).</summary>
        public void Open()
        {
            Open(WindowOpenMethod.OnScreenSelect);
        }

        /// <summary>Shows the window (again where it was when closed), selects or activates it.</summary>
        public void Open(WindowOpenMethod a_method)
        {
            WindowGroup tmpGroup = Parent as WindowGroup;
            if (tmpGroup == null && m_lastGroup != null)
            {
                tmpGroup = m_lastGroup;
                unhide();
                tmpGroup.Windows.Insert(Math.Min(Math.Max(0, m_nLastIndex), tmpGroup.Windows.Count), this);
            }
            if (tmpGroup != null)
            {
                tmpGroup.show(this, a_method);
            }
        }

        /// <summary>Hides the window: it leaves its group, remembering the place, and Closed is raised.</summary>
        public void Close()
        {
            WindowGroup tmpGroup = Parent as WindowGroup;
            if (tmpGroup == null)
            {
                return;
            }
            DockSite tmpSite = tmpGroup.site;
            int nIndex = tmpGroup.Windows.IndexOf(this);
            tmpGroup.Windows.Remove(this);
            hide(tmpSite, tmpGroup, nIndex);
            if (Closed != null)
            {
                Closed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Floats the window at FloatingLocation with FloatingSize: alone if its group holds others
        /// (and the rules allow it), else with its group.
        /// </summary>
        public void Float(WindowOpenMethod a_method)
        {
            Open(a_method);
            WindowGroup tmpGroup = Parent as WindowGroup;
            if (tmpGroup == null || (DockingRules != null && !DockingRules.allowsFloat))
            {
                return;
            }
            if (!tmpGroup.isFloating && tmpGroup.Windows.Count > 1 && (DockingRules == null || DockingRules.m_bFloatSingle))
            {
                WindowGroup tmpSingle = new WindowGroup { m_home = tmpGroup.Parent as SplitContainer };
                tmpGroup.Windows.Remove(this);
                tmpSingle.Windows.Add(this);
                tmpGroup = tmpSingle;
            }
            Point tmpLocation = FloatingLocation ?? new Point(double.NaN, double.NaN);
            tmpGroup.floatAt(tmpLocation.X, tmpLocation.Y, FloatingSize.Width, FloatingSize.Height, a_method);
        }

        /// <summary>Shows the window and docks its floating group back where it came from.</summary>
        public void Dock(WindowOpenMethod a_method)
        {
            Open(a_method);
            WindowGroup tmpGroup = Parent as WindowGroup;
            if (tmpGroup != null && tmpGroup.isFloating)
            {
                tmpGroup.dock();
            }
        }
    }

    /// <summary>The document window of the main container.</summary>
    public class DocumentWindow : DockableWindow
    {
    }
}
