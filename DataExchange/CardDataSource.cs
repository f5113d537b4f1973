/*
 * Base for import sources that replay a file as events. The order is Start, then nested
 * GroupStarted/GroupComplete pairs, then a CardDataStarted/CardDataComplete pair per card with
 * optional blob pairs between them, and finally End. Subclasses implement Import and call the
 * protected Fire methods in that order; each method raises its event only when there is a
 * subscriber. The Start, GroupStarted, CardDataStarted and BlobStarted calls also maintain
 * counters for the current run, which subclasses read for logging.
 */
namespace DataExchange
{
    using Common;
    using System;
    using System.IO;

    public abstract class CardDataSource : CardData, ICardDataSource
    {
        public abstract int GroupingDepth { get; }
        /// <summary>
        /// Default for sources that use no database file.
        /// </summary>
        public virtual bool IsDbFileOpen(string dbFile) { return false; }

        public abstract bool Import(string file);
        public event EventHandler<EventArgs> Start;
        public event EventHandler<EventArgs> End;
        public event EventHandler<GroupStartedEventArgs> GroupStarted;
        public event EventHandler<EventArgs> GroupComplete;
        public event EventHandler<CardDataEventArgs> CardDataStarted;
        public event EventHandler<CardDataEventArgs> CardDataComplete;
        public event EventHandler<EventArgs> BlobStarted;
        public event EventHandler<BlobCompleteEventArgs> BlobComplete;

        public override string ToString()
        {
            return Name;
        }
        protected void FireStart()
        {
            if (Start != null)
            {
                Start(this, new EventArgs());
            }
            // The counters are reset after the Start handlers run, so they count only this run.
            groups = recordCards = blobs = 0;
        }
        protected void FireEnd()
        {
            if (End != null)
            {
                End(this, new EventArgs());
            }
        }
        protected void FireGroupStarted(int level, string name)
        {
            if (GroupStarted != null)
            {
                GroupStarted(this, new GroupStartedEventArgs(level, name));
            }
            // The count increases even when nobody subscribes, so an import without a sink still
            // reports its totals.
            groups++;
        }
        protected void FireGroupComplete()
        {
            if (GroupComplete != null)
            {
                GroupComplete(this, new EventArgs());
            }
        }
        protected void FireCardDataStarted(string question, string answer, byte[] sound)
        {
            if (CardDataStarted != null)
            {
                CardDataStarted(this, new CardDataEventArgs(question, answer, sound));
            }
            recordCards++;
        }
        protected void FireCardDataComplete(string question, string answer, byte[] sound)
        {
            if (CardDataComplete != null)
            {
                CardDataComplete(this, new CardDataEventArgs(question, answer, sound));
            }
        }
        protected void FireBlobStarted()
        {
            if (BlobStarted != null)
            {
                BlobStarted(this, new EventArgs());
            }
            blobs++;
        }
        /// <summary>
        /// Two forms: this one passes the blob as a stream with its hash, reference, extension and
        /// type; the overload below passes only the path of a file on disk.
        /// </summary>
        protected void FireBlobComplete(int hash, string reference, string extension, string type, Stream content)
        {
            if (BlobComplete != null)
            {
                BlobComplete(this, new BlobCompleteEventArgs(hash, reference, extension, type, content));
            }
        }
        protected void FireBlobComplete(string filePath)
        {
            if (BlobComplete != null)
            {
                BlobComplete(this, new BlobCompleteEventArgs(filePath));
            }
        }
        protected int groups;
        protected int recordCards;
        protected int blobs;
    }
}
