/*
 * Sink that writes nothing and only logs each event of an import, which makes the source's event
 * order visible. It needs no target file, so Create is not required. Start-type handlers call the
 * base first and log afterwards; completion handlers log first and call the base last, so End logs
 * before detaching.
 */
namespace DataExchange
{
    using Common;
    using System;

    /// <summary>
    /// For test purposes
    /// </summary>
    public class NullSink : CardDataSink
    {
        public NullSink(IApplication application)
        {
            if (application == null)
            {
                throw new ArgumentNullException("application");
            }
            this.application = application;
        }
        /// <summary>
        /// False here, because this sink opens no file.
        /// </summary>
        public override bool IsFileNameRequired
        {
            get
            {
                return false;
            }
        }
        public override void CardDataSink_Start(object sender, EventArgs args)
        {
            base.CardDataSink_Start(sender, args);
            Logger.Info("NullSink Import started.");
        }
        public override void CardDataSink_End(object sender, EventArgs args)
        {
            Logger.Info("NullSink Import complete.");
            base.CardDataSink_End(sender, args);
        }
        public override void CardDataSink_GroupStarted(object sender, GroupStartedEventArgs args)
        {
            base.CardDataSink_GroupStarted(sender, args);
            // Logs the level and name, for example "Group started at level 2 : L1" for a lesson
            // named L1.
            Logger.Info(string.Format("Group started at level {0} : {1}", args.Level, args.Name));
        }
        public override void CardDataSink_GroupComplete(object sender, EventArgs args)
        {
            Logger.Info("Group Complete.");
            base.CardDataSink_GroupComplete(sender, args);
        }
        public override void CardDataSink_CardDataStarted(object sender,
                                                          CardDataEventArgs args)
        {
            base.CardDataSink_CardDataStarted(sender, args);
            Logger.Info("Card Data started.");
        }
        public override void CardDataSink_CardDataComplete(object sender, CardDataEventArgs args)
        {
            Logger.Info("Card Data complete.");
            base.CardDataSink_CardDataComplete(sender, args);
        }
    }
}
