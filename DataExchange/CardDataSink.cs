/*
 * Base for export targets that consume the event stream of one source. Create stores the target
 * path, Attach subscribes every handler to a source, and the End handler detaches again, so each
 * Attach covers one import run. All handlers are empty virtual hooks. Subclasses override the ones
 * they need and call the base, which matters for End because the base End does the unsubscription.
 */
namespace DataExchange
{
    using Common;
    using System;

    public abstract class CardDataSink : CardData, ICardDataSink
    {
        public virtual void Create(string file)
        {
            this.file = file;
        }

        /// <summary>
        /// Must be called before the source's Import, because events are received only while
        /// subscribed. Calling it twice subscribes each handler twice.
        /// </summary>
        public void Attach(ICardDataSource source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            this.source = source;

            source.Start += CardDataSink_Start;
            source.End += CardDataSink_End;
            source.GroupStarted += CardDataSink_GroupStarted;
            source.GroupComplete += CardDataSink_GroupComplete;
            source.CardDataStarted += CardDataSink_CardDataStarted;
            source.CardDataComplete += CardDataSink_CardDataComplete;
            source.BlobStarted += CardDataSink_BlobStarted;
            source.BlobComplete += CardDataSink_BlobComplete;
        }
        /// <summary>
        /// Throws only when Attach was never called. The source field is kept after detaching, so a
        /// repeated call removes handlers that are no longer present, which has no effect.
        /// </summary>
        public void Detach()
        {
            if (source == null)
            {
                throw new ArgumentNullException("source", "Attach not called");
            }
            source.Start -= CardDataSink_Start;
            source.End -= CardDataSink_End;
            source.GroupStarted -= CardDataSink_GroupStarted;
            source.GroupComplete -= CardDataSink_GroupComplete;
            source.CardDataStarted -= CardDataSink_CardDataStarted;
            source.CardDataComplete -= CardDataSink_CardDataComplete;
            source.BlobStarted -= CardDataSink_BlobStarted;
            source.BlobComplete -= CardDataSink_BlobComplete;
        }
        public virtual void CardDataSink_Start(object sender, EventArgs args)
        {
        }
        public virtual void CardDataSink_End(object sender, EventArgs args)
        {
            // Runs when the source fires End. Overrides that finish their own output first and
            // then call this base end the subscription last.
            Detach();
        }
        public virtual void CardDataSink_GroupStarted(object sender, GroupStartedEventArgs args)
        {
        }
        public virtual void CardDataSink_GroupComplete(object sender, EventArgs args)
        {
        }
        public virtual void CardDataSink_CardDataStarted(object sender, CardDataEventArgs args)
        {
        }
        public virtual void CardDataSink_CardDataComplete(object sender, CardDataEventArgs args)
        {
        }
        public override string ToString()
        {
            return Name;
        }
        public virtual void CardDataSink_BlobStarted(object sender, EventArgs args)
        {
        }
        public virtual void CardDataSink_BlobComplete(object sender, BlobCompleteEventArgs args)
        {
        }

        protected string file;
        private ICardDataSource source;
    }
}
