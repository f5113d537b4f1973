namespace Database
{
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.IO;

    /// <summary>
    /// A learn package: one database file with the group tree, its record cards, the cardboxes and
    /// the media blobs.
    /// </summary>
    public interface IDatabaseDataContext
    {
        Table<Group> Groups { get; }
        Table<RecordCard> RecordCards { get; }
        Table<CardboxRecordCard> CardboxRecordCards { get; }

        /// <summary>
        /// Deepest group level below the root.
        /// </summary>
        int GroupingDepth { get; }

        /// <summary>
        /// Adds the root group when it is missing and hangs every other group without a parent under it.
        /// </summary>
        void AddRootGroup();

        /// <summary>
        /// The learn package files in the folder.
        /// </summary>
        IEnumerable<string> GetLearnPackages(string folder);

        /// <summary>
        /// Brings a file made by an older version up to the current mapping.
        /// </summary>
        void MigrateDb();

        /// <summary>
        /// Deletes every row of the file.
        /// </summary>
        void Reset();

        /// <summary>
        /// Adds the cardboxes and their compartments when the file has none.
        /// </summary>
        void FillCardboxes();

        /// <summary>
        /// Stores the content once: an equal blob already stored is returned instead.
        /// </summary>
        Blob InsertBlob(Stream content, string extension, string type);

        void InsertBlobLink(RecordCard recordCard, Blob blob, string reference);
    }
}
