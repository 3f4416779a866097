/*
 * Halves a bound double for one-way bindings; a value that is not a boxed double throws on the
 * cast, and ConvertBack always throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace PrineFen.Styles
{
  public class HalfSizeConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      return (double)value / 2;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
