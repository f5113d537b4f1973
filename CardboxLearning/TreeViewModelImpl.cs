/*
 * Exposes the tree's commands to the view; each edit command runs one node operation on the
 * selected node and then submits through the node manager, and it is enabled only while a node is
 * selected and the manager allows editing. Header editing takes three commands in order:
 * EditHeader saves the current name and opens editing, then Enter submits or Esc restores the
 * saved name. Selecting a record card while the settings are in editing mode attaches it to the
 * record card view model.
 */
using System;
using System.Windows.Input;
using Common;
using Database;
using GalaSoft.MvvmLight.CommandWpf;

namespace CardboxLearning
{
    /// <summary>
    /// Backs the tree of groups and record cards: selection, and the edits that act on the selected
    /// group and are then submitted.
    /// </summary>
    public class TreeViewModel : NotifyPropertyChanged, ITreeViewModel
    {
        /// <summary>
        /// Despite its name, this may hold a record card node.
        /// </summary>
        private INodeViewModel selectedGroup;
        /// <summary>
        /// Only meaningful after EditHeader has run; EditHeaderEsc writes it back.
        /// </summary>
        private string headerBeforeEditing;

        public TreeViewModel(IDatabaseDataContext databaseDataContext, ISettings settings, INodeManager nodeManager, IRecordCardViewModel recordCard)
        {
            DatabaseDataContext = databaseDataContext ?? throw new ArgumentNullException(nameof(databaseDataContext));
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            NodeManager = nodeManager ?? throw new ArgumentNullException(nameof(nodeManager));
            RecordCard = recordCard ?? throw new ArgumentNullException(nameof(recordCard));

            ToggleVisibilityMode = Edit(g => g.ToggleAlternateVisibilityMode());
            // Selecting the new node notifies its parent and siblings through IsSelected.
            AddGroup = Edit(g => g.Create().IsSelected = true, g => g.ContentItem is Group);
            AddRecordCard = Edit(g => g.CreateRecordCard().IsSelected = true, g => g.ContentItem is Group);
            // The root cannot be removed, because deletion goes through the parent.
            RemoveEntry = Edit(g => g.Parent.Delete(g), g => g.Parent != null);
            // The root cannot be cut, but once enabled Cut takes the checked entries of the whole
            // tree.
            Cut = Edit(g => g.Cut(), g => g.Parent != null);
            Paste = Edit(g => g.Paste(), g => g.IsPasteEnabled);
            SortAscending = Edit(g => g.OrderAscending());
            SortDescending = Edit(g => g.OrderDescending());
            MoveUp = Edit(g => g.MoveUpChecked());
            MoveDown = Edit(g => g.MoveDownChecked());
            EditHeader = new RelayCommand(() =>
            {
                headerBeforeEditing = SelectedGroup.Name;
                SelectedGroup.IsHeaderEditingEnabled = true;
            }, () => SelectedGroup != null && NodeManager.IsEditingEnabled);
            EditHeaderEnter = new RelayCommand(() =>
            {
                SelectedGroup.IsHeaderEditingEnabled = false;
                NodeManager.SubmitChanges();
            }, () => SelectedGroup != null && SelectedGroup.IsHeaderEditingEnabled);
            EditHeaderEsc = new RelayCommand(() =>
            {
                // Esc submits nothing; because the Name setter writes into the content item,
                // restoring the saved name also restores the item.
                SelectedGroup.Name = headerBeforeEditing;
                SelectedGroup.IsHeaderEditingEnabled = false;
            }, () => SelectedGroup != null && SelectedGroup.IsHeaderEditingEnabled);
        }

        public IDatabaseDataContext DatabaseDataContext { get; private set; }
        public ISettings Settings { get; private set; }
        public INodeManager NodeManager { get; private set; }
        public IRecordCardViewModel RecordCard { get; private set; }

        /// <summary>
        /// The selected node; in the editing mode a record card node is attached to the record card
        /// view model.
        /// </summary>
        public INodeViewModel SelectedGroup
        {
            get { return selectedGroup; }
            set
            {
                // Selecting the same node again does not attach the card a second time.
                if (value == selectedGroup) return;
                selectedGroup = value;
                // For a group, or outside editing mode, the record card view model keeps what it
                // had.
                if (value?.ContentItem is RecordCard recordCard && Settings.UIMode == UIMode.Editing)
                {
                    RecordCard.Attach(recordCard);
                }
                OnPropertyChanged(nameof(SelectedGroup));
            }
        }

        public ICommand ToggleVisibilityMode { get; private set; }
        public ICommand AddGroup { get; private set; }
        public ICommand AddRecordCard { get; private set; }
        public ICommand RemoveEntry { get; private set; }
        public ICommand Cut { get; private set; }
        public ICommand Paste { get; private set; }
        public ICommand SortAscending { get; private set; }
        public ICommand SortDescending { get; private set; }
        public ICommand MoveUp { get; private set; }
        public ICommand MoveDown { get; private set; }
        public ICommand EditHeader { get; private set; }
        public ICommand EditHeaderEsc { get; private set; }
        public ICommand EditHeaderEnter { get; private set; }

        /// <summary>
        /// A command that edits the selected node while tree editing is on, then submits.
        /// </summary>
        private ICommand Edit(Action<INodeViewModel> edit, Func<INodeViewModel, bool> canEdit = null)
        {
            // Every edit is followed by exactly one submit; a null canEdit means any selected node
            // qualifies.
            return new RelayCommand(() =>
            {
                edit(SelectedGroup);
                NodeManager.SubmitChanges();
            }, () => SelectedGroup != null && NodeManager.IsEditingEnabled && (canEdit == null || canEdit(SelectedGroup)));
        }
    }
}
