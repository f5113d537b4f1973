/*
 * Declares a learning state machine that reports its current state and basic substate and raises
 * Enter and Leave events with StateChangeEventArgs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Database;

namespace CardboxLearning
{
    /// <summary>
    /// Substates of the basic learning mode, waiting for either a fill or a take.
    /// </summary>
    public enum BasicSubstates
    {
        None,
        WaitingForFill,
        WaitingForTake
    }

    public interface ILearningStateMachine
    {
        bool CanChangeTo(LearningStates newState);
        /// <summary>
        /// Returns a bool, so a caller can tell whether the change was made.
        /// </summary>
        bool ChangeTo(LearningStates newState);
        LearningStates LearningState { get; }
        BasicSubstates BasicSubstate { get; }
        event EventHandler<StateChangeEventArgs> Enter;
        event EventHandler<StateChangeEventArgs> Leave;
    }
}
