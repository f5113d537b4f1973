/*
 * Updates cards in a database file given to Create, resolving a per-file context through the
 * container and settings. All writing is inherited. Create must get a non-empty name here, since
 * no context exists otherwise.
 */
using System;
using System.Data.Linq;

using Castle.MicroKernel;
using Castle.Windsor;

using Common;
using Database;

namespace DataExchange
{
    public class UpdatingSqlDatabaseSink : UpdatingSqlDatabaseSinkBase
    {
        public UpdatingSqlDatabaseSink(IApplication application, IWindsorContainer container, ISettings settings)
        {
            if (application == null) throw new ArgumentNullException("application");
            if (container == null) throw new ArgumentNullException("container");
            if (settings == null) throw new ArgumentNullException("settings");
            this.application = application;
            this.container = container;
            this.settings = settings;
        }
    }
}
