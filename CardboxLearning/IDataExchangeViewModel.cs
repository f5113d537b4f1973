/*
 * Describes a view model for copying card data from a chosen source provider and file to a chosen
 * sink provider and file. It offers commands to select each end and to start the copy, plus a
 * read-only flag for a copy in progress.
 */
using System.Windows.Input;
using DataExchange;

namespace CardboxLearning
{
    public interface IDataExchangeViewModel
    {
        object Window { get; }
        ICommand SelectSource { get; }
        ICommand SelectSink { get; }
        ICommand Copy { get; }
        /// <summary>
        /// Takes an owner window and the active database name, and returns an OpenDbAction.
        /// </summary>
        OpenDbAction Show(object window, string activeDb);
        string SinkFile { get; set; }
        int SinkProviderSelectedIndex { get; set; }
        DataExchange.ICardDataSink SinkProviderSelectedItem { get; set; }
        string SourceFile { get; set; }
        int SourceProviderSelectedIndex { get; set; }
        DataExchange.ICardDataSource SourceProviderSelectedItem { get; set; }
        bool IsCopying { get; }
        DataExchange.ICardDataSink[] DataSinkProviders { get; }
        DataExchange.ICardDataSource[] DataSourceProviders { get; }
    }
}
