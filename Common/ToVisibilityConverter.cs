/*
 * A binding converter that shows an element when the bound value equals CompareTo or CompareToAlt,
 * and otherwise applies InvisibleState, Collapsed by default. A "!" converter parameter inverts
 * the result.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Common
{
    public class ToVisibilityConverter : IValueConverter
    {
        public ToVisibilityConverter()
        {
            InvisibleState = Visibility.Collapsed;
            // CompareTo must be set to a value of the bound type. The default is a Type object, so
            // a bound value that is not itself a Type fails the type check and reaches the
            // exception below.
            CompareTo = typeof(string);
            CompareToAlt = null;
        }

        public Visibility InvisibleState { private get; set; }
        public object CompareTo
        {
            private get;
            set;
        }

        public object CompareToAlt
        {
            private get;
            set;
        }
        // Invert
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)              
        {
            if (targetType != typeof(Visibility)) throw new NotImplementedException("Target Type must be Visibility");

            var param = parameter as string;
            bool invert = (parameter != null ) && (param == "!");

            // A null value matches no comparand.
            if (value == null) return invert ? Visibility.Visible : InvisibleState;

            if (value.GetType() == CompareTo.GetType())
            {
                bool altIsEqual = false;
                // The alternative counts only when its type matches the value's, and a null
                // CompareToAlt is ignored.
                if (CompareToAlt != null)
                    if (value.GetType() == CompareToAlt.GetType())
                        altIsEqual = value.Equals(CompareToAlt);

                // The XOR flips the match when inverted: with CompareTo true and value true, "!"
                // gives InvisibleState.
                return (value.Equals(CompareTo) || altIsEqual) ^ invert ? Visibility.Visible : InvisibleState;             
            }

            throw new NotImplementedException("ToVisibility Converter not configured properly");            
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) { throw new NotImplementedException(); }        
    }
}
