/*
 * Shows a DateTime one way, using the full date and time pattern "F" of the current culture.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace IXRIRIO.View4 {
  public class CDateToStringConverter : IValueConverter {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
      // The culture argument is ignored, and the value must be a DateTime or the cast throws.
      return ((DateTime)value).ToString("F", CultureInfo.CurrentCulture);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
      throw new NotImplementedException();
    }
  }
}
