using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// A number edited in a text box and, when its range is bounded, with a slider.
    /// </summary>
    public class CNumericSlider : UserControl
    {
        private TextBox m_ctrlTextBox = new TextBox { HorizontalContentAlignment = HorizontalAlignment.Right, VerticalContentAlignment = VerticalAlignment.Center };
        private Slider m_ctrlSlider = new Slider { Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        private ColumnDefinition m_textColumn = new ColumnDefinition();
        private double m_fMinimum = double.MinValue;
        private double m_fMaximum = double.MaxValue;
        private double m_fValue;
        private double m_fMinStepSize;
        private int m_nDecimalPlaces;
        private string m_strShownText;
        private bool m_bUpdating;

        /// <summary>
        /// Raised when the user changed the value (typed and confirmed, or moved the slider).
        /// </summary>
        public event EventHandler valueChangedEvent;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CNumericSlider()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(m_textColumn);
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            Grid.SetColumn(m_ctrlSlider, 1);
            grid.Children.Add(m_ctrlTextBox);
            grid.Children.Add(m_ctrlSlider);
            Content = grid;
            m_ctrlTextBox.LostKeyboardFocus += (s, e) => commitText();
            m_ctrlTextBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    commitText();
                }
            };
            m_ctrlSlider.ValueChanged += (s, e) =>
            {
                if (!m_bUpdating)
                {
                    setValue(m_ctrlSlider.Value, true);
                }
            };
            update();
        }

        /// <summary>
        /// The lowest value; double.MinValue for none.
        /// </summary>
        public double Minimum
        {
            get { return m_fMinimum; }
            set { m_fMinimum = value; update(); }
        }

        /// <summary>
        /// The highest value; double.MaxValue for none.
        /// </summary>
        public double Maximum
        {
            get { return m_fMaximum; }
            set { m_fMaximum = value; update(); }
        }

        /// <summary>
        /// The value, kept within Minimum and Maximum. Setting it raises no valueChangedEvent.
        /// </summary>
        public double Value
        {
            get { return m_fValue; }
            set { setValue(value, false); }
        }

        /// <summary>
        /// The decimal places shown.
        /// </summary>
        public int decimalPlaces
        {
            get { return m_nDecimalPlaces; }
            set { m_nDecimalPlaces = Math.Max(0, value); update(); }
        }

        /// <summary>
        /// The step of the slider; 0 for free movement.
        /// </summary>
        public double minStepSize
        {
            get { return m_fMinStepSize; }
            set { m_fMinStepSize = value; update(); }
        }

        /// <summary>
        /// Focuses the text box and selects its text, so typing replaces it.
        /// </summary>
        public void selectAll()
        {
            m_ctrlTextBox.Focus();
            m_ctrlTextBox.SelectAll();
        }

        private void commitText()
        {
            double fValue;
            if (m_ctrlTextBox.Text == m_strShownText)
            {
                return;
            }
            if (double.TryParse(m_ctrlTextBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out fValue)
                || double.TryParse(m_ctrlTextBox.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
            {
                setValue(fValue, true);
            }
            else
            {
                update();
            }
        }

        private void setValue(double a_fValue, bool a_bByUser)
        {
            double fOld = m_fValue;
            m_fValue = a_fValue;
            update();
            if (a_bByUser && m_fValue != fOld && valueChangedEvent != null)
            {
                valueChangedEvent(this, EventArgs.Empty);
            }
        }

        private void update()
        {
            m_bUpdating = true;
            m_fValue = Math.Max(m_fMinimum, Math.Min(m_fMaximum, m_fValue));
            double fRange = m_fMaximum - m_fMinimum;
            bool bBounded = m_fMinimum > double.MinValue && m_fMaximum < double.MaxValue && fRange > 0 && !double.IsInfinity(fRange);
            m_ctrlSlider.Visibility = bBounded ? Visibility.Visible : Visibility.Collapsed;
            m_textColumn.Width = bBounded ? new GridLength(90) : new GridLength(1, GridUnitType.Star);
            if (bBounded)
            {
                m_ctrlSlider.Minimum = m_fMinimum;
                m_ctrlSlider.Maximum = m_fMaximum;
                m_ctrlSlider.SmallChange = m_fMinStepSize > 0 ? m_fMinStepSize : fRange / 100;
                m_ctrlSlider.LargeChange = Math.Max(m_ctrlSlider.SmallChange, fRange / 10);
                m_ctrlSlider.TickFrequency = m_ctrlSlider.SmallChange;
                m_ctrlSlider.IsSnapToTickEnabled = m_fMinStepSize > 0;
                m_ctrlSlider.Value = m_fValue;
            }
            m_strShownText = m_fValue.ToString("F" + m_nDecimalPlaces, CultureInfo.CurrentCulture);
            m_ctrlTextBox.Text = m_strShownText;
            m_bUpdating = false;
        }
    }
}
