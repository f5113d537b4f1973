namespace CardboxLearning
{
  using System.Diagnostics.CodeAnalysis;
  using Castle.Core.Logging;

  /// <summary>
  /// State machine controlling the phases of learning.
  /// </summary>
  public class LearningStateMachine : ILearningStateMachine
  {
    /// <summary>
    /// Logger Member.
    /// </summary>
    private ILogger logger = NullLogger.Instance;

    /// <summary>
    /// Captured State.
    /// </summary>
    private LearningStates learningState;

    /// <summary>
    /// Initializes a new instance of the <see cref="LearningStateMachine"/> class.
    /// </summary>
    public LearningStateMachine()
    {
      // Starts Undefined with no substate; from here Initializing is the only guarded target that
      // is allowed.
      this.learningState = LearningStates.Undefined;
      this.basicSubstate = BasicSubstates.None;
    }

    /// <summary>
    /// Gets or sets the Logger.
    /// </summary>
    /// <value>The logger of a class using this machine.</value>
    public ILogger Logger
    {
      get { return this.logger; }
      set { this.logger = value; }
    }

    /// <summary>
    /// Gets the learning state.
    /// </summary>
    /// <value>The learning state.</value>
    public LearningStates LearningState
    {
      get { return this.learningState; }
    }

    /// <summary>
    /// Substate Member.
    /// </summary>
    private BasicSubstates basicSubstate;

    /// <summary>
    /// Gets the basic substate.
    /// </summary>
    /// <value>The basic substate.</value>
    public BasicSubstates BasicSubstate
    {
      get { return this.basicSubstate; }
    }

    /// <summary>
    /// Aks the state machine, whether a change to certain state is allowed.
    /// </summary>
    /// <param name="newState">New state.</param>
    /// <returns>True if change allowed.</returns>
    public bool CanChangeTo(LearningStates newState)
    {
      // Only these four targets have preconditions. Any other target, for example Basic or
      // Undefined, is allowed from any state. Learning and Remembering need Basic waiting for a
      // take; Proofing is reachable only from Remembering.
      switch (newState)
      {
        case LearningStates.Initializing:
          if (this.learningState != LearningStates.Undefined)
          {
            return false;
          }

          break;

        case LearningStates.Learning:
          if (this.learningState != LearningStates.Basic || this.basicSubstate != BasicSubstates.WaitingForTake)
          {
            return false;
          }

          break;

        case LearningStates.Remembering:
          if (this.learningState != LearningStates.Basic || this.basicSubstate != BasicSubstates.WaitingForTake)
          {
            return false;
          }

          break;

        case LearningStates.Proofing:
          if (this.learningState != LearningStates.Remembering)
          {
            return false;
          }

          break;
      }

      return true;
    }

    /// <summary>
    /// Changes to state, if it is allowed.
    /// </summary>
    /// <param name="newState">New state.</param>
    /// <returns>True if change succeeded.</returns>
    public bool ChangeTo(LearningStates newState)
    {
      if (this.CanChangeTo(newState) == false)
      {
        return false;
      }

      // Order matters: Leave handlers see the old state and old substate, and Enter handlers see
      // the new state after it is stored.
      LearningStates old = this.learningState;
      this.FireLeave(newState);

      this.learningState = newState;
      // Enter handlers choose the next substate by writing it into the event data; it defaults to
      // None.
      this.FireEnter(old);

      return true;
    }

    /// <summary>
    /// Fires when leaving a state.
    /// </summary>
    public event System.EventHandler<StateChangeEventArgs> Leave;

    /// <summary>
    /// Fires when entering a state.
    /// </summary>
    public event System.EventHandler<StateChangeEventArgs> Enter;

    /// <summary>
    /// Fires leave event.
    /// </summary>
    /// <param name="newState">State to change to.</param>
    protected void FireLeave(LearningStates newState)
    {
      if (this.Leave != null)
      {
        this.Leave(this, new StateChangeEventArgs(this.learningState, newState, this.basicSubstate));
      }
    }

    /// <summary>
    /// Fires the enter event.
    /// </summary>
    /// <param name="oldState">The old state.</param>
    protected void FireEnter(LearningStates oldState)
    {
      if (this.Enter != null)
      {
        var args = new StateChangeEventArgs(oldState, this.learningState, BasicSubstates.None);
        this.Enter(this, args);

        // The substate changes only when Enter has subscribers. Without them the previous substate
        // is kept even though the state has changed.
        this.basicSubstate = args.NewBasicSubstate;
      }
    }
  }
}
