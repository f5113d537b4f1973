/*
 * A binding converter that adds Offset to an int or double on the way to the view and subtracts it
 * on the way back, for example to show zero-based values as one-based. Both directions require the
 * value and Offset to share a runtime type, and each returns either that numeric type or its
 * string form.
 */
using System;
using System.Windows.Data;

namespace Common
{
    // Converts Int and Double values.
    public class OffsetConverter : IValueConverter
    {
        public OffsetConverter() 
        {
            // The default is a boxed int, so double values need Offset set to a double. A string
            // Offset set from XAML fails the type check.
            Offset = 1;
        }

        public object Offset { get; set; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null) return null;
            if (Offset.GetType() != value.GetType()) throw new NotSupportedException("Offset and value must not differ in type.");
            if (value.GetType() != typeof(int) && value.GetType() != typeof(double)) throw new NotSupportedException("Only int and double values are supported.");
            
            if (value.GetType() == typeof(int))
            {
                int result = (int)value;
                result += (int)Offset;
                // With value 0 and the default Offset, this returns 1, or "1" for a string target.
                // Any other target type falls through to the final throw.
                if (targetType == typeof(int)) return result;
                if (targetType == typeof(string)) return result.ToString();
            }

            if (value.GetType() == typeof(double))
            {
                double result = (double)value;
                result += (double)Offset;
                if (targetType == typeof(double)) return result;
                if (targetType == typeof(string)) return result.ToString();
            }

            throw new NotSupportedException("TargetType not supported");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
        {
            if (value == null) return null;
            // Text typed into the view is parsed first, using the current culture: as a double
            // when Offset is a double, and as an int otherwise. "5" then comes back as 4.
            if (value.GetType() == typeof(string)) value = Offset is double ? (object)double.Parse((string)value) : int.Parse((string)value);
            if (Offset.GetType() != value.GetType()) throw new NotSupportedException("Offset and value must not differ in type.");
            if (value.GetType() != typeof(int) && value.GetType() != typeof(double)) throw new NotSupportedException("Only int and double values are supported.");
            
            if (value.GetType() == typeof(int))
            {
                int result = (int)value;
                result -= (int)Offset;
                if (targetType == typeof(int)) return result;
                if (targetType == typeof(string)) return result.ToString();
            }

            if (value.GetType() == typeof(double))
            {
                double result = (double)value;
                result -= (double)Offset;
                if (targetType == typeof(double)) return result;
                if (targetType == typeof(string)) return result.ToString();
            }

            throw new NotSupportedException("TargetType not supported");
        }
    }
}
