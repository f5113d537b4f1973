/*
 * Wraps one group or record card as a tree node and builds its children anew from the content on
 * each read of Items, asking the manager for each child's node and setting its Parent to this
 * node. The manager holds what the whole tree shares: the cut list, the visibility mode and
 * whether editing is on. Edits move content through Hang, which sets GeneralParent, Parent, Order
 * and Level and then raises changes so bindings read Items again. Paste does nothing until Cut has
 * filled the manager's cut list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common;
using Database;

namespace CardboxLearning
{
    /// <summary>
    /// A tree node over a group or a record card. Its children are the manager's unique nodes of
    /// the group's child groups, then of its record cards, each kind in Order.
    /// </summary>
    public class NodeViewModel : NotifyPropertyChanged, INodeViewModel, IGroup
    {
        /// <summary>
        /// Shared by every node of the tree, so the cut list and the visibility mode set through
        /// one node are seen by all.
        /// </summary>
        private readonly INodeManager nodeManager;
        /// <summary>
        /// Set by the parent's Node on every read of its Items and by Hang; null marks the root,
        /// which Path, Level, Root and Sibling rely on.
        /// </summary>
        private INodeViewModel parent;
        private bool isSelected;
        private bool isChecked;
        private bool isEnabled = true;
        private bool isCut;
        private bool isHeaderEditingEnabled;

        public NodeViewModel(IContentItem contentItem, INodeManager nodeManager)
        {
            if (contentItem == null) throw new ArgumentNullException(nameof(contentItem));
            if (nodeManager == null) throw new ArgumentNullException(nameof(nodeManager));
            ContentItem = contentItem;
            this.nodeManager = nodeManager;
            // A record card is named by its question.
            if (RecordCard != null)
            {
                // Forwards question edits as Name changes so a bound header redraws; the handler
                // stays attached as long as the card holds it.
                RecordCard.PropertyChanged += (sender, args) =>
                {
                    if (args.PropertyName == nameof(Database.RecordCard.Question)) OnPropertyChanged(nameof(Name));
                };
            }
        }

        public IContentItem ContentItem { get; private set; }

        private Group Group => ContentItem as Group;

        /// <summary>
        /// Name and Order fall back to this whenever Group is null.
        /// </summary>
        private RecordCard RecordCard => ContentItem as RecordCard;

        public IExpandable Expandable => ContentItem as IExpandable;

        public IEnumerable<INodeViewModel> Items
        {
            get
            {
                if (Group == null)
                {
                    return new List<INodeViewModel>();
                }
                // Child groups come first and record cards after them, each kind sorted by its own
                // Order, so the two numberings never interleave; a record card node always yields
                // an empty list.
                return Group.Groups.OrderByNullable(g => g.Order).Select(Node)
                    .Concat(RecordCardItems).ToList();
            }
        }

        public IEnumerable<INodeViewModel> RecordCardItems
        {
            get
            {
                if (Group == null)
                {
                    return new List<INodeViewModel>();
                }
                return Group.RecordCards.OrderByNullable(rc => rc.Order).Select(Node).ToList();
            }
        }

        public INodeViewModel Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        /// <summary>
        /// Bindings that take the whole node through This are re-evaluated when IsSelected or
        /// ToggleAlternateVisibilityMode raise a change for it.
        /// </summary>
        public IGroup This => this;

        public IGroup Parent2 => Parent as IGroup;

        /// <summary>
        /// For a group "Verbs" under a root "Spanish" this gives "Spanish / Verbs".
        /// </summary>
        public string Path => Parent == null ? Name : Parent.Path + " / " + Name;

        public string Name
        {
            get { return Group != null ? Group.Name : RecordCard.Question; }
            set
            {
                if (Group != null) Group.Name = value; else RecordCard.Question = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// A null name sorts as an empty string, and lowering the case makes OrderAscending and
        /// OrderDescending ignore case.
        /// </summary>
        public string SortName => (Name ?? "").ToLower();

        /// <summary>
        /// A record card is a level below its parent group.
        /// </summary>
        public int Level
        {
            // A card under a level 2 group reads 3, and a card with no parent reads 1.
            get { return Group != null ? Group.Level : (Parent?.Level ?? 0) + 1; }
            set
            {
                // A record card stores no level, so for it the setter only notifies and the getter
                // keeps deriving the value from Parent.
                if (Group != null) Group.Level = value;
                OnPropertyChanged(nameof(Level));
            }
        }

        public int Order
        {
            // A missing Order reads as 0.
            get { return (Group != null ? Group.Order : RecordCard.Order) ?? 0; }
            set
            {
                if (Group != null) Group.Order = value; else RecordCard.Order = value;
                OnPropertyChanged(nameof(Order));
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Repeated sets return early, so the parent and sibling notifications below run
                // only on a real change.
                if (value == isSelected) return;
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                // The parent's HasSelectedChild depends on this flag.
                Parent?.OnPropertyChanged(nameof(HasSelectedChild));
                // The titles of the children and the siblings show by this selection.
                foreach (var node in Items.Concat(Parent?.Items ?? Enumerable.Empty<INodeViewModel>()))
                {
                    node.OnPropertyChanged(nameof(This));
                }
            }
        }

        /// <summary>
        /// Looks at direct children only, not deeper descendants.
        /// </summary>
        public bool HasSelectedChild => Items.Any(i => i.IsSelected);

        public bool ShowSiblings => nodeManager.IsAlternateVisibilityMode;

        public bool IsExpanded
        {
            get { return Expandable != null && Expandable.IsExpanded; }
            set
            {
                // Nodes whose content is not expandable ignore the setter and always read as
                // collapsed.
                if (Expandable == null || Expandable.IsExpanded == value) return;
                Expandable.IsExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }

        public bool IsChecked
        {
            get { return isChecked; }
            set { isChecked = value; OnPropertyChanged(nameof(IsChecked)); }
        }

        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; OnPropertyChanged(nameof(IsEnabled)); OnPropertyChanged(nameof(ColorMode)); }
        }

        public bool IsCut
        {
            get { return isCut; }
            set { isCut = value; OnPropertyChanged(nameof(IsCut)); OnPropertyChanged(nameof(ColorMode)); }
        }

        public bool HasRecordCards => Group != null && Group.RecordCards.Any();

        /// <summary>
        /// Cut takes precedence over disabled, which is why both setters also raise ColorMode.
        /// </summary>
        public ItemColorMode ColorMode => IsCut ? ItemColorMode.Cut : !IsEnabled ? ItemColorMode.Disabled : ItemColorMode.None;

        public bool IsHeaderEditingEnabled
        {
            get { return isHeaderEditingEnabled; }
            set { isHeaderEditingEnabled = value; OnPropertyChanged(nameof(IsHeaderEditingEnabled)); }
        }

        /// <summary>
        /// Entries wait to be pasted, and this group is none of them and lies below none of them.
        /// </summary>
        public bool IsPasteEnabled
        {
            get
            {
                var cutEntries = nodeManager.CutEntries;
                if (Group == null || cutEntries == null || !cutEntries.Any()) return false;
                // Walks from this node up to the root, so pasting into a cut group or into
                // anything below one is refused; for example, with group A cut, its grandchild B
                // finds A on the way up.
                for (INodeViewModel node = this; node != null; node = node.Parent)
                {
                    if (cutEntries.Contains(node)) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Needs a group node, since Group is read below.
        /// </summary>
        public INodeViewModel Create()
        {
            var node = nodeManager.GetUniqueInstance(typeof(Group));
            var group = (Group)node.ContentItem;
            group.Name = "New group";
            // With child group orders 1, 2 and 5 the new group gets 6.
            Hang(node, Group.Groups.MaxNullable(g => g.Order) + 1);
            return node;
        }

        public INodeViewModel CreateRecordCard()
        {
            var node = nodeManager.GetUniqueInstance(typeof(RecordCard));
            var recordCard = (RecordCard)node.ContentItem;
            recordCard.Question = "New record card";
            recordCard.Answer = "";
            Hang(node, Group.RecordCards.MaxNullable(rc => rc.Order) + 1);
            return node;
        }

        /// <summary>
        /// Deletes the child and, before it, everything below it.
        /// </summary>
        public void Delete(INodeViewModel child)
        {
            // Each child removes its own subtree first, so every level raises its own Items change
            // before its node is deleted.
            foreach (var item in child.Items.ToList())
            {
                child.Delete(item);
            }
            nodeManager.Delete(child);
            OnItemsChanged();
        }

        /// <summary>
        /// The checked entries of the tree wait to be pasted, or this one when none is checked.
        /// </summary>
        public void Cut()
        {
            // Clears the marks of the previous cut so that only the new set shows as cut.
            if (nodeManager.CutEntries != null)
            {
                foreach (var entry in nodeManager.CutEntries) entry.IsCut = false;
            }
            // Searches the whole tree from Root, not just this subtree.
            var checkedEntries = Descendants(Root).Where(n => n.IsChecked).ToList();
            // With nothing checked anywhere, only this node is cut.
            nodeManager.CutEntries = checkedEntries.Any() ? checkedEntries : new List<INodeViewModel> { this };
            foreach (var entry in nodeManager.CutEntries) entry.IsCut = true;
        }

        /// <summary>
        /// Moves the entries waiting to be pasted under this group, last in Order.
        /// </summary>
        public void Paste()
        {
            if (!IsPasteEnabled) return;
            // Copied because the manager's list is cleared after the loop.
            foreach (var entry in nodeManager.CutEntries.ToList())
            {
                // Taken before Hang replaces Parent, so the old parent can be told that its Items
                // changed.
                var oldParent = entry.Parent;
                if (entry.ContentItem is Group)
                {
                    // MaxNullable is read again for every entry, so with groups ordered 1 and 2
                    // two pasted groups get 3 and 4.
                    Hang(entry, Group.Groups.MaxNullable(g => g.Order) + 1);
                }
                else
                {
                    Hang(entry, Group.RecordCards.MaxNullable(rc => rc.Order) + 1);
                }
                entry.IsCut = false;
                entry.IsChecked = false;
                oldParent?.OnPropertyChanged(nameof(Items));
            }
            // Paste stays disabled until the next Cut.
            nodeManager.CutEntries = null;
        }

        public void OrderAscending()
        {
            // Groups and cards share one numbering here; with groups "b", "a" and a card "c", "a"
            // gets 1, "b" 2 and "c" 3, and groups still come first in Items.
            Renumber(Items.OrderBy(i => i.SortName).ToList());
        }

        public void OrderDescending()
        {
            Renumber(Items.OrderByDescending(i => i.SortName).ToList());
        }

        /// <summary>
        /// Moves each checked child one place up, past an unchecked sibling.
        /// </summary>
        public void MoveUpChecked()
        {
            var items = Items.ToList();
            // One pass from the top moves a checked block up together: for unchecked U followed by
            // checked C1 and C2, i=1 gives C1, U, C2 and i=2 gives C1, C2, U. A checked node
            // already at the top stays there.
            for (int i = 1; i < items.Count; i++)
            {
                if (items[i].IsChecked && !items[i - 1].IsChecked) Swap(items, i, i - 1);
            }
            Renumber(items);
        }

        public void MoveDownChecked()
        {
            var items = Items.ToList();
            // Mirrors MoveUpChecked from the bottom, so a checked block moves down one place as a
            // whole.
            for (int i = items.Count - 2; i >= 0; i--)
            {
                if (items[i].IsChecked && !items[i + 1].IsChecked) Swap(items, i, i + 1);
            }
            Renumber(items);
        }

        public void ToggleAlternateVisibilityMode()
        {
            // ShowSiblings itself is not raised; every node of the tree gets a change for This, so
            // bindings that go through it pick up the new mode.
            nodeManager.IsAlternateVisibilityMode = !nodeManager.IsAlternateVisibilityMode;
            foreach (var node in Descendants(Root))
            {
                node.OnPropertyChanged(nameof(This));
            }
        }

        public INodeViewModel GetNextSibling()
        {
            return Sibling(+1);
        }

        public INodeViewModel GetPreviousSibling()
        {
            return Sibling(-1);
        }

        private INodeViewModel Node(IContentItem item)
        {
            // Because Parent is set on every read, the parent links follow whichever node last
            // listed the child.
            var node = nodeManager.GetUniqueInstance(item);
            node.Parent = this;
            return node;
        }

        private INodeViewModel Root
        {
            get
            {
                INodeViewModel node = this;
                while (node.Parent != null) node = node.Parent;
                return node;
            }
        }

        /// <summary>
        /// Yields the node itself first and then its subtree depth first, lazily and reading Items
        /// at each level.
        /// </summary>
        private static IEnumerable<INodeViewModel> Descendants(INodeViewModel node)
        {
            yield return node;
            foreach (var descendant in node.Items.SelectMany(Descendants))
            {
                yield return descendant;
            }
        }

        /// <summary>
        /// Hangs the node under this group at the given place, its subtree a level below this one.
        /// </summary>
        private void Hang(INodeViewModel node, int order)
        {
            // Parent must be set before SetLevel, because a record card's Level is derived from
            // its Parent.
            node.ContentItem.GeneralParent = Group;
            node.Parent = this;
            node.Order = order;
            // Under a level 1 group the node gets 2 and its children 3, down the whole subtree.
            SetLevel(node, Level + 1);
            OnItemsChanged();
        }

        private static void SetLevel(INodeViewModel node, int level)
        {
            node.Level = level;
            foreach (var item in node.Items)
            {
                SetLevel(item, level + 1);
            }
        }

        private void Renumber(IList<INodeViewModel> items)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // Numbers start at 1 and follow the list order.
                items[i].Order = i + 1;
            }
            OnPropertyChanged(nameof(Items));
        }

        private static void Swap(IList<INodeViewModel> items, int i, int j)
        {
            var item = items[i];
            items[i] = items[j];
            items[j] = item;
        }

        private INodeViewModel Sibling(int offset)
        {
            if (Parent == null) return null;
            var siblings = Parent.Items.ToList();
            // With siblings A, B and C, B gives A for -1 and C for +1, and A gives null for -1.
            int index = siblings.IndexOf(this) + offset;
            return index >= 0 && index < siblings.Count ? siblings[index] : null;
        }

        private void OnItemsChanged()
        {
            OnPropertyChanged(nameof(Items));
            // Adding or removing a child can change HasRecordCards as well.
            OnPropertyChanged(nameof(HasRecordCards));
        }
    }
}
