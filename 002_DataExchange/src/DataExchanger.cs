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
        public void Copy(string sinkFile, string sourceFile)
        {
            sink.Create(sinkFile);
            sink.Attach(source);
            source.Import(sourceFile);
        }
        private ICardDataSink sink;
        private ICardDataSource source;
    }
}
