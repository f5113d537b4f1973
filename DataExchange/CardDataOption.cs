/*
 * Describes one choice offered by a source or sink: either free text held in String, or an enum
 * whose members are listed as localized labels. Value holds the chosen enum member as an int and
 * starts at zero. For a string-typed option, the indexer, ValueIds and Count all report nothing.
 */
namespace DataExchange
{
    using Common;
    using System;
    using System.Collections.Generic;

    public class CardDataOption : ICardDataOption
    {
        public CardDataOption(IApplication application, Type type)
        {
            this.application = application;
            Type = type;
            Value = 0;
            String = string.Empty;
        }
        public Type Type { get; private set; }
        public string Name
        {
            get
            {
                // Uses the option's own runtime class name as the string key, not the name of the
                // Type it describes.
                if (application != null)
                    return application.GetString(GetType().Name);
                else
                    return GetType().Name;
            }
        }
        public int Value { get; set; }
        public string String { get; set; }
        public string this[int idx]
        {
            get
            {
                if (this.Type == typeof(string))
                    return "";
                // idx is passed to Enum.GetName as an enum value, not as a position, so it lines
                // up with ValueIds only for members numbered 0 to Count-1.
                string key = GetKey(idx);
                if (application != null)
                    return application.GetString(key);
                else
                    return key;
            }
        }
        public IEnumerable<string> ValueIds
        {
            get
            {
                if (Type == typeof(string))
                    yield break;

                for (int idx = 0; idx < Count; idx++)
                    yield return this[idx];
            }
        }
        public int Count
        {
            get
            {
                if (Type == typeof(string))
                    return 0;
                return Enum.GetValues(Type).Length;
            }
        }

        private string GetKey(int value)
        {
            string typeName = Type.Name;
            // For a Type named ExportMode and a value whose member is named M, the key is
            // "ExportMode-M". A value with no member gives a null name and a key ending in the
            // dash.
            string name = Enum.GetName(Type, value);
            return typeName + "-" + name;
        }
        protected IApplication application;
    }
}
