/*
 * Maps RecordCards: a card in a group, with a question, an answer, an optional sound, its places
 * in cardbox compartments and its links to blobs. Question, Answer and Sound keep backing fields
 * and call OnPropertyChanged only when the new value differs; the other columns are plain
 * properties. The constructor's EntitySets set or clear the back-reference of each
 * CardboxRecordCard or blob link added or removed.
 */
namespace Database
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using Common;

    /// <summary>
    /// A flash card: question, answer (plain text or an HTML page), an optional sound and the blobs
    /// its HTML answer references.
    /// </summary>
    [Table(Name = "RecordCards")]
    public class RecordCard : NotifyPropertyChanged, IContentItem
    {
        private EntityRef<Group> group;
        private EntitySet<CardboxRecordCard> cardboxRecordCards;
        private EntitySet<RecordCardBlobLink> recordCardBlobLinks;
        private string question;
        private string answer;
        private Binary sound;

        public RecordCard()
        {
            cardboxRecordCards = new EntitySet<CardboxRecordCard>(c => c.RecordCard = this, c => c.RecordCard = null);
            recordCardBlobLinks = new EntitySet<RecordCardBlobLink>(l => l.RecordCard = this, l => l.RecordCard = null);
        }

        /// <summary>
        /// The data context of the open learn package.
        /// </summary>
        public static DatabaseDataContext DataContext { get; set; }

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "Int NOT NULL IDENTITY", AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int GroupId { get; set; }

        /// <summary>
        /// MigrateDb widens a stored Question column narrower than 1000 characters. Answer is
        /// handled the same way with 4000.
        /// </summary>
        [Column(DbType = "NVarChar(1000)")]
        public string Question
        {
            get { return question; }
            // Strings compare by value, so assigning equal text raises no notice.
            set { if (value != question) { question = value; OnPropertyChanged(nameof(Question)); } }
        }

        [Column(DbType = "NVarChar(4000)")]
        public string Answer
        {
            get { return answer; }
            set { if (value != answer) { answer = value; OnPropertyChanged(nameof(Answer)); } }
        }

        [Column(DbType = "VarBinary(MAX)", UpdateCheck = UpdateCheck.Never)]
        public Binary Sound
        {
            get { return sound; }
            // Binary's != compares contents, so assigning an equal sound raises no notice.
            set { if (value != sound) { sound = value; OnPropertyChanged(nameof(Sound)); } }
        }

        /// <summary>
        /// Bracketed because ORDER is a reserved word in SQL.
        /// </summary>
        [Column(Name = "[Order]", DbType = "Int")]
        public int? Order { get; set; }

        [Association(Name = "Group_RecordCard", Storage = "group", ThisKey = "GroupId", OtherKey = "Id", IsForeignKey = true)]
        public Group Group
        {
            get { return group.Entity; }
            set
            {
                if (Association.Assign(this, ref group, value, g => g.RecordCards))
                {
                    // GroupId is not nullable, so clearing Group stores 0.
                    GroupId = value?.Id ?? default(int);
                }
            }
        }

        [Association(Name = "RecordCard_CardboxRecordCard", Storage = "cardboxRecordCards", ThisKey = "Id", OtherKey = "RecordCardId")]
        public EntitySet<CardboxRecordCard> CardboxRecordCards
        {
            get { return cardboxRecordCards; }
            set { cardboxRecordCards.Assign(value); }
        }

        [Association(Name = "RecordCard_RecordCardBlobLink", Storage = "recordCardBlobLinks", ThisKey = "Id", OtherKey = "RecordCardId")]
        public EntitySet<RecordCardBlobLink> RecordCardBlobLinks
        {
            get { return recordCardBlobLinks; }
            set { recordCardBlobLinks.Assign(value); }
        }

        public Group GeneralParent
        {
            get { return Group; }
            // Assigning GeneralParent moves the card through the Group setter, which keeps GroupId
            // and the group's RecordCards in step.
            set { Group = value; }
        }
    }
}
