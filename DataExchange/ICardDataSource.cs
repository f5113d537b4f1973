/*
 * Produces a package as events for an attached sink. Import returns false when the file has no
 * database. Otherwise it raises Start, then one GroupStarted/GroupComplete pair per group with
 * card and blob events inside, then End.
 */
using System;

namespace DataExchange
{
    public interface ICardDataSource : ICardData
    {
        Int32 GroupingDepth { get; }

        Boolean IsDbFileOpen(String dbFile);

        Boolean Import(String file);

        event EventHandler<EventArgs> Start;
         
        event EventHandler<EventArgs> End;
            
        event EventHandler<GroupStartedEventArgs> GroupStarted;
            
        event EventHandler<EventArgs> GroupComplete;
            
        event EventHandler<CardDataEventArgs> CardDataStarted;
        
        event EventHandler<CardDataEventArgs> CardDataComplete;
        
        event EventHandler<EventArgs> BlobStarted;

        event EventHandler<BlobCompleteEventArgs> BlobComplete;
    }
}
