/*
 * Maps database groups and record cards to tree node view models, keeping one node per content
 * item in a cache so the tree and later lookups share instances. New or deleted items are only
 * queued in the LINQ to SQL context, and nothing is written until SubmitChanges. The root node
 * found by RootCollection is also the starting point when editing mode changes and the tree is
 * refreshed.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using Database;

namespace CardboxLearning {
    public class NodeManager : INodeManager {
		IDatabaseDataContext dataContext;
		Dictionary<IContentItem, INodeViewModel> nodes;
		bool isEditingEnabled;
		bool isAlternateVisibilityMode;

		INodeViewModel root;

		public NodeManager(IDatabaseDataContext dataContext) {
			if (dataContext == null) {
				throw new ArgumentNullException("dataContext");
			}
			this.dataContext = dataContext;

			nodes = new Dictionary<IContentItem, INodeViewModel>();
		}

		/// <summary>
		/// Runs afresh on every enumeration: it calls AddRootGroup first, yields nothing if no
		/// level-0 group is found, and otherwise yields the first one's node.
		/// </summary>
		public IEnumerable<INodeViewModel> RootCollection {
			get {
				dataContext.AddRootGroup();
				if (dataContext.Groups == null || !dataContext.Groups.Any(g => g.Level == 0)) {
					yield break;
				}
				IContentItem rootItem = dataContext.Groups.Where(g => g.Level == 0).First();
				root = GetUniqueInstance(rootItem);
				yield return root;
			}
		}

		public INodeViewModel GetUniqueInstance(Type typeContentItem) {
			IContentItem contentItem = Activator.CreateInstance(typeContentItem) as IContentItem;
			if (contentItem is Group) {
				dataContext.Groups.InsertOnSubmit(contentItem as Group);
			}
			if (contentItem is RecordCard) {
				dataContext.RecordCards.InsertOnSubmit(contentItem as RecordCard);
			}

			return GetUniqueInstance(contentItem, false);
		}

		/// <summary>
		/// With lookup false the item must not already be cached, or Dictionary.Add throws.
		/// </summary>
		public INodeViewModel GetUniqueInstance(IContentItem contentItem, bool lookup = true) {
			if (lookup && nodes.ContainsKey(contentItem)) {
				return nodes[contentItem];
			} else {
				INodeViewModel node = new NodeViewModel(contentItem, this);
				nodes.Add(contentItem, node);
				return node;
			}
		}

		/// <summary>
		/// Detaching the parent and queuing the delete only take effect on the next SubmitChanges.
		/// </summary>
		public void Delete(INodeViewModel node) {
			IContentItem contentItem = node.ContentItem;
			nodes.Remove(contentItem);
			contentItem.GeneralParent = null;

			if (contentItem is Group) {
				dataContext.Groups.DeleteOnSubmit(contentItem as Group);
			}
			if (contentItem is RecordCard) {
				dataContext.RecordCards.DeleteOnSubmit(contentItem as RecordCard);
			}
		}

		public void SubmitChanges() {
			(dataContext as System.Data.Linq.DataContext).SubmitChanges();
		}

		public bool IsEditingEnabled {
			get {
				return isEditingEnabled;
			}
			set {
				isEditingEnabled = value;
				Refresh(root);
			}
		}

		public bool IsAlternateVisibilityMode {
			get {
				return isAlternateVisibilityMode;
			}
			set {
				if (isAlternateVisibilityMode != value) {
					isAlternateVisibilityMode = value;
				}
			}
		}

		private IEnumerable<INodeViewModel> cutEntries;

		public IEnumerable<INodeViewModel> CutEntries {
			get {
				return cutEntries;
			}
			set {
				cutEntries = value;
			}
		}

		/// <summary>
		/// Depth-first, so children are refreshed before their parent raises its own Items change;
		/// does nothing until RootCollection has set root.
		/// </summary>
		private void Refresh(INodeViewModel group) {
			if (group == null) {
				return;
			}
			foreach (INodeViewModel item in group.Items) {
				Refresh(item);
			}
			group.OnPropertyChanged("Items");
		}
	}
}
