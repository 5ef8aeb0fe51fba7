// Small working replacement of the Odyssey breadcrumb bar library: only the members the program uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Odyssey.Controls
{
    /// <summary>
    /// Breadcrumb bar: one crumb per entry on the path from the root, each with a drop-down of the
    /// entry's children. The bindings tell how to read an entry (evaluated with the entry as data context).
    /// </summary>
    public class BreadcrumbBar : Border
    {
        /// <summary>Raised when the path changes, by code or by the user.</summary>
        public static readonly RoutedEvent PathChangedEvent = EventManager.RegisterRoutedEvent("PathChanged", RoutingStrategy.Bubble,
            typeof(RoutedPropertyChangedEventHandler<string>), typeof(BreadcrumbBar));
        /// <summary>Progress 0..100, shown as a fill behind the crumbs.</summary>
        public static readonly DependencyProperty ProgressValueProperty = DependencyProperty.Register("ProgressValue", typeof(double), typeof(BreadcrumbBar),
            new PropertyMetadata(0.0, (d, e) => ((BreadcrumbBar)d).m_progressScale.ScaleX = Math.Max(0, Math.Min(100, (double)e.NewValue)) / 100));
        private static readonly DependencyProperty valueProperty = DependencyProperty.RegisterAttached("value", typeof(object), typeof(BreadcrumbBar));
        private readonly ScaleTransform m_progressScale = new ScaleTransform(0, 1);
        private readonly StackPanel m_ctrlCrumbPanel = new StackPanel { Orientation = Orientation.Horizontal };
        private List<object> m_entries = new List<object>();
        private object m_root;
        private string m_strPath = "";

        /// <summary>Constructor.</summary>
        public BreadcrumbBar()
        {
            SetResourceReference(BackgroundProperty, SystemColors.WindowBrushKey);
            SetResourceReference(BorderBrushProperty, SystemColors.ControlDarkBrushKey);
            BorderThickness = new Thickness(1);
            MinHeight = 24;
            Grid tmpGrid = new Grid();
            tmpGrid.Children.Add(new Rectangle { RenderTransform = m_progressScale, Fill = new SolidColorBrush(Color.FromArgb(0x60, 0x6C, 0xC0, 0x5A)) });
            tmpGrid.Children.Add(m_ctrlCrumbPanel);
            Child = tmpGrid;
        }

        /// <summary>Trace value of an entry (a path segment); without it the entry's text.</summary>
        public BindingBase TraceBinding { get; set; }
        /// <summary>Children of an entry (an enumerable).</summary>
        public BindingBase ItemsBinding { get; set; }
        /// <summary>Image of an entry (an ImageSource).</summary>
        public BindingBase ImageBinding { get; set; }
        /// <summary>Text of an entry; without it the entry's ToString.</summary>
        public BindingBase DisplayMemberBinding { get; set; }

        /// <summary>The root entry; setting it shows only the root crumb and raises PathChanged.</summary>
        public object Root
        {
            get { return m_root; }
            set
            {
                m_root = value;
                setEntries(value == null ? new List<object>() : new List<object> { value }, true);
            }
        }

        /// <summary>The entry at the end of the path.</summary>
        public object SelectedItem { get; private set; }

        /// <summary>
        /// Trace values from the root joined by "\". Set: resolved from the root as far as the
        /// segments match (a first segment that is not the root's is taken as a child of the root).
        /// </summary>
        public string Path
        {
            get { return m_strPath; }
            set { setEntries(resolve(value), false); }
        }

        /// <summary>Raised when the path changes; SelectedItem is already the new entry.</summary>
        public event RoutedPropertyChangedEventHandler<string> PathChanged
        {
            add { AddHandler(PathChangedEvent, value); }
            remove { RemoveHandler(PathChangedEvent, value); }
        }

        private List<object> resolve(string a_strPath)
        {
            List<object> tmpEntries = new List<object>();
            object tmpEntry = m_root;
            string[] tmpSegments = (a_strPath ?? "").Split('\\');
            for (int i = tmpEntry != null && tmpSegments[0] == traceOf(tmpEntry) ? 1 : 0; tmpEntry != null; i++)
            {
                tmpEntries.Add(tmpEntry);
                tmpEntry = i < tmpSegments.Length ? childrenOf(tmpEntry).FirstOrDefault(c => traceOf(c) == tmpSegments[i]) : null;
            }
            return tmpEntries;
        }

        /// <summary>
        /// Shows these entries as the path, updates SelectedItem and Path and raises PathChanged
        /// when the path text changed (or always with a_bForce).
        /// </summary>
        internal void setEntries(List<object> a_entries, bool a_bForce)
        {
            string strOld = m_strPath;
            m_entries = a_entries;
            SelectedItem = a_entries.LastOrDefault();
            m_strPath = string.Join("\\", a_entries.Select(traceOf));
            m_ctrlCrumbPanel.Children.Clear();
            for (int i = 0; i < a_entries.Count; i++)
            {
                m_ctrlCrumbPanel.Children.Add(new BreadcrumbButton(this, a_entries.Take(i + 1).ToList()));
            }
            if (a_bForce || strOld != m_strPath)
            {
                RaiseEvent(new RoutedPropertyChangedEventArgs<string>(strOld, m_strPath, PathChangedEvent));
            }
        }

        private static object evaluate(BindingBase a_binding, object a_entry)
        {
            if (a_binding == null)
            {
                return null;
            }
            FrameworkElement tmpHelper = new FrameworkElement { DataContext = a_entry };
            BindingOperations.SetBinding(tmpHelper, valueProperty, a_binding);
            return tmpHelper.GetValue(valueProperty);
        }

        private string traceOf(object a_entry)
        {
            return Convert.ToString(evaluate(TraceBinding, a_entry) ?? evaluate(DisplayMemberBinding, a_entry) ?? a_entry, CultureInfo.InvariantCulture);
        }

        internal IEnumerable<object> childrenOf(object a_entry)
        {
            IEnumerable tmpChildren = evaluate(ItemsBinding, a_entry) as IEnumerable;
            if (tmpChildren != null)
            {
                return tmpChildren.Cast<object>().ToList();
            }
            return new List<object>();
        }

        /// <summary>Image and text of an entry, bound with the entry as data context.</summary>
        internal FrameworkElement createLabel(object a_entry)
        {
            Image tmpImage = new Image { Width = 16, Height = 16, Margin = new Thickness(0, 0, 4, 0), Visibility = ImageBinding == null ? Visibility.Collapsed : Visibility.Visible };
            TextBlock tmpText = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Text = Convert.ToString(a_entry, CultureInfo.CurrentCulture) };
            if (ImageBinding != null)
            {
                tmpImage.SetBinding(Image.SourceProperty, ImageBinding);
            }
            if (DisplayMemberBinding != null)
            {
                tmpText.SetBinding(TextBlock.TextProperty, DisplayMemberBinding);
            }
            StackPanel tmpLabel = new StackPanel { Orientation = Orientation.Horizontal, DataContext = a_entry };
            tmpLabel.Children.Add(tmpImage);
            tmpLabel.Children.Add(tmpText);
            return tmpLabel;
        }
    }

    /// <summary>
    /// One crumb: a button with the entry's image and text (cuts the path back to it) and, if the
    /// entry has children, an arrow opening a drop-down of them (choosing one extends the path).
    /// </summary>
    public class BreadcrumbButton : StackPanel
    {
        /// <summary>Raised on the crumb when its drop-down opens or closes.</summary>
        public static readonly RoutedEvent DropDownOpenChangedEvent = EventManager.RegisterRoutedEvent("DropDownOpenChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(BreadcrumbButton));
        private readonly BreadcrumbBar m_bar;
        private readonly List<object> m_trail;

        internal BreadcrumbButton(BreadcrumbBar a_bar, List<object> a_trail)
        {
            m_bar = a_bar;
            m_trail = a_trail;
            Orientation = Orientation.Horizontal;
            addButton(a_bar.createLabel(a_trail.Last()), (s, e) => m_bar.setEntries(m_trail, false));
            addButton(new TextBlock { Text = "4", FontFamily = new FontFamily("Marlett"), VerticalAlignment = VerticalAlignment.Center }, openDropDown);
            updateArrow();
            // The entry's children change with the user level while the path stays: the arrow is
            // decided again after every layout pass.
            LayoutUpdated += (s, e) => updateArrow();
        }

        /// <summary>Shows the arrow, the second button, only while the entry has children.</summary>
        private void updateArrow()
        {
            Children[1].Visibility = m_bar.childrenOf(m_trail.Last()).Any() ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>Adds a handler of the attached DropDownOpenChanged event (XAML attribute on an ancestor).</summary>
        public static void AddDropDownOpenChangedHandler(DependencyObject a_element, RoutedEventHandler a_handler)
        {
            ((UIElement)a_element).AddHandler(DropDownOpenChangedEvent, a_handler);
        }

        /// <summary>True while the drop-down is open.</summary>
        public bool IsDropDownPressed { get; private set; }

        private void addButton(object a_content, RoutedEventHandler a_click)
        {
            Button tmpButton = new Button { Content = a_content, Focusable = false, Padding = new Thickness(3, 1, 3, 1) };
            tmpButton.SetResourceReference(StyleProperty, ToolBar.ButtonStyleKey);
            tmpButton.Click += a_click;
            Children.Add(tmpButton);
        }

        private void openDropDown(object a_sender, RoutedEventArgs a_args)
        {
            ContextMenu tmpMenu = new ContextMenu { PlacementTarget = (UIElement)a_sender, Placement = PlacementMode.Bottom };
            foreach (object tmpChild in m_bar.childrenOf(m_trail.Last()))
            {
                MenuItem tmpItem = new MenuItem { Header = m_bar.createLabel(tmpChild) };
                tmpItem.Click += (s, e) => m_bar.setEntries(m_trail.Concat(new[] { tmpChild }).ToList(), false);
                tmpMenu.Items.Add(tmpItem);
            }
            tmpMenu.Opened += (s, e) => setDropDownPressed(true);
            tmpMenu.Closed += (s, e) => setDropDownPressed(false);
            tmpMenu.IsOpen = true;
        }

        /// <summary>
        /// Raises DropDownOpenChanged with the crumb as source; a crumb the bar already replaced
        /// raises it through the bar, so the bar's listeners still hear that it closed.
        /// </summary>
        private void setDropDownPressed(bool a_bPressed)
        {
            IsDropDownPressed = a_bPressed;
            (Parent != null ? (UIElement)this : m_bar).RaiseEvent(new RoutedEventArgs(DropDownOpenChangedEvent, this));
        }
    }
}
