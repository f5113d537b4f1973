/*
 * A WPF binding converter that turns an int into a GridLength. It uses the GridUnitType property,
 * Star by default, unless the converter parameter supplies a unit. Converting back is not
 * supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Common
{
    public class IntToGridLengthConverter : IValueConverter
    {        
        private GridUnitType gridUnitType;
        public IntToGridLengthConverter()
        {
            gridUnitType = GridUnitType.Star;
        }
        public GridUnitType GridUnitType
        {
            get { return gridUnitType; }
            set { gridUnitType = value; }
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType != typeof(GridLength)) throw new NotImplementedException();
            var gridUnitParameter = GridUnitType;
            // The parameter overrides only when it is an actual GridUnitType value; a plain string
            // such as "Pixel" is ignored.
            if (parameter != null && parameter is GridUnitType) gridUnitParameter = (GridUnitType)parameter;
            // The value must be a boxed int, or the unboxing cast throws; 2 becomes 2*.
            return new GridLength((int)value, gridUnitParameter);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { throw new NotImplementedException(); }        
    }
}
