/*
 * Declares the top-level tree view model. It gives access to the database context, the settings,
 * the node manager and the current record card, holds the selected group, and exposes the commands
 * that edit the tree. The file also defines enums for resort modes, learning states and the way a
 * database is opened.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Castle.Core.Logging;
using Common;
using Database;
using GalaSoft.MvvmLight;
using Microsoft.Win32;

namespace CardboxLearning
{
    public interface ITreeViewModel
    {
        IDatabaseDataContext DatabaseDataContext { get; }
        ISettings Settings { get; }
        INodeManager NodeManager { get; }
        IRecordCardViewModel RecordCard { get; }
        /// <summary>
        /// This is the only settable member of the interface, and every other member is read-only.
        /// </summary>
        INodeViewModel SelectedGroup { get; set; }

        ICommand ToggleVisibilityMode { get; }
        ICommand AddGroup { get; }
        ICommand AddRecordCard { get; }
        ICommand RemoveEntry { get; }
        ICommand Cut { get; }
        ICommand Paste { get; }
        ICommand SortAscending { get; }
        ICommand SortDescending { get; }
        ICommand MoveUp { get; }
        ICommand MoveDown { get; }
        ICommand EditHeader { get; }
        ICommand EditHeaderEsc { get; }
        ICommand EditHeaderEnter { get; }
    }

    public enum ResortMode { Learning, Succeeded, Failed };
    public enum LearningStates { Undefined, Initializing, Basic, Learning, Remembering, Proofing };

    public enum OpenDbAction
    {
        None,
        Read,
        Write
    }
}
