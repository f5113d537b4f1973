/*
 * A property-change action that toggles instead of assigning. It reads the target property's
 * current value by reflection and stores that value XORed with Value. A string Value is parsed as
 * a bool first and then as an int. Any other kind of Value falls back to the base action's plain
 * set.
 */
using Microsoft.Expression.Interactivity.Core;
using System;
using System.Reflection;
using System.Windows;

namespace Common
{
    public class XorAction : ChangePropertyAction
    {
        protected override void Invoke(object parameter)
        {
            PropertyInfo pi = TargetObject.GetType().GetProperty(PropertyName);
            object v = pi.GetValue(TargetObject);

            string s = Value as string;
            bool bVal = false;
            int iVal = 0;


            if (s != null)
            {
                // "true" flips a bool property; a string such as "3" flips the low two bits of an
                // int, so 5 becomes 6.
                if (Boolean.TryParse(s, out bVal))
                {
                    // The current value is cast to the parsed type, so the property's type must
                    // match it or the cast throws.
                    pi.SetValue(TargetObject, ((bool)v) ^ bVal);
                    return;
                }
                if (Int32.TryParse(s, out iVal))
                {
                    pi.SetValue(TargetObject, ((int)v) ^ iVal);
                    return;
                }
            }

            if (Value is Boolean)
            {
                bVal = (bool)Value;
                pi.SetValue(TargetObject, ((bool)v) ^ bVal);
                return;
            }

            if (Value is Int32)
            {
                iVal = (int)Value;
                pi.SetValue(TargetObject, ((int)v) ^ iVal);
                return;
            }

            // Values that are neither bool nor int, and strings that parse as neither, are set as
            // the base action would set them.
            base.Invoke(parameter);
            return;
        }
    }
}
