/*
 * Tests for LearnSession and LearningStateMachine. xUnit builds a new instance for each test, so
 * every test gets its own group, cardbox, data context and session. Put files cards into a
 * compartment with Order 1, 2, 3 and so on, and each test selects the cardbox before asking
 * CanLearn. The session then takes cards from the active compartment with TakeRecordCard and moves
 * them with ResortRecordCard.
 */
using System.Collections.Generic;
using System.Linq;
using Castle.Core.Logging;
using Common;
using Database;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace CardboxLearning.Tests
{
    /// <summary>
    /// The learning rules as MainViewModel drives them, on a cardbox in memory.
    /// </summary>
    public class LearningTests
    {
        private readonly Group group = new Group { Name = "Words", Level = 1 };
        private readonly Cardbox cardbox = new Cardbox { ActiveNumber = 1 };
        /// <summary>
        /// The data context uses the connection string from TreeTests; the save test depends on
        /// inserted data failing to be saved through it.
        /// </summary>
        private readonly DatabaseDataContext dataContext = new DatabaseDataContext(TreeTests.ConnectionString);
        private readonly LearnSession session;

        public LearningTests()
        {
            session = new LearnSession(dataContext) { NodeManager = new NodeManager(dataContext) };
            for (int number = 1; number <= 5; number++)
            {
                // Compartment 1 has a lower limit of 0 and the others 1, and all have an upper
                // limit of 3. The tests below read how these limits steer the active compartment.
                cardbox.Compartments.Add(new Compartment { Number = number, LowerLimit = number == 1 ? 0 : 1, UpperLimit = 3 });
            }
        }

        /// <summary>
        /// Each card joins the shared group and gets an Order from its position, so the first
        /// question has Order 1.
        /// </summary>
        private IList<CardboxRecordCard> Put(int compartment, params string[] questions)
        {
            return questions.Select((question, i) =>
            {
                var card = new RecordCard { Question = question };
                card.Group = group;
                return new CardboxRecordCard { RecordCard = card, Compartment = cardbox[compartment], Order = i + 1 };
            }).ToList();
        }

        private static string Questions(Compartment compartment) =>
            string.Join(",", compartment.OrderedRecordCards.Select(c => c.RecordCard.Question));

        [Fact]
        public void SelectingACardboxDisablesItsGroupsInTheTree()
        {
            Put(1, "a");
            session.SelectCardbox(cardbox);
            // While the cardbox is selected, its group's tree node is disabled. Selecting an empty
            // cardbox enables the node again and leaves the session without content.
            Assert.False(session.NodeManager.GetUniqueInstance(group).IsEnabled);
            Assert.True(session.HasContent);

            session.SelectCardbox(new Cardbox());
            Assert.True(session.NodeManager.GetUniqueInstance(group).IsEnabled);
            Assert.False(session.HasContent);
        }

        [Fact]
        public void CanLearnMovesToAFullCompartmentAndBackWhenItRunsShort()
        {
            session.SelectCardbox(cardbox);
            // With no cards nothing can be learned. Two cards in compartment 1 keep it active, and
            // three cards in compartment 2 (its upper limit) make compartment 2 active.
            Assert.False(session.CanLearn());

            Put(1, "a", "b");
            Assert.True(session.CanLearn());
            Assert.True(cardbox[1].IsActive);

            var second = Put(2, "c", "d", "e");
            Assert.True(session.CanLearn());
            Assert.True(cardbox[2].IsActive);

            // After two of those cards move to compartment 1, it holds 4 and compartment 2 holds
            // 1, and the active number goes back to 1.
            second[0].Compartment = cardbox[1];
            second[1].Compartment = cardbox[1];
            Assert.True(session.CanLearn());
            Assert.Equal(1, cardbox.ActiveNumber);
        }

        [Fact]
        public void CardsAreTakenInOrderUntilTheListRunsOut()
        {
            Put(1, "a", "b", "c");
            session.SelectCardbox(cardbox);
            Assert.True(session.CanLearn());

            Assert.Equal("a", session.TakeRecordCard(false).Question);
            Assert.Equal("b", session.TakeRecordCard(false).Question);
            Assert.Equal("c", session.TakeRecordCard(false).Question);
            // Taking in order wraps around: after the last card "c" it starts again at "a".
            Assert.Equal("a", session.TakeRecordCard(false).Question);

            var random = session.TakeRecordCard(true).Question;
            Assert.Contains(random, new[] { "a", "b", "c" });
        }

        [Fact]
        public void ResortingMovesTheTakenCard()
        {
            Put(1, "a", "b", "c");
            Put(2, "x");
            session.SelectCardbox(cardbox);
            session.CanLearn();

            session.TakeRecordCard(false);
            // Learning sends the card to the end of its own compartment: a,b,c becomes b,c,a.
            session.ResortRecordCard(ResortMode.Learning, false);
            Assert.Equal("b,c,a", Questions(cardbox[1]));

            session.TakeRecordCard(false);
            // Succeeded moves the card to the end of the next compartment and counts one session
            // test.
            session.ResortRecordCard(ResortMode.Succeeded, false);
            Assert.Equal("c,a", Questions(cardbox[1]));
            Assert.Equal("x,b", Questions(cardbox[2]));
            Assert.Equal(1, cardbox.SessionTested);

            session.TakeRecordCard(false);
            // Failed puts "c" back at the end of compartment 1, giving a,c, and counts both a test
            // and a failure. The Learning step before counted nothing.
            session.ResortRecordCard(ResortMode.Failed, false);
            Assert.Equal("a,c", Questions(cardbox[1]));
            Assert.Equal(new[] { 2, 1 }, new[] { cardbox.SessionTested, cardbox.SessionFailed });
        }

        [Fact]
        public void AfterASwitchOfCompartmentTheCardsComeFromTheActiveOne()
        {
            // Compartment 2's upper limit of 2 is reached after two successes, so the third
            // CanLearn switches to compartment 2. Its first card is "a", because it moved there
            // first.
            cardbox[1].UpperLimit = 20;
            cardbox[2].UpperLimit = 2;
            Put(1, "a", "b", "c", "d", "e");
            session.SelectCardbox(cardbox);
            for (int i = 0; i < 2; i++)
            {
                Assert.True(session.CanLearn());
                session.TakeRecordCard(false);
                session.ResortRecordCard(ResortMode.Succeeded, false);
            }

            Assert.True(session.CanLearn());
            Assert.Equal(2, cardbox.ActiveNumber);
            Assert.Equal("a", session.TakeRecordCard(false).Question);
            session.ResortRecordCard(ResortMode.Succeeded, false);
            Assert.Equal("c,d,e", Questions(cardbox[1]));
            Assert.Equal("a", Questions(cardbox[3]));
        }

        [Fact]
        public void RandomLearningKeepsTheOrderOfCardsThatStay()
        {
            Put(1, "a", "b");
            session.SelectCardbox(cardbox);
            session.CanLearn();

            var card = session.TakeRecordCard(true);
            // In random mode Learning and Failed leave the order a,b as it was, yet the failure is
            // still counted.
            session.ResortRecordCard(ResortMode.Learning, true);
            session.ResortRecordCard(ResortMode.Failed, true);
            Assert.Equal("a,b", Questions(cardbox[1]));
            Assert.Equal(1, cardbox.SessionFailed);
            Assert.Contains(card.Question, new[] { "a", "b" });
        }

        [Fact]
        public void CompartmentFiveIsNeverActive()
        {
            Put(4, "a", "e");
            Put(5, "b", "c", "d");
            // Compartment 4 starts active with two cards, while compartment 5 already holds three.
            cardbox.ActiveNumber = 4;
            session.SelectCardbox(cardbox);

            Assert.True(session.CanLearn());
            Assert.Equal(4, cardbox.ActiveNumber);
            session.TakeRecordCard(false);
            session.ResortRecordCard(ResortMode.Succeeded, false);
            // Compartment 5 now holds 4 cards, over its upper limit of 3, yet it never becomes
            // active. CanLearn instead fails and resets the active number to 1.
            Assert.Equal(4, cardbox[5].CardCount);
            Assert.False(session.CanLearn());
            Assert.Equal(1, cardbox.ActiveNumber);
        }

        [Fact]
        public void ASessionThatCannotBeSavedIsShownAsAnError()
        {
            var messages = new List<UserMessage>();
            // The handler collects the messages the session sends while saving; it is unregistered
            // before the assertions so the shared Messenger does not keep it.
            Messenger.Default.Register<UserMessage>(this, messages.Add);
            dataContext.Cardboxes.InsertOnSubmit(cardbox);
            session.SelectCardbox(cardbox);

            session.FinishSession();
            Messenger.Default.Unregister(this);
            Assert.Equal(LoggerLevel.Error, Assert.Single(messages).Category);
        }

        [Fact]
        public void StateMachineAllowsTheLearningSteps()
        {
            var machine = new LearningStateMachine();
            var substate = BasicSubstates.WaitingForTake;
            // Entering Basic lets the handler choose the substate, which the test changes between
            // steps.
            machine.Enter += (s, e) => { if (e.NewState == LearningStates.Basic) e.NewBasicSubstate = substate; };

            Assert.False(machine.CanChangeTo(LearningStates.Learning));
            Assert.True(machine.ChangeTo(LearningStates.Initializing));
            // Changing to the state already current is refused.
            Assert.False(machine.ChangeTo(LearningStates.Initializing));
            Assert.False(machine.CanChangeTo(LearningStates.Proofing));

            Assert.True(machine.ChangeTo(LearningStates.Basic));
            Assert.Equal(BasicSubstates.WaitingForTake, machine.BasicSubstate);
            Assert.True(machine.CanChangeTo(LearningStates.Learning));
            Assert.True(machine.ChangeTo(LearningStates.Remembering));
            // Leaving Basic resets the substate to None, and from Remembering the only allowed
            // step is Proofing, not Learning.
            Assert.Equal(BasicSubstates.None, machine.BasicSubstate);
            Assert.False(machine.CanChangeTo(LearningStates.Learning));
            Assert.True(machine.ChangeTo(LearningStates.Proofing));

            substate = BasicSubstates.WaitingForFill;
            Assert.True(machine.ChangeTo(LearningStates.Basic));
            // In Basic with WaitingForFill, neither Remembering nor Proofing is allowed.
            Assert.False(machine.CanChangeTo(LearningStates.Remembering));
            Assert.False(machine.CanChangeTo(LearningStates.Proofing));
        }
    }
}
