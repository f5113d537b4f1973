/*
 * One-way converter that turns a bool into one of two configurable objects, TrueValue or
 * FalseValue. A parameter of "!" inverts the bool first. Both values default to the bools
 * themselves, and ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Common
{
    public class BoolConverter : IValueConverter
    {
        #region Constructors (1)

        public BoolConverter()
        {
            FalseValue = false;
            TrueValue = true;
        }

        #endregion Constructors

        #region Properties (2)

        public object FalseValue { get; set; }

        public object TrueValue { get; set; }

        #endregion Properties

        #region Methods (2)

        // Public Methods (2) 

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Both configured values must be exactly the binding's target type and the value must
            // be a bool; with the default bool values and a Visibility target, for example, this
            // throws. A null value fails at value.GetType().
            if (targetType != FalseValue.GetType() ||
                targetType != TrueValue.GetType() ||
                value.GetType() != typeof(bool))
            {
                throw new NotSupportedException("Bool Converter not configured properly");
            }

            bool bval = (bool)value;

            string sparam = parameter as string;

            // Any other parameter, including null, leaves the value as it is; with "!" a true
            // input returns FalseValue.
            if (sparam != null && sparam == "!")
            {
                bval = !bval;
            }

            return ((bval == false) ? FalseValue : TrueValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
