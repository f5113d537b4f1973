/*
 * Backs the data exchange dialog. The user picks a source and a sink provider by index, chooses
 * files for those that need one and starts a copy that runs on a worker thread. The selected items
 * are derived from the indexes over provider arrays taken once from IDataExchangeFactory, so
 * setting either one notifies both. Show opens the dialog modally. Only when a copy succeeded
 * while it was open does it report, through GetOpenDbAction, whether to reopen the current learn
 * package or open the one just written.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Castle.Core;
using Castle.Core.Logging;
using Common;
using DataExchange;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;

namespace CardboxLearning
{
    /// <summary>
    /// Backs the data exchange dialog: a source and a sink chosen among the providers, their files,
    /// and the copy from one to the other.
    /// </summary>
    public class DataExchangeViewModel : NotifyPropertyChanged, IDataExchangeViewModel
    {
        private readonly IDynamicWindowFactory windowFactory;
        /// <summary>
        /// Both start at 0, so the first provider of each list is preselected; an index out of
        /// range, such as -1, means none.
        /// </summary>
        private int sourceProviderSelectedIndex;
        private int sinkProviderSelectedIndex;
        private string sourceFile;
        private string sinkFile;
        private bool isCopying;
        /// <summary>
        /// Reset on each Show and set only by a finished copy, so Show reports copies made during
        /// that showing alone.
        /// </summary>
        private bool copied;

        public DataExchangeViewModel(IDataExchangeFactory dataExchangeFactory, IDynamicWindowFactory windowFactory)
        {
            if (dataExchangeFactory == null) throw new ArgumentNullException(nameof(dataExchangeFactory));
            this.windowFactory = windowFactory ?? throw new ArgumentNullException(nameof(windowFactory));
            DataSourceProviders = dataExchangeFactory.CardDataSources;
            DataSinkProviders = dataExchangeFactory.CardDataSinks;

            // A cancelled file dialog returns null, and ?? keeps the file chosen before.
            SelectSource = new RelayCommand(() => SourceFile = AskForFile("OpenFileDialog", SourceProviderSelectedItem, SourceFile) ?? SourceFile,
                                            () => SourceProviderSelectedItem != null && SourceProviderSelectedItem.IsFileNameRequired && !IsCopying);
            SelectSink = new RelayCommand(() => SinkFile = AskForFile("SaveFileDialog", SinkProviderSelectedItem, SinkFile) ?? SinkFile,
                                          () => SinkProviderSelectedItem != null && SinkProviderSelectedItem.IsFileNameRequired && !IsCopying);
            // Its enabled state follows CanCopy and is requeried by WPF's CommandManager.
            Copy = new RelayCommand(() => RunCopy(), () => CanCopy);
        }

        public object Window { get; private set; }

        public ICommand SelectSource { get; private set; }
        public ICommand SelectSink { get; private set; }
        public ICommand Copy { get; private set; }

        public ICardDataSource[] DataSourceProviders { get; private set; }
        public ICardDataSink[] DataSinkProviders { get; private set; }

        public int SourceProviderSelectedIndex
        {
            get { return sourceProviderSelectedIndex; }
            set
            {
                sourceProviderSelectedIndex = value;
                OnPropertyChanged(nameof(SourceProviderSelectedIndex));
                OnPropertyChanged(nameof(SourceProviderSelectedItem));
            }
        }

        /// <summary>
        /// DoNotWire keeps Windsor from injecting into this settable property.
        /// </summary>
        [DoNotWire]
        public ICardDataSource SourceProviderSelectedItem
        {
            get { return At(DataSourceProviders, SourceProviderSelectedIndex); }
            // A provider not in the array sets the index to -1, which reads back as null.
            set { SourceProviderSelectedIndex = Array.IndexOf(DataSourceProviders, value); }
        }

        public int SinkProviderSelectedIndex
        {
            get { return sinkProviderSelectedIndex; }
            set
            {
                sinkProviderSelectedIndex = value;
                OnPropertyChanged(nameof(SinkProviderSelectedIndex));
                OnPropertyChanged(nameof(SinkProviderSelectedItem));
            }
        }

        [DoNotWire]
        public ICardDataSink SinkProviderSelectedItem
        {
            get { return At(DataSinkProviders, SinkProviderSelectedIndex); }
            set { SinkProviderSelectedIndex = Array.IndexOf(DataSinkProviders, value); }
        }

        public string SourceFile
        {
            get { return sourceFile; }
            set { sourceFile = value; OnPropertyChanged(nameof(SourceFile)); }
        }

        public string SinkFile
        {
            get { return sinkFile; }
            set { sinkFile = value; OnPropertyChanged(nameof(SinkFile)); }
        }

        public bool IsCopying
        {
            get { return isCopying; }
            private set { isCopying = value; OnPropertyChanged(nameof(IsCopying)); }
        }

        /// <summary>
        /// Both providers are chosen and each has the file it asks for.
        /// </summary>
        public bool CanCopy =>
            !IsCopying && SourceProviderSelectedItem != null && SinkProviderSelectedItem != null &&
            (!SourceProviderSelectedItem.IsFileNameRequired || !string.IsNullOrEmpty(SourceFile)) &&
            (!SinkProviderSelectedItem.IsFileNameRequired || !string.IsNullOrEmpty(SinkFile));

        /// <summary>
        /// Shows the dialog owned by window and tells what becomes of the learn package activeDb.
        /// </summary>
        public OpenDbAction Show(object window, string activeDb)
        {
            // Cleared first, so a copy from an earlier showing is not reported again.
            copied = false;
            dynamic dialog = windowFactory.GetWindow("CardDataExchangeWindow");
            dialog.DataContext = this;
            // Window owns the file dialogs from AskForFile while this dialog is open, and is
            // cleared once it closes.
            Window = dialog;
            dialog.ShowDialog(window);
            Window = null;
            return copied ? GetOpenDbAction(activeDb) : OpenDbAction.None;
        }

        /// <summary>
        /// After a copy into a learn package: Write when it was the open one, which is then reloaded,
        /// Read when it is another one, which is then opened; None for other sinks.
        /// </summary>
        public OpenDbAction GetOpenDbAction(string activeDb)
        {
            var sink = SinkProviderSelectedItem;
            // Only sinks writing mdf files produce learn packages, and the extension is compared
            // exactly as stored.
            if (sink == null || sink.FileExtension != "mdf")
            {
                return OpenDbAction.None;
            }
            // A sink that needs no file name counts as writing the open package. Otherwise the
            // paths are compared in full, ignoring case: SinkFile D:\p\x.mdf with activeDb
            // d:\P\X.MDF also gives Write.
            if (!sink.IsFileNameRequired || IsSameFile(SinkFile, activeDb))
            {
                return OpenDbAction.Write;
            }
            return OpenDbAction.Read;
        }

        private static bool IsSameFile(string file, string other)
        {
            // Both paths are made full first, so a relative and an absolute form of one file
            // match; an empty one gives false.
            return !string.IsNullOrEmpty(file) && !string.IsNullOrEmpty(other) &&
                   string.Equals(Path.GetFullPath(file), Path.GetFullPath(other), StringComparison.OrdinalIgnoreCase);
        }

        private static T At<T>(T[] items, int index) where T : class
        {
            // Any index outside the array, the -1 from IndexOf included, yields null instead of
            // throwing.
            return index >= 0 && index < items.Length ? items[index] : null;
        }

        private string AskForFile(string dialogName, ICardData provider, string current)
        {
            dynamic dialog = windowFactory.GetWindow(dialogName);
            dialog.Filter = provider.FileType;
            // The provider's first present file gives the starting folder only when no file has
            // been chosen yet.
            var present = provider.PresentFiles.FirstOrDefault();
            if (!string.IsNullOrEmpty(current))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(Path.GetFullPath(current));
            }
            else if (present != null)
            {
                dialog.InitialDirectory = present.DirectoryName;
            }
            // ShowDialog returns a nullable bool, so only an explicit true counts; cancelling
            // gives null.
            return dialog.ShowDialog(Window) == true ? dialog.FileName : null;
        }

        private void RunCopy()
        {
            var source = SourceProviderSelectedItem;
            var sink = SinkProviderSelectedItem;
            // Providers that need no file get null, whatever name is still in the box.
            var sourceFile = source.IsFileNameRequired ? SourceFile : null;
            var sinkFile = sink.IsFileNameRequired ? SinkFile : null;
            // The sink empties its file first, so the open learn package is no target.
            if (sinkFile != null && source.IsDbFileOpen(sinkFile))
            {
                Messenger.Default.Send(new UserMessage(this, Application.Current.GetString("DbFileOpen")) { Category = LoggerLevel.Warn });
                return;
            }
            // Set before the task starts, so CanCopy and both select commands are off during the
            // copy.
            IsCopying = true;
            // The copy runs off the UI thread. The continuation is scheduled on the UI context, so
            // the properties and messages it touches change there.
            Task.Run(() => new DataExchanger(sink, source).Copy(sinkFile, sourceFile))
                .ContinueWith(task =>
                {
                    IsCopying = false;
                    // A source that refuses its file copies nothing, as does one that fails.
                    if (task.IsFaulted || !task.Result)
                    {
                        // When the copy returned false without throwing, task.Exception is null,
                        // and the failure is logged without one.
                        Logger.Error("Data exchange failed", task.Exception);
                        Messenger.Default.Send(new UserMessage(this, "The cards could not be copied.")
                        {
                            Category = LoggerLevel.Error,
                            Exception = task.Exception?.InnerException
                        });
                    }
                    else
                    {
                        copied = true;
                    }
                    // Commands are requeried at once, since a background task ending raises no
                    // input event that would do so.
                    CommandManager.InvalidateRequerySuggested();
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
