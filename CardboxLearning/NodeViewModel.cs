/*
 * Declares the contract for one node of a content tree. A node exposes its content item, its
 * parent, and its child nodes, with record card children listed separately. It carries selection,
 * expansion, check, cut and enabled flags, and offers operations to create, delete, cut, paste,
 * sort and move children. ItemColorMode lists the display states a node can report.
 */
using System.Collections.Generic;
using Common;
using Database;

namespace CardboxLearning
{
    public interface INodeViewModel
    {
        IContentItem ContentItem { get; }
        IExpandable Expandable { get; }
        IEnumerable<INodeViewModel> Items { get; }
        IEnumerable<INodeViewModel> RecordCardItems { get; }
        /// <summary>
        /// Both getter and setter are declared, so other code can re-parent a node directly.
        /// </summary>
        INodeViewModel Parent { get; set; }
        IGroup This { get; }
        string Path { get; }
        string Name { get; set; }
        string SortName { get; }

        /// <summary>
        /// Level and Order are both settable, so callers can change a node's depth and position
        /// from outside.
        /// </summary>
        int Level { get; set; }
        int Order { get; set; }

        bool IsSelected { get; set; }
        bool IsExpanded { get; set; }
        bool IsChecked { get; set; }
        bool IsEnabled { get; set; }
        bool IsCut { get; set; }
        bool HasRecordCards { get; }
        ItemColorMode ColorMode { get; }

        bool IsHeaderEditingEnabled { get; set; }
        bool IsPasteEnabled { get; }

        INodeViewModel Create();
        INodeViewModel CreateRecordCard();
        void Delete(INodeViewModel child);
        void Cut();
        void Paste();

        void OrderAscending();
        void OrderDescending();

        void MoveUpChecked();
        void MoveDownChecked();

        void ToggleAlternateVisibilityMode();

        INodeViewModel GetNextSibling();
        INodeViewModel GetPreviousSibling();

        /// <summary>
        /// Other code can raise change notifications on a node by passing the property's name.
        /// </summary>
        void OnPropertyChanged(string prop);
    }

    public enum ItemColorMode
    {
        None,
        Cut,
        Disabled
    }
}
