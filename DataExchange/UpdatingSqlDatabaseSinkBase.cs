/*
 * Overwrites question and answer of existing cards instead of inserting new ones. It pairs the
 * n-th incoming card with the n-th row of the RecordCards enumeration. Group, blob and sound data
 * are ignored. When more cards arrive than rows exist, the extra cards are dropped.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;

using Castle.MicroKernel;
using Castle.Windsor;

using Common;
using Database;


namespace DataExchange
{
    public abstract class UpdatingSqlDatabaseSinkBase : CardDataSink
    {
        protected IWindsorContainer container = null;
        protected ISettings settings;

        protected IDatabaseDataContext dbDataContext;

        private IEnumerator<RecordCard> enumerator;

        public UpdatingSqlDatabaseSinkBase()
        {
        }

        public override string FileExtension
        {
            get { return "mdf"; }
        }

        public override IEnumerable<FileInfo> PresentFiles
        { 
            get { return PresentFilesProvider.GetLearnPackages(container.Resolve<IDatabaseDataContext>("DatabaseDataContext")); }
        }

        public override void Create(string file)
        {
            base.Create(file);

            if (!String.IsNullOrEmpty(file))
            {
                var dbConnection = settings.BuildConnectionString(file);
                this.dbDataContext = container.Resolve<IDatabaseDataContext>("DatabaseDataContextTransient", new Arguments(new { connectionString = dbConnection }));
            }
            // Taken once per Create, so each incoming card advances one row.
            this.enumerator = dbDataContext.RecordCards.GetEnumerator();
        }

        public override void CardDataSink_CardDataStarted(object sender, CardDataEventArgs args)
        {
            base.CardDataSink_CardDataStarted(sender, args);
            // Returns false once the rows are used up; the card is then skipped.
            if (enumerator.MoveNext())
            {
                RecordCard rc = enumerator.Current;
                rc.Question = args.Question;
                rc.Answer = args.Answer;
                (dbDataContext as DataContext).SubmitChanges();
            }
        }

        public override void CardDataSink_End(object sender, EventArgs args)
        {
            (dbDataContext as DataContext).Connection.Close();
            base.CardDataSink_End(sender, args);
       }
    }
}
