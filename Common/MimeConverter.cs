/*
 * A binding converter that turns a string into a MultimediaType through
 * ElementRepository.Instance.ConvertFrom; a null value passes through as null.
 */
using System;
using System.Windows.Data;

namespace Common
{
    public class MimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) 
        {            
            if (value == null) return null;
            // Any non-string value or any other target type throws NotSupportedException, and
            // ConvertBack always throws.
            if (value.GetType() != typeof(string) || targetType != typeof(MultimediaType)) throw new NotSupportedException("Can only convert string to MultimediaType");            
            return ElementRepository.Instance.ConvertFrom((string)value);
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { throw new NotImplementedException(); }        
    }
}
