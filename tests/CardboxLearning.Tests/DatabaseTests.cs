/*
 * Tests for the database model held only in memory. NewCardbox builds five compartments numbered 1
 * to 5, and adding them links each one back to its cardbox. Cards join and leave compartments by
 * setting their Compartment, groups join trees by setting their Parent, and the LINQ helpers read
 * column mappings and order by nullable keys.
 */
using System.Linq;
using Common;
using Database;
using Xunit;

namespace CardboxLearning.Tests
{
    public class DatabaseTests
    {
        private static Cardbox NewCardbox()
        {
            var cardbox = new Cardbox { ActiveNumber = 1 };
            for (int number = 1; number <= 5; number++)
            {
                // Limits grow with the number: compartment 3 gets 20 to 60, compartment 5 gets 40
                // to 100.
                cardbox.Compartments.Add(new Compartment { Number = number, LowerLimit = (number - 1) * 10, UpperLimit = number * 20 });
            }
            return cardbox;
        }

        [Fact]
        public void CardboxFindsCompartmentsByNumberAndKeepsTheActiveOne()
        {
            var cardbox = NewCardbox();
            // The indexer looks up compartments by their Number, not by list position, and returns
            // null for a number that does not exist.
            Assert.Equal(3, cardbox[3].Number);
            Assert.Null(cardbox[6]);
            Assert.Same(cardbox, cardbox[2].Cardbox);

            cardbox.ActiveCompartment = cardbox[2];
            Assert.Same(cardbox[2], cardbox.ActiveCompartment);
            Assert.True(cardbox[2].IsActive);
            Assert.False(cardbox[1].IsActive);
        }

        [Fact]
        public void CardboxCountsSessionAndAllTime()
        {
            var cardbox = NewCardbox();
            // Each increment counts both all-time and session: two tests and one failure give 2,
            // 1, 2, 1.
            cardbox.IncrementTested();
            cardbox.IncrementTested();
            cardbox.IncrementFailed();
            Assert.Equal(new[] { 2, 1, 2, 1 }, new[] { cardbox.Tested, cardbox.Failed, cardbox.SessionTested, cardbox.SessionFailed });

            // ResetStatistics(true) clears only the session counters. ResetStatistics(false)
            // clears the all-time counters as well, including the test added since.
            cardbox.ResetStatistics(true);
            Assert.Equal(new[] { 2, 1, 0, 0 }, new[] { cardbox.Tested, cardbox.Failed, cardbox.SessionTested, cardbox.SessionFailed });

            cardbox.IncrementTested();
            cardbox.ResetStatistics(false);
            Assert.Equal(new[] { 0, 0, 0, 0 }, new[] { cardbox.Tested, cardbox.Failed, cardbox.SessionTested, cardbox.SessionFailed });
        }

        [Fact]
        public void CompartmentOrdersItsCardsAndMovesThemWithTheirReference()
        {
            var cardbox = NewCardbox();
            var late = new CardboxRecordCard { Order = 5, RecordCard = new RecordCard() };
            var early = new CardboxRecordCard { Order = 2, RecordCard = new RecordCard() };
            // Setting Compartment adds the card to that compartment's list. OrderedRecordCards
            // sorts by Order, so the card with Order 2 comes before the one with Order 5.
            late.Compartment = cardbox[1];
            early.Compartment = cardbox[1];

            Assert.Equal(2, cardbox[1].CardCount);
            Assert.Equal(new[] { early, late }, cardbox[1].OrderedRecordCards);

            // Moving a card removes it from the old compartment, and its RecordCard still lists
            // the card exactly once.
            early.Compartment = cardbox[2];
            Assert.Equal(new[] { late }, cardbox[1].RecordCards.ToList());
            Assert.Equal(new[] { early }, cardbox[2].RecordCards.ToList());
            Assert.Same(early, early.RecordCard.CardboxRecordCards.Single());
        }

        [Fact]
        public void GroupTreeKeepsParentsAndChildrenInStep()
        {
            var root = new Group { Level = 0 };
            var child = new Group { Level = 1 };
            var card = new RecordCard();
            // Setting Parent or GeneralParent adds the child to the parent's collection, and
            // clearing it through the interface removes the child again.
            child.Parent = root;
            card.GeneralParent = child;

            Assert.Same(child, root.Groups.Single());
            Assert.Same(card, child.RecordCards.Single());

            ((IContentItem)child).GeneralParent = null;
            Assert.Empty(root.Groups);
        }

        [Fact]
        public void LinqExtensionReadsTheMappedColumnLengths()
        {
            // Lengths come from the mapping. A mapped column without a length gives 0, and a
            // property with no mapping gives a null database type.
            Assert.Equal(255, typeof(Group).GetLinqColumnLength("Name"));
            Assert.Equal(1000, typeof(RecordCard).GetLinqColumnLength("Question"));
            Assert.Equal(4000, typeof(RecordCard).GetLinqColumnLength("Answer"));
            Assert.Equal(0, typeof(Group).GetLinqColumnLength("Level"));
            Assert.Null(typeof(Group).GetLinqDbType("IsExpanded"));
        }

        [Fact]
        public void LinqExtensionTreatsMissingOrderAsDefault()
        {
            var groups = new[] { new Group { Name = "b", Order = 2 }, new Group { Name = "a" }, new Group { Name = "c", Order = 1 } };
            // A null Order sorts as the default 0, so "a" comes first, then "c" (1), then "b" (2).
            // MaxNullable of an empty sequence is 0.
            Assert.Equal("acb", string.Concat(groups.OrderByNullable(g => g.Order).Select(g => g.Name)));
            Assert.Equal(2, groups.MaxNullable(g => g.Order));
            Assert.Equal(0, new Group[0].MaxNullable(g => g.Order));
        }
    }
}
