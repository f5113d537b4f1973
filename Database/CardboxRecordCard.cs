/*
 * Maps CardboxRecordCards: each row places one record card in one compartment at an optional
 * Order. Both sides are EntityRefs. A setter passes the new value to Association.Assign together
 * with the matching collection on the other entity. Only when that call returns true is the
 * foreign-key column rewritten from the new entity's Id.
 */
namespace Database
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;

    /// <summary>
    /// A record card's place in a compartment.
    /// </summary>
    [Table(Name = "CardboxRecordCards")]
    public class CardboxRecordCard
    {
        private EntityRef<Compartment> compartment;
        private EntityRef<RecordCard> recordCard;

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "Int NOT NULL IDENTITY", AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int CompartmentId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int RecordCardId { get; set; }

        /// <summary>
        /// The name is bracketed because ORDER is a reserved word in SQL. MigrateDb trims the
        /// brackets before it looks the column up.
        /// </summary>
        [Column(Name = "[Order]", DbType = "Int")]
        public int? Order { get; set; }

        [Association(Name = "Compartment_CardboxRecordCard", Storage = "compartment", ThisKey = "CompartmentId", OtherKey = "Id", IsForeignKey = true)]
        public Compartment Compartment
        {
            get { return compartment.Entity; }
            set
            {
                if (Association.Assign(this, ref compartment, value, c => c.RecordCards))
                {
                    // CompartmentId is not nullable, so clearing the compartment stores 0 rather
                    // than null.
                    CompartmentId = value?.Id ?? default(int);
                }
            }
        }

        /// <summary>
        /// LINQ to SQL uses DeleteRule only when it generates the schema through CreateDatabase. At
        /// run time it does not delete these rows by itself.
        /// </summary>
        [Association(Name = "RecordCard_CardboxRecordCard", Storage = "recordCard", ThisKey = "RecordCardId", OtherKey = "Id", IsForeignKey = true, DeleteRule = "CASCADE")]
        public RecordCard RecordCard
        {
            get { return recordCard.Entity; }
            set
            {
                if (Association.Assign(this, ref recordCard, value, rc => rc.CardboxRecordCards))
                {
                    RecordCardId = value?.Id ?? default(int);
                }
            }
        }
    }
}
