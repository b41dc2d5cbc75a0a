using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RhinoTool.UI
{
    /// <summary>
    /// Null, an empty string, a number equal to 0 or an empty collection gives the "empty"
    /// visibility; anything else gives Visible. The converter parameter names the empty visibility
    /// ("collapsed" or "hidden", case-insensitive); without one it is Collapsed.
    /// </summary>
    public class EmptyStringToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!IsEmpty(value)) return Visibility.Visible;
            return parameter is string name && Enum.TryParse(name, true, out Visibility v) ? v : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();

        private static bool IsEmpty(object value) => value switch
        {
            null => true,
            string s => s.Length == 0,
            ICollection c => c.Count == 0,
            _ => NumberHelper.IsNumber(value) && System.Convert.ToDouble(value, CultureInfo.InvariantCulture) == 0,
        };
    }

    /// <summary>
    /// A number greater than 0 gives Visible; 0, a negative number, null or a non-number gives
    /// Collapsed.
    /// </summary>
    public class NumeratorToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => NumberHelper.IsNumber(value) && System.Convert.ToDouble(value, CultureInfo.InvariantCulture) > 0
                ? Visibility.Visible
                : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }

    internal static class NumberHelper
    {
        public static bool IsNumber(object value) =>
            value is sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal;
    }
}
