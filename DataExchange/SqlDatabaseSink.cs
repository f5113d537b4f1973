/*
 * Writes an incoming package into a new or emptied SQL database. Create resolves a per-file
 * context, creates or resets the database and fills the cardboxes. Group events then build a Group
 * tree, with currentGroup as a cursor. Each card is inserted under the current group and kept in
 * recordCard, so the blob events that follow link to it. End closes the connection. Every insert
 * is submitted at once, so generated ids such as the group Id are available to the next row.
 * Insert errors are logged and the import goes on, while errors in Create are logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;

using Castle.MicroKernel;
using Castle.Windsor;

namespace DataExchange
{
    public class SqlDatabaseSink : CardDataSink
    {
        private IWindsorContainer container = null;
        private Common.ISettings settings;

        private Database.IDatabaseDataContext dbDataContext;

        /// <summary>
        /// Cursor into the group tree, the last opened group that is not yet complete; recordCard
        /// is the latest inserted card, the target of blob links.
        /// </summary>
        private Database.Group currentGroup;
        private Database.RecordCard recordCard;

        /// <summary>
        /// Column lengths read in Create and passed to Common.Helper.Limit with each name, question
        /// and answer.
        /// </summary>
        private int groupNameMax;
        private int questionMax;
        private int answerMax;
  
        public SqlDatabaseSink(Common.IApplication application, IWindsorContainer container, Common.ISettings settings)
        {
            if (application == null) throw new ArgumentNullException("application");
            if (container == null) throw new ArgumentNullException("container");
            if (settings == null) throw new ArgumentNullException("settings");
            this.application = application;
            this.container = container;
            this.settings = settings;
        }

        public override string FileExtension
        {
            get { return "mdf"; }
        }

        public override IEnumerable<FileInfo> PresentFiles
        { 
            // Uses the shared "DatabaseDataContext" registration, not the per-file transient
            // context that Create resolves.
            get { return PresentFilesProvider.GetLearnPackages(container.Resolve<Database.IDatabaseDataContext>("DatabaseDataContext")); }
        }

        public override void Create(string file)
        {
            base.Create(file);

            try
            {
                // Read from the LINQ mapping of the entity types, so the limits follow the mapped
                // column definitions.
                groupNameMax = Common.LinqExtension.GetLinqColumnLength(typeof(Database.Group), "Name");
                questionMax = Common.LinqExtension.GetLinqColumnLength(typeof(Database.RecordCard), "Question");
                answerMax = Common.LinqExtension.GetLinqColumnLength(typeof(Database.RecordCard), "Answer");

                var connectionString = settings.BuildConnectionString(file);
                // A transient context bound to this file's connection string, so each import gets
                // its own context.
                this.dbDataContext = container.Resolve<Database.IDatabaseDataContext>("DatabaseDataContextTransient", new Arguments(new { connectionString }));

                var ctx = dbDataContext as DataContext;
                if (!ctx.DatabaseExists())
                {
                    ctx.CreateDatabase();
                    // CreateDatabase leaves the connection open without the file; the helpers
                    // that reopen it need the file back in the connection string.
                    ctx.Connection.Close();
                    ctx.Connection.ConnectionString = connectionString;
                }
                else
                {
                    // An existing database is reset instead of recreated, so a package is written
                    // into an emptied store.
                    dbDataContext.Reset();
                }
                // Runs on both the new and the reset path.
                dbDataContext.FillCardboxes();
            }
            catch(Exception ex)
            {
                Logger.Error(@"SqlDatabaseSink, Create", ex);
                // Rethrown so the caller learns the target could not be prepared; the handlers
                // depend on dbDataContext set here.
                throw;
            }
        }

        public override void CardDataSink_GroupStarted(object sender, GroupStartedEventArgs args)
        {
            base.CardDataSink_GroupStarted(sender, args);

            // Example: GroupStarted(1, "A") then GroupStarted(2, "B") makes A a root and B a child
            // of A.
            Database.Group group = new Database.Group();
            group.Name = Common.Helper.Limit(args.Name, groupNameMax);
            group.Level = args.Level;
            if (args.Level != 1)
            {
                group.Parent = currentGroup;
            }
            try
            {
                dbDataContext.Groups.InsertOnSubmit(group);
                (dbDataContext as DataContext).SubmitChanges();
            }
            catch(Exception ex)
            {
                Logger.Error(@"SqlDatabaseSink, Group started", ex);
            }
            // The cursor moves even if the insert failed, so the following cards and child groups
            // refer to this group.
            currentGroup = group;
        }

        public override void CardDataSink_GroupComplete(object sender, EventArgs args)
        {
            base.CardDataSink_GroupComplete(sender, args);

            // Pops to the parent; after a level-1 group this is null until the next level-1 group
            // starts.
            currentGroup = currentGroup.Parent;
        }

        public override void CardDataSink_CardDataStarted(object sender, CardDataEventArgs args)
        {
            base.CardDataSink_CardDataStarted(sender, args);
            recordCard = new Database.RecordCard();
            recordCard.Question = Common.Helper.Limit(args.Question, questionMax);
            recordCard.Answer = Common.Helper.Limit(args.Answer, answerMax);
            recordCard.Sound = args.Sound;
            // Reads the Id that the group's own SubmitChanges produced; a card outside any group
            // would find currentGroup null.
            recordCard.GroupId = currentGroup.Id;

            try
            {
                dbDataContext.RecordCards.InsertOnSubmit(recordCard);
                (dbDataContext as DataContext).SubmitChanges();
            }
            catch (Exception ex)
            {
                Logger.Error("SqlDatabaseSink, Card Data Started", ex);
            }

        }

        public override void CardDataSink_BlobComplete(object sender, BlobCompleteEventArgs args)
        {
            base.CardDataSink_BlobComplete(sender, args);

            try
            {
                // The blob row is stored first and then linked, with its reference, to the most
                // recent card.
                Database.Blob blob = dbDataContext.InsertBlob(args.Content, args.Extension, args.Type);
                dbDataContext.InsertBlobLink(recordCard, blob, args.Reference);
            }
            catch (Exception ex)
            {
               Logger.Error("SqlDatabaseSink, Blob Complete", ex);
            }
        }

        public override void CardDataSink_End(object sender, EventArgs args)
        {
            try
            {
                (dbDataContext as DataContext).Connection.Close();
                // Dropped after closing, so any further event needs a new Create.
                dbDataContext = null;
            }
            catch (Exception ex)
            {
                Logger.Error("SqlDatabaseSink, End", ex);
            }
            base.CardDataSink_End(sender, args);
            Logger.Info(String.Format("Learning Package import into database {0} finished.", Path.GetFileName(file)));
        }
    }
}
