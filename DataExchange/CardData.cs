/*
 * Base for every import source and export sink. It derives display names and a file dialog filter
 * from the runtime class name, and holds the list of options, which can be searched by option
 * type. Strings are looked up through the application's string table when one is set. The
 * application field is null here and is assigned by subclass constructors; until then the raw keys
 * are returned.
 */
namespace DataExchange
{
    using Common;
    using Castle.Core.Logging;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class CardData : ICardData
    {
        public ILogger Logger { get; set; } = NullLogger.Instance;

        public CardData()
        {
            Options = new List<ICardDataOption>();
        }
        public virtual string Name
        {
            get
            {
                if (application != null)
                    return application.GetString(GetNameKey());
                else
                    return GetNameKey();
            }
        }
        public virtual string FileType
        {
            get
            {
                var type = application != null ? application.GetString(GetFileTypeKey()) : GetFileTypeKey();
                // For a sink whose type string reads "CSV" and whose extension is csv, this gives
                // "CSV (*.csv)|*.csv". The base extension "*" gives "(*.*)|*.*".
                return string.Format("{0} (*.{1})|*.{1}", type, FileExtension);
            }
        }
        public virtual string FileExtension
        {
            get
            {
                return "*";
            }
        }
        public virtual bool IsFileNameRequired
        {
            get
            {
                return true;
            }
        }
        public virtual IList<ICardDataOption> Options { get; protected set; }
        public virtual ICardDataOption this[Type type]
        {
            get
            {
                // Matches the exact runtime type, so an instance of a subclass of the requested
                // type is not found. Returns null when nothing matches.
                return Options.Where(o => o.GetType() == type).FirstOrDefault();
            }
        }
        public virtual IEnumerable<FileInfo> PresentFiles
        {
            get
            {
                // The mdf extension always yields an empty list. Every other extension is searched
                // for recursively under the application folder.
                if (FileExtension == "mdf")
                    return new List<FileInfo>();
                else
                    return PresentFilesProvider.GetFiles(FileExtension);
            }
        }

        protected string GetNameKey()
        {
            // The key is the runtime class name plus a suffix, for example "CsvSource-Name", so
            // each subclass gets its own localized string.
            return GetType().Name + "-Name";
        }
        protected string GetFileTypeKey()
        {
            return GetType().Name + "-Type";
        }
        protected IApplication application;
    }
}
