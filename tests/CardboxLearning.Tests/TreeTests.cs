/*
 * Builds small in-memory trees of groups and record cards and checks how the node view models from
 * one NodeManager order, create, sort, move, cut, paste, delete and colour them. The manager hands
 * out one node per item and holds the cut entries that every node's paste state reads.
 */
using System.Linq;
using Database;
using Xunit;

namespace CardboxLearning.Tests
{
    /// <summary>
    /// The tree as the program runs it: nodes from the NodeManager over entities in memory, on a
    /// data context that never connects.
    /// </summary>
    public class TreeTests
    {
        public const string ConnectionString = "Data Source=(LocalDB)\\none;AttachDbFilename=\"none.mdf\";Integrated Security=True;Connect Timeout=1;Pooling=False";

        private readonly DatabaseDataContext dataContext = new DatabaseDataContext(ConnectionString);
        private readonly NodeManager nodeManager;

        public TreeTests()
        {
            nodeManager = new NodeManager(dataContext);
        }
        /// <summary>
        /// xUnit makes a new class instance per test, so every test starts with a fresh root at
        /// level 0 and a fresh NodeManager.
        /// </summary>
        private readonly Group root = new Group { Name = "Root", Level = 0 };

        /// <summary>
        /// Setting Parent adds the group to the parent's Groups, which the tests read back; Level
        /// is not derived from Parent but set here by hand, one below it.
        /// </summary>
        private Group AddGroup(Group parent, string name, int? order)
        {
            var group = new Group { Name = name, Level = parent.Level + 1, Order = order };
            group.Parent = parent;
            return group;
        }

        private RecordCard AddCard(Group group, string question, int? order)
        {
            var card = new RecordCard { Question = question, Order = order };
            card.Group = group;
            return card;
        }

        /// <summary>
        /// Returns the same node for an item each time until that item is deleted, which the Same
        /// and NotSame checks rely on.
        /// </summary>
        private INodeViewModel Node(IContentItem item) => nodeManager.GetUniqueInstance(item);

        private static string Names(INodeViewModel node) => string.Join(",", node.Items.Select(i => i.Name));

        [Fact]
        public void ItemsAreGroupsThenCardsEachInOrder()
        {
            AddCard(root, "q2", 2);
            AddGroup(root, "b", 2);
            AddCard(root, "q1", 1);
            AddGroup(root, "imported", null);
            AddGroup(root, "a", 1);

            var rootNode = Node(root);
            // Groups come before cards, and a null Order sorts before any number, so imported
            // precedes a (1) and b (2), then q1 (1) and q2 (2).
            Assert.Equal("imported,a,b,q1,q2", Names(rootNode));
            Assert.Same(rootNode.Items.First(), Node(root.Groups.First(g => g.Name == "imported")));
            Assert.Same(rootNode, rootNode.Items.Last().Parent);
            Assert.Equal(new[] { "q1", "q2" }, rootNode.RecordCardItems.Select(i => i.Name));
            Assert.Equal(1, rootNode.Items.Last().Level);
            // ElementAt(2) is b, whose previous sibling is a; the last item q2 has no next
            // sibling.
            Assert.Equal("a", rootNode.Items.ElementAt(2).GetPreviousSibling().Name);
            Assert.Null(rootNode.Items.Last().GetNextSibling());
        }

        [Fact]
        public void CreatedEntriesHangLastAndOneLevelBelow()
        {
            var animals = AddGroup(root, "Animals", 3);
            AddCard(animals, "cat", 5);
            var animalsNode = Node(animals);

            var group = animalsNode.Create();
            var card = animalsNode.CreateRecordCard();

            Assert.Same(animals, ((Group)group.ContentItem).Parent);
            // Level 2 is one below animals; the new group gets Order 1 as animals had no child
            // groups, while the card takes 6, one past the highest card order 5.
            Assert.Equal(2, group.Level);
            Assert.Equal(1, group.Order);
            Assert.Equal(6, card.Order);
            Assert.Same(animals, ((RecordCard)card.ContentItem).Group);
            Assert.Equal("New group,cat,New record card", Names(animalsNode));
        }

        [Fact]
        public void SortingAndMovingRenumberTheChildren()
        {
            AddGroup(root, "b", 1);
            AddGroup(root, "C", 2);
            AddGroup(root, "a", 3);
            var rootNode = Node(root);

            // Sorting by name ignores case and places C after b, where ordinal order would put C
            // first.
            rootNode.OrderAscending();
            Assert.Equal("a,b,C", Names(rootNode));
            rootNode.OrderDescending();
            Assert.Equal("C,b,a", Names(rootNode));
            Assert.Equal(new[] { 1, 2, 3 }, rootNode.Items.Select(i => i.Order));

            rootNode.Items.Last().IsChecked = true;
            // The checked a trades places with its upper neighbour b: C,b,a becomes C,a,b.
            rootNode.MoveUpChecked();
            Assert.Equal("C,a,b", Names(rootNode));
            // The first call lifts a above C; the second finds it at the top and changes nothing.
            rootNode.MoveUpChecked();
            rootNode.MoveUpChecked();
            Assert.Equal("a,C,b", Names(rootNode));
            rootNode.MoveDownChecked();
            Assert.Equal("C,a,b", Names(rootNode));
        }

        [Fact]
        public void CutEntriesArePastedElsewhereButNotIntoThemselves()
        {
            var animals = AddGroup(root, "Animals", 1);
            var mammals = AddGroup(animals, "Mammals", 1);
            var cats = AddGroup(mammals, "Cats", 1);
            var plants = AddGroup(root, "Plants", 2);
            var rootNode = Node(root);
            var mammalsNode = rootNode.Items.First().Items.First();
            var catsNode = mammalsNode.Items.First();
            var plantsNode = rootNode.Items.Last();

            // Paste stays off until something has been cut.
            Assert.False(plantsNode.IsPasteEnabled);
            mammalsNode.Cut();
            Assert.True(mammalsNode.IsCut);
            Assert.Equal(ItemColorMode.Cut, mammalsNode.ColorMode);
            // A cut group cannot take a paste, nor can anything inside it such as Cats, which
            // would make the group its own ancestor.
            Assert.False(mammalsNode.IsPasteEnabled);
            Assert.False(catsNode.IsPasteEnabled);
            Assert.True(plantsNode.IsPasteEnabled);

            plantsNode.Paste();
            Assert.Same(plants, mammals.Parent);
            Assert.Empty(animals.Groups);
            // Levels are recomputed down the whole moved subtree: Plants 1, Mammals 2, Cats 3.
            Assert.Equal(new[] { 1, 2, 3 }, new[] { plants.Level, mammals.Level, cats.Level });
            Assert.Equal(ItemColorMode.None, mammalsNode.ColorMode);
            // Pasting clears the cut set and the cut colour, so paste is off again everywhere.
            Assert.Null(nodeManager.CutEntries);
            Assert.False(rootNode.IsPasteEnabled);
        }

        [Fact]
        public void CutTakesTheCheckedEntriesOfTheTree()
        {
            AddGroup(AddGroup(root, "Animals", 1), "Birds", 1);
            var plants = AddGroup(root, "Plants", 2);
            var rootNode = Node(root);
            var birdsNode = rootNode.Items.First().Items.First();
            var plantsNode = rootNode.Items.Last();

            birdsNode.IsChecked = true;
            // With a checked node anywhere in the tree, Cut takes the checked nodes instead of the
            // node it is called on.
            plantsNode.Cut();

            Assert.Equal(new[] { birdsNode }, nodeManager.CutEntries);
            Assert.False(plantsNode.IsCut);
            plantsNode.Paste();
            Assert.Same(plants, ((Group)birdsNode.ContentItem).Parent);
            Assert.False(birdsNode.IsChecked);
        }

        [Fact]
        public void DeletingAGroupDeletesItsSubtree()
        {
            var animals = AddGroup(root, "Animals", 1);
            var mammals = AddGroup(animals, "Mammals", 1);
            var cat = AddCard(mammals, "cat", 1);
            AddGroup(root, "Plants", 2);
            var rootNode = Node(root);
            var mammalsNode = Node(mammals);
            // As added in this session, waiting to be submitted.
            dataContext.Groups.InsertOnSubmit(animals);
            dataContext.Groups.InsertOnSubmit(mammals);
            dataContext.RecordCards.InsertOnSubmit(cat);

            // Deleting animals detaches the whole subtree, drops its nodes from the manager, and
            // withdraws the pending inserts so nothing is left to submit.
            rootNode.Delete(Node(animals));

            Assert.Equal("Plants", Names(rootNode));
            Assert.Null(mammals.Parent);
            Assert.Null(cat.Group);
            Assert.NotSame(mammalsNode, Node(mammals));
            Assert.Empty(dataContext.GetChangeSet().Inserts);
        }

        [Fact]
        public void DisabledGroupsShowTheirColour()
        {
            var node = Node(AddGroup(root, "Animals", 1));
            node.IsEnabled = false;
            Assert.Equal(ItemColorMode.Disabled, node.ColorMode);
            node.IsCut = true;
            // The cut colour wins over the disabled one.
            Assert.Equal(ItemColorMode.Cut, node.ColorMode);
        }
    }
}
