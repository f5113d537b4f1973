/*
 * Updates cards in a data context the caller has already opened. The inherited Create keeps that
 * context when it gets a null or empty file name.
 */
using System;

using Common;
using Database;

namespace DataExchange
{
    public class OpenUpdatingSqlDatabaseSink : UpdatingSqlDatabaseSinkBase
    {
        public OpenUpdatingSqlDatabaseSink(IApplication application, IDatabaseDataContext databaseDataContext)
        {
            if (application == null) throw new ArgumentNullException("application");
            if (databaseDataContext == null) throw new ArgumentNullException("databaseDataContext");
            this.application = application;
            this.dbDataContext = databaseDataContext;
        }

        /// <summary>
        /// No file name is needed because the context is supplied at construction.
        /// </summary>
        public override bool IsFileNameRequired
        {
            get { return false; }
        }
    }
}
