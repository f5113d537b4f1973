/*
 * Reads a package from a data context the caller has already opened, instead of resolving one per
 * file. The container stays null, so the inherited PresentFiles returns an empty list. Import
 * called with a null or empty name keeps this context.
 */
using System;
using System.Data.Linq;
using System.Linq;

using Common;
using Database;

namespace DataExchange
{
    public class OpenSqlDatabaseSource : SqlDatabaseSourceBase
    {
        public OpenSqlDatabaseSource(IApplication application, IDatabaseDataContext databaseDataContext)
        {
            if (application == null) throw new ArgumentNullException("application");
            if (databaseDataContext == null) throw new ArgumentNullException("databaseDataContext");
            this.application = application;
            this.dbDataContext = databaseDataContext;
        }

        public override bool IsFileNameRequired
        {
            get { return false; }
        }

        public override bool IsDbFileOpen(string dbFile)
        {
            // A case-insensitive substring test on the connection string, so "Learn.mdf" matches
            // any connection string containing "learn.mdf".
            return (dbDataContext as DataContext).Connection.ConnectionString.ToLower().Contains(dbFile.ToLower());
        }
    }
}
