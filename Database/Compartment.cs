/*
 * Maps Compartments: compartment Number of a cardbox, with lower and upper card limits, holding
 * its cards as CardboxRecordCard rows. Adding a row to RecordCards sets that row's Compartment,
 * and removing one clears it. Both raise a change notice for CardCount, so a bound count
 * refreshes. IsActive ties a compartment to its cardbox's ActiveNumber.
 */
namespace Database
{
    using System.Collections.Generic;
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Linq;
    using Common;

    /// <summary>
    /// A compartment of a cardbox. Learning moves on to it once it holds UpperLimit cards, and
    /// leaves it once it holds no more than LowerLimit.
    /// </summary>
    [Table(Name = "Compartments")]
    public class Compartment : NotifyPropertyChanged
    {
        private EntityRef<Cardbox> cardbox;
        private EntitySet<CardboxRecordCard> recordCards;

        public Compartment()
        {
            // The back-reference is set in these handlers, so code that adds a row to RecordCards
            // need not also set the row's Compartment.
            recordCards = new EntitySet<CardboxRecordCard>(
                c => { c.Compartment = this; FirePropertyChanged(nameof(CardCount)); },
                c => { c.Compartment = null; FirePropertyChanged(nameof(CardCount)); });
        }

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "Int NOT NULL IDENTITY", AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int CardboxId { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int Number { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int LowerLimit { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int UpperLimit { get; set; }

        [Association(Name = "Cardbox_Compartment", Storage = "cardbox", ThisKey = "CardboxId", OtherKey = "Id", IsForeignKey = true)]
        public Cardbox Cardbox
        {
            get { return cardbox.Entity; }
            set
            {
                if (Association.Assign(this, ref cardbox, value, c => c.Compartments))
                {
                    // CardboxId is not nullable, so clearing the cardbox stores 0.
                    CardboxId = value?.Id ?? default(int);
                }
            }
        }

        [Association(Name = "Compartment_CardboxRecordCard", Storage = "recordCards", ThisKey = "Id", OtherKey = "CompartmentId")]
        public EntitySet<CardboxRecordCard> RecordCards
        {
            get { return recordCards; }
            set { recordCards.Assign(value); }
        }

        /// <summary>
        /// The cards in their Order, as a new list.
        /// </summary>
        public List<CardboxRecordCard> OrderedRecordCards
        {
            // The default comparer for int? puts cards with no Order before numbered ones. For
            // example, Orders 2, null, 1 come out as null, 1, 2.
            get { return RecordCards.OrderBy(c => c.Order).ToList(); }
        }

        public int CardCount
        {
            // Counts the whole EntitySet, which loads it from the database if it is not loaded
            // yet.
            get { return RecordCards.Count; }
        }

        public bool IsActive
        {
            // False when no cardbox is set. With ActiveNumber 1, as FillCardboxes seeds it, only
            // compartment 1 of that box is active.
            get { return Cardbox != null && Cardbox.ActiveNumber == Number; }
        }

        /// <summary>
        /// Lets code outside the class raise OnPropertyChanged for any property name, as the
        /// RecordCards handlers do for CardCount.
        /// </summary>
        public void FirePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
    }
}
