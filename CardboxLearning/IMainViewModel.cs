/*
 * Describes the main view model, which ties the data exchange view model, database context, state
 * machine, learn session, settings and current record card to the main window. It also exposes the
 * learning commands and the package, editing and about commands that the window binds to.
 */
using System.Windows.Input;
using Common;
using DataExchange;
using Database;

namespace CardboxLearning
{
    /// <summary>
    /// Inherits IStreamProvider, so the main view model also serves as a stream provider.
    /// </summary>
    public interface IMainViewModel : IStreamProvider
    {
        object Window { get; }
        IDataExchangeViewModel DataExchangeViewModel { get; }
        IDatabaseDataContext DatabaseDataContext { get; }
        ILearningStateMachine LearningStateMachine { get; }
        ILearnSession LearnSession { get; }
        ISettings Settings { get; }
        IRecordCardViewModel RecordCard { get;}
        INodeViewModel SelectedGroup { get; set; }
        /// <summary>
        /// Write-only: a cardbox can be set here, but not read back through this interface.
        /// </summary>
        Cardbox SelectedCardbox { set; }
        bool IsDisposed { get; }
        bool Proofing { get; }
        /// <summary>
        /// Read-only mode flags that callers can query but not set here.
        /// </summary>
        bool InBasicMode { get; }
        bool EditCardboxes { get; }
        // Commands
        ICommand Fail { get; }
        ICommand Fill { get; }
        ICommand Hear { get; }
        ICommand Proof { get; }
        ICommand Reset { get; }
        ICommand Select { get; }
        ICommand Succeed { get; }
        ICommand Take { get; }        
        ICommand Cleanup { get; }

        /// <summary>
        /// Package, editing and information commands, separate from the learning commands above.
        /// </summary>
        ICommand OnModeChanged { get; }
        ICommand NewLearnPackage { get; }
        ICommand OpenLearnPackage { get; }
        ICommand RenameLearnPackage { get; }
        ICommand DataExchange { get; }
        ICommand EditTreeview { get; }
        ICommand EditCardboxesCommand { get; }
        ICommand ShowWebPage { get; }
        ICommand AboutCommand { get; }
    }
}
