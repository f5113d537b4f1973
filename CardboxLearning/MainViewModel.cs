/*
 * Is the main window's data context. It ties the window's commands to the learn session, the
 * learning state machine and the record card view, and opens the other dialogs. The state machine
 * steers the flow: each command moves it to a new state. LearningStateMachine_Enter then sets the
 * Basic substate, refreshes the bound flags and requeries the commands. Creating, opening,
 * renaming or importing into a learn package ends in Open, which rebuilds the application's
 * container. The class also serves as the blob drive's stream provider, reading each blob through
 * a data context of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Common;
using Database;
using GalaSoft.MvvmLight.CommandWpf;

namespace CardboxLearning
{
    /// <summary>
    /// Backs the main window: learning with the selected cardbox through the learning states, the
    /// working modes, the learn package commands and the dialogs.
    /// </summary>
    public class MainViewModel : NotifyPropertyChanged, IMainViewModel, IDisposable
    {
        /// <summary>
        /// Static, so one docker serves every main view model made across the rebuilds and anchors
        /// on the main window only once.
        /// </summary>
        private static WindowDocker docker;

        /// <summary>
        /// dynamic, so calls such as Play and FocusEnabledButton reach the window proxy at run
        /// time.
        /// </summary>
        private readonly dynamic window;
        private readonly IDynamicWindowFactory windowFactory;
        private readonly IApplication application;
        private readonly IAboutViewModel aboutViewModel;
        private readonly MathEditorViewModel mathEditorViewModel;
        private Cardbox selectedCardbox;
        private bool editCardboxes;
        private int workingAreaIndex;

        public MainViewModel(IDynamicWindow window, ISettings settings, IDatabaseDataContext databaseDataContext,
            ILearnSession learnSession, ILearningStateMachine learningStateMachine, IRecordCardViewModel recordCard,
            INodeManager nodeManager, ITreeViewModel treeViewModel, IDataExchangeViewModel dataExchangeViewModel,
            IDynamicWindowFactory windowFactory, IApplication application, IAboutViewModel aboutViewModel,
            IMultimediaViewModel multimediaViewModel, MathEditorViewModel mathEditorViewModel)
        {
            this.window = window ?? throw new ArgumentNullException(nameof(window));
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            DatabaseDataContext = databaseDataContext ?? throw new ArgumentNullException(nameof(databaseDataContext));
            LearnSession = learnSession ?? throw new ArgumentNullException(nameof(learnSession));
            LearningStateMachine = learningStateMachine ?? throw new ArgumentNullException(nameof(learningStateMachine));
            RecordCard = recordCard ?? throw new ArgumentNullException(nameof(recordCard));
            NodeManager = nodeManager ?? throw new ArgumentNullException(nameof(nodeManager));
            TreeViewModel = treeViewModel ?? throw new ArgumentNullException(nameof(treeViewModel));
            DataExchangeViewModel = dataExchangeViewModel ?? throw new ArgumentNullException(nameof(dataExchangeViewModel));
            this.windowFactory = windowFactory ?? throw new ArgumentNullException(nameof(windowFactory));
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            this.aboutViewModel = aboutViewModel ?? throw new ArgumentNullException(nameof(aboutViewModel));
            MultimediaViewModel = multimediaViewModel ?? throw new ArgumentNullException(nameof(multimediaViewModel));
            this.mathEditorViewModel = mathEditorViewModel ?? throw new ArgumentNullException(nameof(mathEditorViewModel));

            NodeManager.IsEditingEnabled = Settings.IsEditingEnabled;
            ((INotifyPropertyChanged)TreeViewModel).PropertyChanged += (s, e) =>
            {
                OnPropertyChanged(nameof(SelectedGroup));
                OnPropertyChanged(nameof(NavigationItems));
                OnPropertyChanged(nameof(NavigationSelection));
            };
            // Subscribed before the first ChangeTo, so entering Initializing and Basic below
            // already updates the flags.
            LearningStateMachine.Enter += LearningStateMachine_Enter;
            CreateCommands();

            LearningStateMachine.ChangeTo(LearningStates.Initializing);
            // Ordered by id, so the lowest cardbox is selected first. With no cardboxes nothing is
            // selected, and Fill stays disabled.
            Cardboxes = ((DatabaseDataContext)DatabaseDataContext).Cardboxes.OrderBy(c => c.Id).ToList();
            selectedCardbox = Cardboxes.FirstOrDefault();
            if (selectedCardbox != null)
            {
                // The field is set directly, not through SelectedCardbox, because Select requires
                // the Basic state, which is not yet entered.
                LearnSession.SelectCardbox(selectedCardbox);
            }
            WorkingAreaIndex = TabOf(Settings.UIMode);
            // Entering Basic now decides the first substate from the selected cardbox.
            LearningStateMachine.ChangeTo(LearningStates.Basic);

            // Set last, once the commands and properties are ready for the bindings.
            this.window.DataContext = this;
        }

        #region Properties

        public object Window => window;
        public IDataExchangeViewModel DataExchangeViewModel { get; private set; }
        public IDatabaseDataContext DatabaseDataContext { get; private set; }
        public ILearningStateMachine LearningStateMachine { get; private set; }
        public ILearnSession LearnSession { get; private set; }
        public ISettings Settings { get; private set; }
        public IRecordCardViewModel RecordCard { get; private set; }
        public INodeManager NodeManager { get; private set; }
        public ITreeViewModel TreeViewModel { get; private set; }
        public IMultimediaViewModel MultimediaViewModel { get; private set; }
        public IList<Cardbox> Cardboxes { get; private set; }
        public IEnumerable<UIMode> Modes => Enum.GetValues(typeof(UIMode)).Cast<UIMode>();

        public INodeViewModel SelectedGroup
        {
            get { return TreeViewModel.SelectedGroup; }
            set { TreeViewModel.SelectedGroup = value; }
        }

        /// <summary>
        /// The record cards of the selected group, or of the selected card's group, for the
        /// editing tab to step through.
        /// </summary>
        public IEnumerable<INodeViewModel> NavigationItems
        {
            get
            {
                // A selected card stands for its parent group, so selecting a card of group G
                // lists G's cards, just as selecting G does.
                var group = SelectedGroup?.ContentItem is RecordCard ? SelectedGroup.Parent : SelectedGroup;
                return group?.RecordCardItems;
            }
        }

        /// <summary>
        /// The card edited: choosing one selects it.
        /// </summary>
        public INodeViewModel NavigationSelection
        {
            get { return SelectedGroup?.ContentItem is RecordCard ? SelectedGroup : null; }
            set
            {
                // Choosing a card makes it the tree's selection, whose change event refreshes
                // these properties. A null is ignored, so clearing the list keeps the selection.
                if (value != null)
                {
                    SelectedGroup = value;
                    value.IsSelected = true;
                }
            }
        }

        public Cardbox SelectedCardbox
        {
            get { return selectedCardbox; }
            set
            {
                // Goes through Select, so the cardbox changes only in the Basic state.
                if (value != null && value != selectedCardbox && Select.CanExecute(value))
                {
                    Select.Execute(value);
                }
            }
        }

        public bool IsDisposed { get; private set; }
        public bool Proofing => LearningStateMachine.LearningState == LearningStates.Proofing;
        public bool InBasicMode => LearningStateMachine.LearningState == LearningStates.Basic;
        public bool EditCardboxes => editCardboxes;

        /// <summary>
        /// The tab of the working area: learning, testing or editing.
        /// </summary>
        public int WorkingAreaIndex
        {
            get { return workingAreaIndex; }
            private set { workingAreaIndex = value; OnPropertyChanged(nameof(WorkingAreaIndex)); }
        }

        #endregion

        #region Commands

        public ICommand Fail { get; private set; }
        public ICommand Fill { get; private set; }
        public ICommand Hear { get; private set; }
        public ICommand Proof { get; private set; }
        public ICommand Reset { get; private set; }
        public ICommand Select { get; private set; }
        public ICommand Succeed { get; private set; }
        public ICommand Take { get; private set; }
        public ICommand Cleanup { get; private set; }
        public ICommand OnModeChanged { get; private set; }
        public ICommand NewLearnPackage { get; private set; }
        public ICommand OpenLearnPackage { get; private set; }
        public ICommand RenameLearnPackage { get; private set; }
        public ICommand DataExchange { get; private set; }
        public ICommand EditTreeview { get; private set; }
        public ICommand EditCardboxesCommand { get; private set; }
        public ICommand ShowWebPage { get; private set; }
        public ICommand AboutCommand { get; private set; }
        public ICommand CommonSettings { get; private set; }
        public ICommand TinyMceSettings { get; private set; }
        public ICommand EquationEditor { get; private set; }
        public ICommand MultimediaProvider { get; private set; }
        public ICommand UseDokanFs { get; private set; }

        private void CreateCommands()
        {
            Take = new RelayCommand(() =>
            {
                // Testing takes a card to Remembering; any other mode takes it to Learning.
                var newState = Settings.UIMode == UIMode.Testing ? LearningStates.Remembering : LearningStates.Learning;
                // A second Take while Learning first puts the current card back with
                // ResortMode.Learning and returns to Basic, then takes the next card.
                if (LearningStateMachine.LearningState == LearningStates.Learning)
                {
                    LearnSession.ResortRecordCard(ResortMode.Learning, Settings.Random);
                    LearningStateMachine.ChangeTo(LearningStates.Basic);
                }
                if (!LearningStateMachine.CanChangeTo(newState))
                {
                    // If the machine cannot enter the new state, the card view is emptied and no
                    // card is taken.
                    RecordCard.Detach();
                    return;
                }
                RecordCard.ReverseMode = Settings.Reverse;
                RecordCard.Attach(LearnSession.TakeRecordCard(Settings.Random));
                LearningStateMachine.ChangeTo(newState);
            }, () => (Settings.UIMode == UIMode.Learning || Settings.UIMode == UIMode.Testing) &&
                     (LearningStateMachine.LearningState == LearningStates.Learning ||
                      LearningStateMachine.CanChangeTo(Settings.UIMode == UIMode.Testing ? LearningStates.Remembering : LearningStates.Learning)));

            Proof = new RelayCommand(() => LearningStateMachine.ChangeTo(LearningStates.Proofing),
                                     () => LearningStateMachine.CanChangeTo(LearningStates.Proofing));
            // Succeed and Fail are possible only while a card is being proofed.
            Succeed = new RelayCommand(() => Resort(ResortMode.Succeeded), () => Proofing);
            Fail = new RelayCommand(() => Resort(ResortMode.Failed), () => Proofing);

            Fill = new RelayCommand(() =>
            {
                // ToList takes a fixed list of the checked groups before filling starts.
                foreach (var group in LearnSession.CheckedGroups.ToList())
                {
                    LearnSession.FillRecordCards(group);
                }
                // Back in Basic, the substate is worked out again: WaitingForTake once the session
                // can learn.
                LearningStateMachine.ChangeTo(LearningStates.Basic);
            }, () => LearningStateMachine.BasicSubstate == BasicSubstates.WaitingForFill && selectedCardbox != null);

            Reset = new RelayCommand(() =>
            {
                LearnSession.ResetCardbox();
                LearningStateMachine.ChangeTo(LearningStates.Basic);
            }, () => InBasicMode && LearnSession.HasContent);

            Select = new RelayCommand<Cardbox>(cardbox =>
            {
                // The field changes before the session switches, and the change is raised last,
                // once the machine is back in Basic.
                selectedCardbox = cardbox;
                LearnSession.SelectCardbox(cardbox);
                LearningStateMachine.ChangeTo(LearningStates.Basic);
                OnPropertyChanged(nameof(SelectedCardbox));
            }, cardbox => cardbox != null && InBasicMode);

            // TempFileHelper turns the card's sound into an mp3 file path for the window to play.
            Hear = new RelayCommand(() => window.Play(TempFileHelper.Default.GetTempFile("mp3", RecordCard.Sound)),
                                    () => RecordCard.Sound != null && !InBasicMode);

            OnModeChanged = new RelayCommand<UIMode>(mode =>
            {
                // The mode is stored in the settings at once, and Take's choice of state reads it
                // from there.
                Settings.UIMode = mode;
                WorkingAreaIndex = TabOf(mode);
                // A card round in progress is left for Basic without being resorted.
                if (LearningStateMachine.LearningState != LearningStates.Basic)
                {
                    LearningStateMachine.ChangeTo(LearningStates.Basic);
                }
                // In Editing the card selected in the tree is shown for editing; the other modes
                // start with an empty card view.
                if (mode == UIMode.Editing && SelectedGroup?.ContentItem is RecordCard card)
                {
                    RecordCard.Attach(card);
                }
                else
                {
                    RecordCard.Detach();
                }
            });

            EditTreeview = new RelayCommand(() =>
            {
                // The setting first: the tree's templates read it when the node manager refreshes them.
                Settings.IsEditingEnabled = !NodeManager.IsEditingEnabled;
                NodeManager.IsEditingEnabled = Settings.IsEditingEnabled;
            });
            EditCardboxesCommand = new RelayCommand(() =>
            {
                editCardboxes = !editCardboxes;
                OnPropertyChanged(nameof(EditCardboxes));
            });

            Cleanup = new RelayCommand(() => RecordCard.CleanDb());
            NewLearnPackage = new RelayCommand(CreateLearnPackage);
            OpenLearnPackage = new RelayCommand(() =>
            {
                var file = AskForFile("OpenFileDialog");
                if (file != null) Open(file);
            });
            RenameLearnPackage = new RelayCommand(Rename);
            DataExchange = new RelayCommand(() =>
            {
                // Read opens the sink file just written, and Write reopens the current package to
                // show the copied cards; None changes nothing.
                switch (DataExchangeViewModel.Show(window, Settings.DatabaseFile))
                {
                    case OpenDbAction.Read:
                        Open(DataExchangeViewModel.SinkFile);
                        break;
                    case OpenDbAction.Write:
                        Open(Settings.DatabaseFile);
                        break;
                }
            });

            // page is taken relative to the program's folder and opened with the program
            // associated with it.
            ShowWebPage = new RelayCommand<string>(page => Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, page)));
            AboutCommand = new RelayCommand(() => ((dynamic)aboutViewModel.Window).ShowDialog(window));
            CommonSettings = new RelayCommand(() => EditSettings("CommonSettingsWindow"));
            TinyMceSettings = new RelayCommand(() => EditSettings("TinyMceSettingsWindow"));
            EquationEditor = new RelayCommand(() => ShowDocked("MathEditorWindow", mathEditorViewModel));
            MultimediaProvider = new RelayCommand(() =>
            {
                ((MultimediaViewModel)MultimediaViewModel).Mode = 0;
                ShowDocked("MultimediaWindow", MultimediaViewModel);
            });
            UseDokanFs = new RelayCommand(() =>
            {
                // Apply mounts or unmounts according to the setting as it stands, and the shown
                // card is then rendered anew.
                BlobFileSystem.Apply(Settings, this);
                RenderAnew();
            });
        }

        #endregion

        /// <summary>
        /// A blob's content, for the blob file system: read on its threads through a data context
        /// of its own, not the one the views query.
        /// </summary>
        public Stream GetStream(int id)
        {
            // Each call uses a new context on the current connection string, and Result blocks the
            // calling Dokan thread until the blob is fetched.
            using (var dataContext = new DatabaseDataContext(Settings.ConnectionString))
            {
                return dataContext.GetStream("Blobs", "Content", id).Result;
            }
        }

        public void Dispose()
        {
            // Unsubscribing stops the state machine from raising events into this instance once it
            // is disposed.
            LearningStateMachine.Enter -= LearningStateMachine_Enter;
            IsDisposed = true;
        }

        private void LearningStateMachine_Enter(object sender, StateChangeEventArgs e)
        {
            if (e.NewState == LearningStates.Basic)
            {
                // The substate is decided only on entering Basic: WaitingForTake when the session
                // has cards to learn, otherwise WaitingForFill, which enables Fill.
                e.NewBasicSubstate = LearnSession.CanLearn() ? BasicSubstates.WaitingForTake : BasicSubstates.WaitingForFill;
            }
            OnPropertyChanged(nameof(Proofing));
            OnPropertyChanged(nameof(InBasicMode));
            CommandManager.InvalidateRequerySuggested();
            // Focus moves after the requery, so it lands on a button that is enabled in the new
            // state.
            window.FocusEnabledButton();
        }

        private void Resort(ResortMode resortMode)
        {
            // The random setting applies to resorting too; Basic then picks the next substate.
            LearnSession.ResortRecordCard(resortMode, Settings.Random);
            LearningStateMachine.ChangeTo(LearningStates.Basic);
        }

        private static int TabOf(UIMode mode)
        {
            // Testing gives tab 1 and Editing tab 2; Learning and any other mode give 0.
            return mode == UIMode.Testing ? 1 : mode == UIMode.Editing ? 2 : 0;
        }

        #region Learn packages

        /// <summary>
        /// The file chosen in the named file dialog, started in the learn packages' folder, or null.
        /// </summary>
        private string AskForFile(string dialogName)
        {
            dynamic dialog = windowFactory.GetWindow(dialogName);
            dialog.InitialDirectory = Settings.DefaultDatabaseFolder;
            // The filter text comes from the application's strings, and DefaultExt adds .mdf when
            // the user types none.
            dialog.Filter = application.GetString("LearnPackageFilter");
            dialog.DefaultExt = "mdf";
            return dialog.ShowDialog(window) == true ? dialog.FileName : null;
        }

        private void CreateLearnPackage()
        {
            var file = AskForFile("SaveFileDialog");
            if (file == null) return;
            // A context of its own on the chosen file. An existing database is reused, and
            // cardboxes and a root group are added in either case.
            using (var dataContext = new DatabaseDataContext(Settings.BuildConnectionString(file)))
            {
                if (!dataContext.DatabaseExists())
                {
                    dataContext.CreateDatabase();
                }
                dataContext.FillCardboxes();
                dataContext.AddRootGroup();
            }
            // Runs after the using block has disposed the context.
            Open(file);
        }

        /// <summary>
        /// Opens the learn package: the program is built anew on it, and this view model is disposed.
        /// </summary>
        private void Open(string file)
        {
            // The session is finished before the settings point elsewhere. The file is saved
            // before the rebuild, so the choice persists even if ConfigureContainer throws.
            LearnSession.FinishSession();
            Settings.DatabaseFile = file;
            Settings.Save();
            application.ConfigureContainer();
        }

        /// <summary>
        /// Renames the open learn package and its log file, then reopens it under the new name.
        /// </summary>
        private void Rename()
        {
            var newFile = AskForFile("SaveFileDialog");
            // Returns without a word when the name already exists, so no file is overwritten.
            if (newFile == null || File.Exists(newFile)) return;
            // The log file is named after the new data file, so D:\p\new.mdf gives
            // D:\p\new_log.ldf.
            var newLogFile = Path.Combine(Path.GetDirectoryName(newFile), Path.GetFileNameWithoutExtension(newFile) + "_log.ldf");
            LearnSession.FinishSession();

            string database;
            // The database name is read from a connection on the package itself.
            using (var connection = new SqlConnection(Settings.ConnectionString))
            {
                connection.Open();
                database = connection.Database;
            }
            // Pooling=False makes this server connection truly close when it is disposed.
            using (var connection = new SqlConnection(string.Format("Data Source={0};Integrated Security=True;Pooling=False", Settings.DatabaseProvider)))
            {
                connection.Open();
                var rename = new SqlCommand(Properties.Resources.SQLRename, connection);
                rename.Parameters.AddWithValue("@database", database);
                rename.Parameters.AddWithValue("@dataFile", newFile);
                rename.Parameters.AddWithValue("@logFile", newLogFile);
                // The resource's statement gets the database name and both new paths, and returns
                // the current log file's path as a string for the move below.
                var oldLogFile = (string)rename.ExecuteScalar();

                // Both files are moved while this connection stays open; only then is the database
                // set online and detached, before Open builds the program on the new file.
                File.Move(Settings.DatabaseFile, newFile);
                File.Move(oldLogFile, newLogFile);

                // ALTER DATABASE takes no parameter for the name, so it goes through QUOTENAME
                // into dynamic SQL.
                var detach = new SqlCommand("DECLARE @online nvarchar(max) = N'ALTER DATABASE ' + QUOTENAME(@database) + N' SET ONLINE'; EXEC (@online); " +
                                            "EXEC master.dbo.sp_detach_db @dbname = @database", connection);
                detach.Parameters.AddWithValue("@database", database);
                detach.ExecuteNonQuery();
            }
            Open(newFile);
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// Shows the named settings dialog on a copy of the settings, saved when the dialog says Okay.
        /// </summary>
        private void EditSettings(string dialogName)
        {
            var settings = new SettingsWrapper(Settings);
            dynamic dialog = windowFactory.GetWindow(dialogName);
            dialog.DataContext = settings;
            // Only an explicit true from ShowDialog saves; then the theme is applied again and the
            // shown card is rendered with the new values.
            if (dialog.ShowDialog(window) == true)
            {
                settings.Save();
                application.ApplyTheme();
                RenderAnew();
            }
        }

        /// <summary>
        /// Forgets the rendered answers and shows the attached card anew.
        /// </summary>
        private void RenderAnew()
        {
            // The cache is cleared first, so the card attached again is rendered anew rather than
            // taken from it; with no card attached nothing is shown.
            RecordCard.ClearCache();
            var card = RecordCard.Detach();
            if (card != null)
            {
                RecordCard.Attach(card);
            }
        }

        /// <summary>
        /// Shows the named window beside the main window, docked to its edges.
        /// </summary>
        private void ShowDocked(string windowName, object dataContext)
        {
            dynamic subordinate = windowFactory.GetWindow(windowName);
            subordinate.DataContext = dataContext;
            subordinate.Show(window);
            // The docker is made once and keeps the main window as its anchor.
            if (docker == null)
            {
                docker = new WindowDocker(Settings);
                docker.Attach(System.Windows.Application.Current.MainWindow, true);
            }
            // The window just shown is found as the last of the application's windows whose
            // DataContext is this one; Last throws if none matches.
            docker.Attach(System.Windows.Application.Current.Windows.OfType<Window>().Last(w => w.DataContext == dataContext));
        }

        #endregion
    }
}
