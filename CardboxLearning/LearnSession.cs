/*
 * Runs a cardbox learning session over a database data context: a cardbox is chosen, groups of
 * record cards are put into its first compartment, and cards are taken one at a time and moved
 * between compartments by result. CanLearn must be called before TakeRecordCard, and each
 * ResortRecordCard acts on the card returned by the last TakeRecordCard. The state shared by these
 * calls is the active compartment and its number, a working list of cards still to learn, and the
 * last card taken. Changes are written through the data context, and nothing is saved once its
 * connection has been disposed.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using Castle.Core.Logging;
using Common;
using Database;
using GalaSoft.MvvmLight.Messaging;

namespace CardboxLearning
{
	/// <summary>
	/// General class applicable for cardbox learning
	/// </summary>
	public class LearnSession : ILearnSession
	{
		public LearnSession(IDatabaseDataContext dataContext)
		{
			if (dataContext == null) {
				throw new ArgumentNullException("dataContext");
			}
			this.dataContext = dataContext;
			// Subscribes so that SubmitChanges can skip saving after the connection is gone.
			DataContext.Connection.Disposed += Connection_Disposed;
			connectionDisposed = false;
		}
		public ILogger Logger { get; set; } = NullLogger.Instance;
		public INodeManager NodeManager { get; set; }

		public void SelectCardbox(Cardbox cardbox)
		{
			if (this.cardbox != null) {
				// Re-enable used groups for old cardbox
				EnableUsedGroups(true);
			}

			if (cardbox == null) {
				throw new ArgumentNullException("cardbox");
			}
			this.cardbox = cardbox;
			activeCompartment = cardbox.ActiveCompartment;
			// With no active compartment the number falls back to 1, but activeCompartment stays
			// null, so CanLearn returns false.
			activeCompartmentNo = activeCompartment != null ? activeCompartment.Number : 1;
			cardsToLearn = null;

			// Disables the groups already in this cardbox, so FillRecordCards cannot add them a
			// second time.
			EnableUsedGroups(false);
		}

		public void FinishSession()
		{
			if (cardbox != null) {
				cardbox.ResetStatistics(true);
			}
			SubmitChanges();
		}

		public bool CanLearn()
		{
			if (activeCompartment == null) {
				return false;
			}
			var oldActiveCompartment = activeCompartment;
			// Each pass first moves up while the next compartment has reached its UpperLimit, then
			// stops at a compartment holding more than LowerLimit cards, and otherwise steps down
			// one compartment. With LowerLimit 0 and an empty compartment 1, the loop ends with
			// false.
			while (true) {
				if (SwitchedToNext()) {
					continue;
				}
				if (activeCompartment.RecordCards.Count > activeCompartment.LowerLimit) {
					break;
				}
				if (activeCompartmentNo == 1) {
					HandleActiveCompartmentChanged(oldActiveCompartment);
					return false;
				}
				activeCompartmentNo--;
				activeCompartment = cardbox[activeCompartmentNo];
				cardbox.ActiveCompartment = activeCompartment;
			}
			HandleActiveCompartmentChanged(oldActiveCompartment);
			return true;
		}

		public RecordCard TakeRecordCard(bool random)
		{
			// The list is reloaded from the compartment once it holds no more than LowerLimit
			// cards, and also after SelectCardbox, ResetCardbox or a switch of the active
			// compartment in CanLearn set it to null; cards already taken are not offered again
			// until then.
			if (cardsToLearn == null || cardsToLearn.Count <= activeCompartment.LowerLimit) {
				cardsToLearn = activeCompartment.OrderedRecordCards;
			}

			int pos = 0;
			if (random) {
				// A new Random is created on each call, and pos is drawn from 0 to Count - 1.
				pos = new Random().Next(cardsToLearn.Count);
			}
			cardboxRecordCard = cardsToLearn[pos];
			// The card is kept in cardboxRecordCard so that ResortRecordCard can move it.
			cardsToLearn.Remove(cardboxRecordCard);

			return cardboxRecordCard.RecordCard;
		}

		public void ResortRecordCard(ResortMode resortMode, bool random)
		{
			if (resortMode == ResortMode.Succeeded) {
				cardbox.IncrementTested();
				ResortTo(cardbox[activeCompartmentNo + 1]);
			} else if (resortMode == ResortMode.Failed) {
				cardbox.IncrementTested();
				cardbox.IncrementFailed();
				// In random mode a failed card that is already in compartment 1 stays where it is
				// and keeps its order.
				if (!random || activeCompartmentNo != 1) {
					ResortTo(cardbox[1]);
				}
			} else {
				// A card that neither succeeded nor failed goes to the end of the active
				// compartment in sequential mode, so it comes up again last.
				if (!random) {
					ResortTo(activeCompartment);
				}
			}
		}

		public void FillRecordCards(INodeViewModel group)
		{
			group.IsChecked = false;
			group.IsEnabled = false;
			// New cards follow the highest order in compartment 1: if that is 7, three cards get
			// 8, 9 and 10.
			int cardOrder = 0;
			if (cardbox[1].RecordCards.Any()) {
				cardOrder = cardbox[1].RecordCards.Max(rc => rc.Order.Value);
			}
			
			foreach (INodeViewModel nvm in group.RecordCardItems) {
				var boxCard = new CardboxRecordCard();
				boxCard.Compartment = cardbox[1];
				boxCard.Order = ++cardOrder;
				boxCard.RecordCard = nvm.ContentItem as RecordCard;
				cardbox[1].RecordCards.Add(boxCard);
				dataContext.CardboxRecordCards.InsertOnSubmit(boxCard);
			}
			// Submits directly, so errors here reach the caller rather than being logged as they
			// are in SubmitChanges.
			DataContext.SubmitChanges();
		}

		public bool HasContent {
			get {
				return this.cardbox != null && UsedGroups.Any();
			}
		}

		public void ResetCardbox()
		{
			// Must run before the cards are removed, because UsedGroups is worked out from the
			// cards in the compartments.
			EnableUsedGroups(true);
			// ToList takes a copy because the loop below removes the cards from the collections
			// being enumerated.
			var boxCards = cardbox.Compartments.SelectMany(c => c.RecordCards, (c, rc) => rc).ToList();
			foreach (var boxCard in boxCards) {
				// Each card is detached from both ends of its associations before the delete is
				// queued.
				boxCard.RecordCard.CardboxRecordCards.Remove(boxCard);
				boxCard.Compartment.RecordCards.Remove(boxCard);
			}
			cardbox.ActiveCompartment = cardbox[1];
			this.activeCompartment = cardbox.ActiveCompartment;
			activeCompartmentNo = 1;
			foreach (var compartment in cardbox.Compartments) {
				compartment.FirePropertyChanged("CardCount");
				compartment.FirePropertyChanged("IsActive");
			}
			dataContext.CardboxRecordCards.DeleteAllOnSubmit(boxCards);
			DataContext.SubmitChanges();
			cardsToLearn = null;
			cardbox.ResetStatistics(false);
		}

		public IEnumerable<INodeViewModel> CheckedGroups {
			get {
				// ToList loads the groups from the database when the query is built; the
				// NodeManager lookups and the IsChecked filter run each time the result is
				// enumerated.
				var groupNodes =
					(from g in dataContext.Groups.ToList()
					 select new { g, gn = NodeManager.GetUniqueInstance(g, true) });
				return groupNodes.Where(c => (c.gn.IsChecked))
					.Select(c => c.gn);
			}
		}

		// ----- Private --------

		private IEnumerable<Group> UsedGroups {
			get {
				// Lazily yields each group that has at least one card in any compartment; it needs
				// a selected cardbox.
				return (from c in cardbox.Compartments
					   from crc in c.RecordCards
					   select crc.RecordCard.Group).Distinct();
			}
		}


		private void EnableUsedGroups(bool enable = true)
		{
			var groups = UsedGroups;
			foreach (var group in groups) {
				var gn = NodeManager.GetUniqueInstance(group, true);
				gn.IsEnabled = enable;
			}
		}

		private System.Data.Linq.DataContext DataContext {
			get { return dataContext as System.Data.Linq.DataContext; }
		}

		
		private void ResortTo(Compartment compartment)
		{
			cardboxRecordCard.Compartment = compartment;
			int maxOrder = 0;
			// The maximum includes the card itself when it stays in the active compartment: with
			// orders 1 to 5 and the card at 2, it gets 6.
			if (compartment.RecordCards.Any()) {
				maxOrder = compartment.RecordCards.Max(rc => rc.Order.Value);
			}
			cardboxRecordCard.Order = maxOrder + 1;
			if (compartment != activeCompartment) {
				activeCompartment.RecordCards.Remove(cardboxRecordCard);
				compartment.RecordCards.Add(cardboxRecordCard);
				activeCompartment.FirePropertyChanged("CardCount");
				compartment.FirePropertyChanged("CardCount");
			}
		}

		private bool SwitchedToNext()
		{
			// Moves up only while activeCompartmentNo + 1 is below
			// DatabaseDataContext.CompartmentCount.
			if (activeCompartmentNo + 1 < DatabaseDataContext.CompartmentCount) {
				var nextCompartment = cardbox[activeCompartmentNo + 1];
				if (nextCompartment.RecordCards.Count >= nextCompartment.UpperLimit) {
					activeCompartmentNo++;
					activeCompartment = nextCompartment;
					cardbox.ActiveCompartment = nextCompartment;
					return true;
				}
				return false;
			}
			return false;
		}

		private void HandleActiveCompartmentChanged(Compartment old)
		{
			if (old.Number != activeCompartment.Number) {
				old.FirePropertyChanged("IsActive");
				activeCompartment.FirePropertyChanged("IsActive");
				// Clearing the list makes the next TakeRecordCard load its cards from the new
				// compartment.
				cardsToLearn = null;
			}
		}

		private void SubmitChanges()
		{
			// After the connection is disposed nothing is submitted; an error while submitting is
			// logged and shown to the user.
			if (connectionDisposed) {
				return;
			}
			try {
				System.Data.Linq.ChangeSet changeSet = DataContext.GetChangeSet();
				// An empty change set returns without calling SubmitChanges.
				if (changeSet.Deletes.Count == 0 && changeSet.Inserts.Count == 0 && changeSet.Updates.Count == 0) {
					return;
				}
				DataContext.SubmitChanges();
			} catch (Exception ex) {
				Logger.Error("The learning session could not be saved", ex);
				Messenger.Default.Send(new UserMessage(this, "The learning session could not be saved.") { Category = LoggerLevel.Error, Exception = ex });
			}
		}

		private IDatabaseDataContext dataContext;
		private Cardbox cardbox;
		private Compartment activeCompartment;
		private int activeCompartmentNo;
		private List<CardboxRecordCard> cardsToLearn;
		/// <summary>
		/// The card most recently returned by TakeRecordCard; ResortTo moves this card.
		/// </summary>
		private CardboxRecordCard cardboxRecordCard;
		private bool connectionDisposed;

		void Connection_Disposed(object sender, System.EventArgs e)
		{
			connectionDisposed = true;
		}
	}
}
