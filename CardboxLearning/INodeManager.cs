/*
 * Declares a manager for a tree of node view models: its root nodes, shared editing, visibility
 * and cut state, lookups by content type or item, deletion, and saving.
 */
using System;
using System.Collections.Generic;
using Database;

namespace CardboxLearning
{
    public interface INodeManager
    {
        IEnumerable<INodeViewModel> RootCollection { get; }
        bool IsEditingEnabled { get; set; }
        bool IsAlternateVisibilityMode { get; set; }
        IEnumerable<INodeViewModel> CutEntries { get; set; }

        INodeViewModel GetUniqueInstance(Type typeContentItem);
        /// <summary>
        /// If callers leave out the lookup flag, it is passed as true.
        /// </summary>
        INodeViewModel GetUniqueInstance(IContentItem contentItem, bool lookup = true);
        void Delete(INodeViewModel node);
        void SubmitChanges();
    }
}
