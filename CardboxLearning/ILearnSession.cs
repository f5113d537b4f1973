/*
 * Describes a learning session over checked groups of record cards. Cards are filled from a group,
 * taken one at a time, optionally at random, and then resorted by a ResortMode.
 */
using Common;
using DataExchange;
using Database;
using System.Collections.Generic;

namespace CardboxLearning
{
    public interface ILearnSession
    {
        IEnumerable<INodeViewModel> CheckedGroups { get; }
        void FinishSession();
        bool HasContent { get; }
        void ResetCardbox();
        void SelectCardbox(Cardbox cardbox);
        void FillRecordCards(INodeViewModel group);
        bool CanLearn();
        RecordCard TakeRecordCard(bool random);
        void ResortRecordCard(ResortMode resortMode, bool random);
    }
}
