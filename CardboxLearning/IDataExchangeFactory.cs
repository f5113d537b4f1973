/*
 * Supplies the available card data sink and source providers as arrays.
 */
using DataExchange;

namespace CardboxLearning
{
    public interface IDataExchangeFactory
    {
        ICardDataSink[] CardDataSinks { get; }
        ICardDataSource[] CardDataSources { get; }
    }
}
