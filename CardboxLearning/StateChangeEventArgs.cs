namespace CardboxLearning
{
  using System;

  /// <summary>
  /// Event data for a change of the learning state.
  /// </summary>
  public class StateChangeEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="StateChangeEventArgs"/> class.
    /// </summary>
    /// <param name="oldState">The old state.</param>
    /// <param name="newState">The new state.</param>
    /// <param name="newBasicSubstate">New basic substate for basic state.</param>
    public StateChangeEventArgs(LearningStates oldState, LearningStates newState, BasicSubstates newBasicSubstate)
    {
      // NewBasicSubstate is settable so Enter handlers can hand a substate back to the machine.
      // The machine reads it after all handlers have run, so the last writer wins. OldState and
      // NewState are never read back by the machine.
      this.OldState = oldState;
      this.NewState = newState;
      this.NewBasicSubstate = newBasicSubstate;
    }

    /// <summary>
    /// Gets or sets the old state.
    /// </summary>
    /// <value>The old state.</value>
    public LearningStates OldState { get; set; }

    /// <summary>
    /// Gets or sets the new state.
    /// </summary>
    /// <value>The new state.</value>
    public LearningStates NewState { get; set; }

    /// <summary>
    /// Gets or sets the new basic substate.
    /// </summary>
    /// <value>The new substate.</value>
    public BasicSubstates NewBasicSubstate { get; set; }
  }
}
