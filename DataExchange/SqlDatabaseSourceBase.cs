/*
 * Reads a package from a SQL database and replays it to a sink as events. Import selects the
 * context, returns false without events when the database is missing, migrates it and raises
 * Start. It then walks the group tree depth-first from the root, raises End and returns true. Each
 * group's cards are sent before its child groups. Each card's blob events come between its started
 * and complete events.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Linq;

using Castle.MicroKernel;
using Castle.Windsor;

using Common;
using Database;

namespace DataExchange
{
    public abstract class SqlDatabaseSourceBase : CardDataSource
    {
        protected IWindsorContainer container = null;
        protected ISettings settings;
        protected IDatabaseDataContext dbDataContext;

        public override int GroupingDepth
        { 
            get { return dbDataContext.GroupingDepth; }
        }

        public override string FileExtension
        {
            get { return "mdf"; }
        }

        public override IEnumerable<FileInfo> PresentFiles
        { 
            get 
            {
                // Sources built on an open context have no container, so they report no files.
                if (container == null) return new List<FileInfo>();
                return PresentFilesProvider.GetLearnPackages(container.Resolve<IDatabaseDataContext>("DatabaseDataContext")); 
            }
        }

        public override bool Import(string file)
        {
            // A null or empty name keeps the context already set, for example by
            // OpenSqlDatabaseSource.
            if (!String.IsNullOrEmpty(file))
            {
                var dbConnection = settings.BuildConnectionString(file);
                this.dbDataContext = container.Resolve<IDatabaseDataContext>("DatabaseDataContextTransient", new Arguments(new { connectionString = dbConnection }));
            }

            if (!(dbDataContext as DataContext).DatabaseExists()) return false;
            // Migration runs before reading, so the queries below see the current schema.
            dbDataContext.MigrateDb();
            FireStart();

            // The root is the group with no parent; First throws if there is none. The root itself
            // is never sent, only its descendants.
            Group root = dbDataContext.Groups.Where(gr => gr.Parent == null).First();
         
            Iterate(root);

            Logger.Info(String.Format(@"Learning Package exported: {0} groups, {1} record cards and {2} blobs.", this.groups, this.recordCards, this.blobs));

            FireEnd();
            return true;
        }

        private void Iterate(Group group)
        {
            // A group without children ends the recursion; its cards were already sent by the
            // caller.
            if (group.Groups == null || group.Groups.Count == 0) return;

            // Example: children ordered 1 and 2 give GroupStarted(1), its cards, its subtree,
            // GroupComplete, then the same for 2.
            foreach (Group gr in group.Groups.OrderBy(gr => gr.Order))
            {
                FireGroupStarted(gr.Level, gr.Name);
            
                TransmitRecordCards(gr);
                Iterate(gr);
                FireGroupComplete();
            }
        }

        private void TransmitRecordCards(Group group)
        {
            foreach (RecordCard rc in group.RecordCards.OrderBy(rc => rc.Order))
            {
                // The sound is copied to a fresh array for the started event and again for the
                // complete event.
                FireCardDataStarted(rc.Question, rc.Answer, rc.Sound != null? rc.Sound.ToArray() : null);
                TransmitBlobs(rc);
                FireCardDataComplete(rc.Question, rc.Answer, rc.Sound != null ? rc.Sound.ToArray() : null);
            }
        }

        private void TransmitBlobs(RecordCard card)
        {
            foreach (RecordCardBlobLink rcbLink in card.RecordCardBlobLinks)
            {
                var blob = rcbLink.Blob;
                // Waits on the asynchronous stream lookup for the Content column of this blob row.
                var stream = SqlExtension.GetStream(dbDataContext as DatabaseDataContext, "Blobs", "Content", blob.Id).Result;
                FireBlobStarted();
                // Hash must be set on the row, since .Value is read; the stream is closed right
                // after, so sinks must read it inside the handler.
                FireBlobComplete(blob.Hash.Value, rcbLink.Reference, blob.Extension, blob.Type, stream);
                stream.Close();
            }
        }
    }
}
