/*
 * Maps the Blobs table: one row per stored media content, with its file extension, a type string
 * and a content hash used to find duplicates. Record cards reach a blob through RecordCardBlobLink
 * rows. The EntitySet built in the constructor sets each link's Blob when the link is added to the
 * set and clears it when the link is removed.
 */
namespace Database
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using Common;

    /// <summary>
    /// Stored media content; Hash is StreamExtension's hash of the content.
    /// </summary>
    [Table(Name = "Blobs")]
    public class Blob : IBlob
    {
        private EntitySet<RecordCardBlobLink> recordCardBlobLink;

        public Blob()
        {
            recordCardBlobLink = new EntitySet<RecordCardBlobLink>(l => l.Blob = this, l => l.Blob = null);
        }

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "Int NOT NULL IDENTITY", AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        /// <summary>
        /// UpdateCheck.Never keeps this possibly large column out of LINQ to SQL's concurrency
        /// check on update. InsertBlob fills it through WriteStream after the row exists.
        /// </summary>
        [Column(DbType = "VarBinary(MAX)", UpdateCheck = UpdateCheck.Never)]
        public Binary Content { get; set; }

        [Column(DbType = "NVarChar(20)")]
        public string Extension { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string Type { get; set; }

        [Column(DbType = "Int")]
        public int? Hash { get; set; }

        [Association(Name = "Blob_RecordCardBlobLink", Storage = "recordCardBlobLink", ThisKey = "Id", OtherKey = "BlobId")]
        public EntitySet<RecordCardBlobLink> RecordCardBlobLink
        {
            get { return recordCardBlobLink; }
            set { recordCardBlobLink.Assign(value); }
        }
    }
}
