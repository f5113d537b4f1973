namespace DataExchange
{
    using System;
    using Castle.Core.Logging;

    public class DataExchanger
    {
        public DataExchanger(ICardDataSink sink, ICardDataSource source)
        {
            if (sink == null) { throw new ArgumentNullException("sink"); }
            if (source == null) { throw new ArgumentNullException("source"); }

            this.sink = sink;
            this.source = source;
        }
        public bool Copy(string sinkFile, string sourceFile)
        {
            sink.Create(sinkFile);
            sink.Attach(source);
            // A refused file starts nothing, so the sink is ended here: it closes its file and
            // detaches, and the next copy through it starts clean.
            if (source.Import(sourceFile)) return true;
            sink.CardDataSink_End(source, EventArgs.Empty);
            return false;
        }
        private ICardDataSink sink;
        private ICardDataSource source;
    }
}
