/*
 * Receives a package as a stream of events. Create prepares the target and must come before any
 * handler, and Attach ties the handlers to a source. A source calls Start, then nested
 * GroupStarted/GroupComplete pairs with card and blob events inside, then End.
 */
using System;

namespace DataExchange
{
    public interface ICardDataSink : ICardData
    {
        void Create(String file);

        void Attach(ICardDataSource source);

        void Detach();

        void CardDataSink_Start(Object sender, EventArgs args);

        void CardDataSink_End(Object sender, EventArgs args);

        void CardDataSink_GroupStarted(Object sender, GroupStartedEventArgs args);
        
        void CardDataSink_GroupComplete(Object sender, EventArgs args);

        void CardDataSink_CardDataStarted(Object sender, CardDataEventArgs args);

        void CardDataSink_CardDataComplete(Object sender, CardDataEventArgs args);

        void CardDataSink_BlobStarted(Object sender, EventArgs args);

        void CardDataSink_BlobComplete(Object sender, BlobCompleteEventArgs args);
    }
}
