/*
 * Shows a toolbar only when the first bound value is true and the second, an int, is above zero.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace IXRIRIO.View4 {
  public class CDeviceToolbarVisibilityConverter : IMultiValueConverter {
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      bool nor1_5Mode = (bool)values[0];
      // For example, true with 3 gives Visible, while true with 0 or false with 3 gives Collapsed.
      if((int)values[1] > 0 && nor1_5Mode) {
        return Visibility.Visible;
      }
      else {
        return Visibility.Collapsed;
      }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
