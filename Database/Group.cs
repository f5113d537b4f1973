/*
 * Maps Groups into a tree: each group has an optional Parent and holds child Groups and
 * RecordCards. The EntitySets built in the constructor set or clear the Parent or Group of items
 * added or removed. The Parent setter copies the new parent's Id into ParentId when
 * Association.Assign reports a change. GeneralParent reads and writes Parent.
 */
namespace Database
{
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using Common;

    /// <summary>
    /// A group of record cards; the root group has level 0 and no parent.
    /// </summary>
    [Table(Name = "Groups")]
    public class Group : NotifyPropertyChanged, IContentItem, IExpandable
    {
        private EntityRef<Group> parent;
        private EntitySet<Group> groups;
        private EntitySet<RecordCard> recordCards;

        public Group()
        {
            groups = new EntitySet<Group>(g => g.Parent = this, g => g.Parent = null);
            recordCards = new EntitySet<RecordCard>(rc => rc.Group = this, rc => rc.Group = null);
        }

        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "Int NOT NULL IDENTITY", AutoSync = AutoSync.OnInsert)]
        public int Id { get; set; }

        [Column(DbType = "NVarChar(255)")]
        public string Name { get; set; }

        [Column(DbType = "Int NOT NULL")]
        public int Level { get; set; }

        /// <summary>
        /// Bracketed because ORDER is a reserved word in SQL.
        /// </summary>
        [Column(Name = "[Order]", DbType = "Int")]
        public int? Order { get; set; }

        [Column(DbType = "Int")]
        public int? ParentId { get; set; }

        [Association(Name = "Group_Group", Storage = "parent", ThisKey = "ParentId", OtherKey = "Id", IsForeignKey = true)]
        public Group Parent
        {
            get { return parent.Entity; }
            set
            {
                if (Association.Assign(this, ref parent, value, g => g.Groups))
                {
                    // ParentId is nullable, so clearing Parent stores null. AddRootGroup then
                    // hangs such a group under the root unless its Level is 0.
                    ParentId = value?.Id;
                }
            }
        }

        /// <summary>
        /// Sharing the association name with Parent pairs the two ends of the self-reference: the
        /// children's ParentId matches this Id.
        /// </summary>
        [Association(Name = "Group_Group", Storage = "groups", ThisKey = "Id", OtherKey = "ParentId")]
        public EntitySet<Group> Groups
        {
            get { return groups; }
            set { groups.Assign(value); }
        }

        [Association(Name = "Group_RecordCard", Storage = "recordCards", ThisKey = "Id", OtherKey = "GroupId")]
        public EntitySet<RecordCard> RecordCards
        {
            get { return recordCards; }
            set { recordCards.Assign(value); }
        }

        public Group GeneralParent
        {
            get { return Parent; }
            set { Parent = value; }
        }

        /// <summary>
        /// Without a Column attribute this flag is not stored, so it is false on every load.
        /// </summary>
        public bool IsExpanded { get; set; }
    }
}
