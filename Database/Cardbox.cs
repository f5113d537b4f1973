namespace Database
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Linq;
    using Common;

    /// <summary>
    /// A cardbox of numbered compartments; one of them is the active one that cards are taken
    /// from. It counts the tested and failed cards of the session and of all time.
    /// </summary>
    [Table(Name = "Cardboxes")]
    public class Cardbox : NotifyPropertyChanged
    {
        private EntitySet<Compartment> compartments;

        public Cardbox()
        {
            compartments = new EntitySet<Compartment>(c => c.Cardbox = this, c => c.Cardbox = null);
        }

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "Int NOT NULL IDENTITY", AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(100)")]
        public string Name { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int ActiveNumber { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int Tested { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int Failed { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int SessionTested { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int SessionFailed { get; set; }

        [Association(Name = "Cardbox_Compartment", Storage = "compartments", ThisKey = "Id", OtherKey = "CardboxId")]
        public EntitySet<Compartment> Compartments
        {
            get { return compartments; }
            set { compartments.Assign(value); }
        }

        /// <summary>
        /// The compartment with the given number, or null.
        /// </summary>
        public Compartment this[int number]
        {
            get { return Compartments.FirstOrDefault(c => c.Number == number); }
        }

        public Compartment ActiveCompartment
        {
            get { return this[ActiveNumber]; }
            set { ActiveNumber = value.Number; }
        }

        public void IncrementTested()
        {
            Tested++;
            SessionTested++;
            OnPropertyChanged(null);
        }

        public void IncrementFailed()
        {
            Failed++;
            SessionFailed++;
            OnPropertyChanged(null);
        }

        /// <summary>
        /// Clears the session's counts, and with session false the counts of all time as well.
        /// </summary>
        public void ResetStatistics(bool session)
        {
            SessionTested = SessionFailed = 0;
            if (!session)
            {
                Tested = Failed = 0;
            }
            OnPropertyChanged(null);
        }
    }
}
