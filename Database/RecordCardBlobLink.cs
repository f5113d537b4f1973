/*
 * Maps RecordCardBlobLinks: each row ties one record card to one blob under a short Reference.
 * Each setter passes the new entity to Association.Assign along with the other side's collection.
 * On a reported change it copies that entity's Id into RecordCardId or BlobId, or 0 when cleared.
 * DatabaseDataContext.InsertBlobLink creates these rows.
 */
namespace Database
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    /// <summary>
    /// Links a record card to a blob under the reference ("#1", "#2", ...) its HTML answer uses.
    /// </summary>
    [Table(Name = "RecordCardBlobLinks")]
    public class RecordCardBlobLink
    {
        private EntityRef<RecordCard> recordCard;
        private EntityRef<Blob> blob;

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "Int NOT NULL IDENTITY", AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int RecordCardId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int BlobId { get; set; }

        /// <summary>
        /// MigrateDb widens the stored column to 20 characters if it is narrower.
        /// </summary>
        [Column(DbType = "NVarChar(20)")]
        public string Reference { get; set; }

        /// <summary>
        /// DeleteRule is used only when CreateDatabase builds the schema. Deleting a card through
        /// LINQ to SQL does not remove its links.
        /// </summary>
        [Association(Name = "RecordCard_RecordCardBlobLink", Storage = "recordCard", ThisKey = "RecordCardId", OtherKey = "Id", IsForeignKey = true, DeleteRule = "CASCADE")]
        public RecordCard RecordCard
        {
            get { return recordCard.Entity; }
            set
            {
                if (Association.Assign(this, ref recordCard, value, rc => rc.RecordCardBlobLinks))
                {
                    RecordCardId = value?.Id ?? default(int);
                }
            }
        }

        [Association(Name = "Blob_RecordCardBlobLink", Storage = "blob", ThisKey = "BlobId", OtherKey = "Id", IsForeignKey = true)]
        public Blob Blob
        {
            get { return blob.Entity; }
            set
            {
                if (Association.Assign(this, ref blob, value, b => b.RecordCardBlobLink))
                {
                    BlobId = value?.Id ?? default(int);
                }
            }
        }
    }
}
