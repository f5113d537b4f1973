using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace Common
{
    /// <summary>
    /// Turns an enum value into one checkable item per enum member. The list is built once per
    /// converter instance and reused.
    /// </summary>
    public class EnumToListConverter : IValueConverter
    {

        /// <summary>
        /// Once built, every later Convert returns this list, set to the value. A converter
        /// instance shared between bindings to different enums hands the first list to all of them.
        /// </summary>
        private IEnumerable<IEnumData> enumDataList;

        public IApplication Application { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                //source is null can happen if the underlying object is destroyed.
                return Binding.DoNothing;
            }

            if (!value.GetType().IsEnum)
            {
                throw new NotImplementedException("Value Type must be Enum");
            }
            if (typeof(IEnumerable<IEnumData>).IsSubclassOf(targetType))
            {
                throw new NotImplementedException("Target Type must be IEnumerable<IEnumData>");
            }
            if (enumDataList != null)
            {
                //viewmodel is notified when user changes target
                //the ConvertBack is fired first in this case.
                //then they get the list here from converter
                //with the value the view model holds now.
                enumDataList.First().EnumMetaData.DefinedValue = (int)value;
                return enumDataList;
            }

            // The unboxing cast to int below requires an int-based enum; a byte- or long-based
            // enum throws InvalidCastException.
            var type = value.GetType();           

            //need to pass the "DefinedValue" to the control
            EnumMetaData metaData = new EnumMetaData(type, Application)
            {
                DefinedValue = (int)value
            };

            enumDataList = Enum.GetValues(type).Cast<int>().Select(
                (val) =>
                {
                    return new EnumData(val, metaData);
                }
                ).OrderBy(
                    (ed) =>
                    {
                        // 0 sorts first and -1 late by text. None=0, Red=1, Blue=2, All=-1 gives
                        // None, Blue, Red, All. Names are the localized ones when Application is
                        // set.
                        switch(ed.CurrentValue)
                        {
                            case 0:  return "!";
                            case -1: return "zzz";
                            default: return ed.Name;
                        }
                    }
                    ).ToList();
            // Set after the list is built. Before this, DefinedValue changes notify no items.
            metaData.List = enumDataList;
            Console.WriteLine("Enum To List Converter call.");
            return enumDataList;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                //source is null can happen if the underlying object is destroyed.
                return Binding.DoNothing;
            }

            var enumDataList = value as IEnumerable<IEnumData>;
            if (!(value is IEnumerable<IEnumData>))
            {
                throw new NotImplementedException("Value Type must be IEnumerable<IEnumData>");
            }

            // All items share one EnumMetaData, so the first item carries the current value. An
            // empty list throws InvalidOperationException from First.
            var metaDataEnumType = enumDataList.First().EnumMetaData;
            int valueAsInt = metaDataEnumType.DefinedValue;

            return Enum.ToObject(metaDataEnumType.Type, valueAsInt);
        }
    }

    /// <summary>
    /// State shared by one list: the enum type and the current value as an int, which every item
    /// reads and writes.
    /// </summary>
    public class EnumMetaData
    {
        public EnumMetaData(Type type, IApplication application = null)
        {
            Type = type;
            Application = application;
        }

        private int definedValue;

        public IApplication Application { get; private set; }

        public Type Type { get; private set; }

        /// <summary>
        /// An ITEM in the LIST has changed THIS value.
        /// Fire PropertyChanged notifications
        /// </summary>
        public int DefinedValue
        {
            get { return definedValue; }
            set
            {
                definedValue = value;
                // Every item is told to refresh IsChecked, even when the value did not change.
                FirePropertyChanged();
            }
        }

        public IEnumerable<IEnumData> List
        {
            get;
            set;
        }

        void FirePropertyChanged()
        {
            if (List == null)
            {
                return;
            }

            foreach (IEnumData ied in List)
            {
                ied.FirePropertyChanged();
            }
        }
    }

    public class EnumData : NotifyPropertyChanged, IEnumData
    {
        private static int count = 0;

        /// <summary>
        /// Requires a parameterized ctor.
        /// </summary>
        public EnumData()
        {
            // Items can only be built with a value and metadata; a parameterless creation always
            // throws.
            throw new NotSupportedException("Default ctor not allowed");
        }


        public EnumData(int currentValue, EnumMetaData metaData)
        {
            this.CurrentValue = currentValue;
            this.EnumMetaData = metaData;
            Console.WriteLine("EnumData ctor invoked: " + (++count).ToString());
        }

        public EnumMetaData EnumMetaData { get; private set; }
        public string Name
        {
            get
            {
                var name = Enum.GetName(EnumMetaData.Type, CurrentValue);
                return (EnumMetaData.Application != null) ? EnumMetaData.Application.GetString(name) : name;
            }
        }

        public bool IsChecked
        {
            get
            {
                // For flags, an exact match is checked, 0 and -1 are unchecked unless matched
                // exactly, and otherwise any shared bit checks the item. With 5, items 1 and 4 are
                // checked, and 2 and 0 are not.
                return IsFlags ? (EnumMetaData.DefinedValue == CurrentValue) ? true :
                                 (CurrentValue == -1 || CurrentValue == 0) ? false :
                                 ((EnumMetaData.DefinedValue & CurrentValue) != 0) :
                                 EnumMetaData.DefinedValue == CurrentValue;
            }

            set
            {
                //if we are not flags then only checking selects the value.
                if (IsFlags)
                {
                    if (value)
                    {
                        //all except other.
                        if (CurrentValue == 0)
                        {
                            // Checking the 0 item clears every flag.
                            EnumMetaData.DefinedValue = 0;
                        }
                        else
                        {
                            // Checking adds the bit: 1 | 4 = 5.
                            EnumMetaData.DefinedValue = EnumMetaData.DefinedValue | CurrentValue;
                        }
                    }
                    else
                    {
                        if (CurrentValue == 0)
                        {
                            // Unchecking the 0 item sets -1, all bits set, so every nonzero item
                            // shows checked.
                            EnumMetaData.DefinedValue = -1;
                        }
                        else
                        {
                            // Unchecking removes the bit: 5 & ~4 = 1.
                            EnumMetaData.DefinedValue = EnumMetaData.DefinedValue & (~CurrentValue);
                        }
                    }
                }
                else
                {
                    // Without Flags, unchecking changes nothing, so a radio-style group always
                    // keeps one value.
                    if (value)
                    {
                        EnumMetaData.DefinedValue = CurrentValue;
                    }
                }
            }
        }

        /// <summary>
        /// Evaluated by reflection on every read.
        /// </summary>
        public bool IsFlags { get { return EnumMetaData.Type.GetCustomAttributes(typeof(FlagsAttribute), true).Any(); } }

        public int CurrentValue { get; private set; }

        /// <summary>
        /// called by businesslogic in enum metadata when the value changes
        /// </summary>
        public void FirePropertyChanged()
        {
            OnPropertyChanged("IsChecked");
        }
    }
}
