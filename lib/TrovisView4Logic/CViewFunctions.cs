using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using IXRIRIO.CoreDatabaseLogic;
using IXRIRIO.CoreObjects;

namespace IXRIRIO.TrovisView4Logic.ViewFunctions
{
    /// <summary>The building blocks the view functions of the compiled database use.</summary>
    public static class CViewFunctions
    {
        /// <summary>A line "name: value unit" of the parameter, kept up to date; collapsed when the version lacks it.</summary>
        public static FrameworkElement parameterValue(CBaseDatabase a_database, int a_nParameterId)
        {
            CBaseParameter tmpParameter = a_database.currentTreeTable.getParameter(a_nParameterId);
            TextBlock tmpText = new TextBlock { Margin = new Thickness(2) };
            // A parameter missing in this version yields a collapsed element, so callers can still
            // place it.
            if (tmpParameter == null)
            {
                tmpText.Visibility = Visibility.Collapsed;
                return tmpText;
            }
            Action update = () => tmpText.Text = tmpParameter.name + ": " + tmpParameter.getProcessed() + (string.IsNullOrEmpty(tmpParameter.unit) ? "" : " " + tmpParameter.unit);
            follow(tmpText, tmpParameter, update);
            return tmpText;
        }

        /// <summary>A bar from the value parameter's minimum to its maximum (0 ... 100 on an open side), kept up to date.</summary>
        public static FrameworkElement parameterBar(CBaseDatabase a_database, int a_nParameterId)
        {
            CValueParameter tmpParameter = a_database.currentTreeTable.getParameter(a_nParameterId) as CValueParameter;
            ProgressBar tmpBar = new ProgressBar { Height = 16, Margin = new Thickness(2) };
            if (tmpParameter == null)
            {
                tmpBar.Visibility = Visibility.Collapsed;
                return tmpBar;
            }
            // double.MinValue and double.MaxValue mark an open side. Other limits are converted
            // like the value, so the bar and the processed value use one scale.
            tmpBar.Minimum = tmpParameter.minValue == double.MinValue ? 0 : processed(tmpParameter, tmpParameter.minValue);
            tmpBar.Maximum = tmpParameter.maxValue == double.MaxValue ? 100 : processed(tmpParameter, tmpParameter.maxValue);
            Action update = () =>
            {
                // The processed text must parse as an invariant-culture number. The value is
                // clamped to the bar's range.
                tmpBar.Value = Math.Min(tmpBar.Maximum, Math.Max(tmpBar.Minimum, double.Parse(tmpParameter.getProcessed(), CultureInfo.InvariantCulture)));
                tmpBar.ToolTip = tmpParameter.name + ": " + tmpParameter.getProcessed() + " " + tmpParameter.unit;
            };
            follow(tmpBar, tmpParameter, update);
            return tmpBar;
        }

        /// <summary>The elements one below the other; null ones are left out.</summary>
        public static FrameworkElement stack(params FrameworkElement[] a_elements)
        {
            StackPanel tmpPanel = new StackPanel { Orientation = Orientation.Vertical };
            foreach (FrameworkElement tmpElement in a_elements)
            {
                if (tmpElement != null)
                {
                    tmpPanel.Children.Add(tmpElement);
                }
            }
            return tmpPanel;
        }

        private static double processed(CValueParameter a_parameter, double a_fRaw)
        {
            // "R" formats the raw limit so it parses back to the same double.
            return double.Parse(a_parameter.getProcessedFromRaw(a_fRaw.ToString("R", CultureInfo.InvariantCulture)), CultureInfo.InvariantCulture);
        }

        private static void follow(FrameworkElement a_element, CBaseParameter a_parameter, Action a_update)
        {
            // One handler instance, so it can be removed again.
            TParameterValueChangedDelegate tmpHandler = (s, e) => a_update();
            a_update();
            a_element.Loaded += (s, e) =>
            {
                // Catches changes made while the element was unloaded.
                a_update();
                // Removing before adding keeps a single subscription when Loaded fires more than
                // once.
                a_parameter.parameterValueChangedEvent -= tmpHandler;
                a_parameter.parameterValueChangedEvent += tmpHandler;
            };
            // While unloaded the element is not updated and the parameter holds no handler of it.
            a_element.Unloaded += (s, e) => a_parameter.parameterValueChangedEvent -= tmpHandler;
        }
    }
}
