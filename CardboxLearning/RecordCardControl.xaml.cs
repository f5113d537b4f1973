namespace CardboxLearning
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using Castle.Core;
  using Castle.Core.Logging;
  using Common;

  /// <summary>
  /// Interaction logic for RecordCardControl.xaml.
  /// </summary>
  [Interceptor("LoggingInterceptor")]
  public partial class RecordCardControl : UserControl
  {
    /// <summary>
    /// Identifies the IsReadOnly dependency property.
    /// </summary>
    public static readonly DependencyProperty IsReadOnlyProperty;

    /// <summary>
    /// Identifies the IsAnswerVisible dependency property.
    /// </summary>
    public static readonly DependencyProperty IsAnswerVisibleProperty;

    /// <summary>
    /// Identifies the Description dependency property.
    /// </summary>
    public static readonly DependencyProperty DescriptionProperty;

    /// <summary>
    /// Logger Member.
    /// </summary>
    private ILogger logger = NullLogger.Instance;

    /// <summary>
    /// Initializes static members of the <see cref="RecordCardControl"/> class.
    /// Register the used dependency properties.
    /// </summary>
    static RecordCardControl()
    {
      // Any change to these properties re-measures, re-arranges and redraws this control and its
      // parent.
      var metadata = FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange | FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange | FrameworkPropertyMetadataOptions.AffectsRender;

      // Defaults to true, so until a binding says otherwise the card starts read-only with the
      // answer shown.
      RecordCardControl.IsReadOnlyProperty = DependencyProperty.Register(
          "IsReadOnly", typeof(bool), typeof(RecordCardControl), new FrameworkPropertyMetadata(true, metadata, new PropertyChangedCallback(RecordCardControl.ParameterChanged)));

      RecordCardControl.IsAnswerVisibleProperty = DependencyProperty.Register(
          "IsAnswerVisible", typeof(bool), typeof(RecordCardControl), new FrameworkPropertyMetadata(true, metadata, new PropertyChangedCallback(RecordCardControl.ParameterChanged)));

      RecordCardControl.DescriptionProperty = DependencyProperty.Register(
          "Description", typeof(string), typeof(RecordCardControl), new FrameworkPropertyMetadata(string.Empty, metadata, new PropertyChangedCallback(RecordCardControl.ParameterChanged)));
    }

    /// <summary>
    /// Gets or sets the Logger.
    /// </summary>
    /// <value>The logger.</value>
    public ILogger Logger
    {
      get { return this.logger; }
      set { this.logger = value; }
    }

    /// <summary>
    /// Common handler for dependency property changes.
    /// </summary>
    /// <param name="obj">Control.</param>
    /// <param name="args">Eventhandler data.</param>
    private static void ParameterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
      // The callback is registered only on this type, so obj is a RecordCardControl or a subclass
      // of it.
      RecordCardControl t = obj as RecordCardControl;
      t.ParameterChanged(args);
    }

    /// <summary>
    /// Common handler for dependency property changes.
    /// </summary>
    /// <param name="args">Eventhandler data.</param>
    private void ParameterChanged(DependencyPropertyChangedEventArgs args)
    {
      if (args.Property == RecordCardControl.IsReadOnlyProperty)
      {
        // Only the two plain text boxes follow this flag; richTextAnswer is not touched here.
        this.textboxQuestion.IsReadOnly = (bool)args.NewValue;
        this.textboxAnswer.IsReadOnly = (bool)args.NewValue;
      }

      if (args.Property == RecordCardControl.IsAnswerVisibleProperty)
      {
        // Hidden rather than Collapsed keeps the answer's layout slot, so the grid does not reflow
        // when the answer is toggled.
        this.textboxAnswer.Visibility = (bool)args.NewValue ? Visibility.Visible : Visibility.Hidden;
      }

      if (args.Property == RecordCardControl.DescriptionProperty)
      {
        // The default is an empty string, so the text block starts empty rather than null.
        this.textblockDescription.Text = (string)args.NewValue;
      }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="RecordCardControl"/> class.
    /// </summary>
    public RecordCardControl()
    {
      try
      {
        this.InitializeComponent();
        // The logger is assigned only after InitializeComponent succeeds. If anything in the try
        // throws, the exception is logged and thrown on, so no half-built control is used.
        this.Logger = LoggerFactory.Create(this.GetType());
      }
      catch (System.Exception ex)
      {
        LoggerFactory.Create(this.GetType()).Error("RecordCardControl could not be built", ex);
        throw;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [is read only].
    /// </summary>
    /// <value><c>true</c> if [is read only]; otherwise, <c>false</c>.</value>
    public bool IsReadOnly
    {
      get { return (bool)this.GetValue(RecordCardControl.IsReadOnlyProperty); }
      set { this.SetValue(RecordCardControl.IsReadOnlyProperty, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [is answer visible].
    /// </summary>
    /// <value><c>true</c> if [is answer visible]; otherwise, <c>false</c>.</value>
    public bool IsAnswerVisible
    {
      get { return (bool)this.GetValue(RecordCardControl.IsAnswerVisibleProperty); }
      set { this.SetValue(RecordCardControl.IsAnswerVisibleProperty, value); }
    }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>The description.</value>
    public string Description
    {
      get { return (string)this.GetValue(RecordCardControl.DescriptionProperty); }
      set { this.SetValue(RecordCardControl.DescriptionProperty, value); }
    }

    /// <summary>
    /// Handles the IsEnabledChanged event of the UserControl control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
    private void UserControl_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // The message factory form lets the logger skip building the string when debug output is
      // off.
      this.Logger.Debug(() => { return string.Format("Record Card Control {0} changed IsEnabled to {1}", this.Name, (bool)e.NewValue); });

      // The check is deferred by 100 through Helper.InvokeDelayed, so the bindings get a chance to
      // resolve after the enabled state changes.
      Helper.InvokeDelayed(
        100, 
        () =>
          {
            BindingExpression be = this.textboxAnswer.GetBindingExpression(TextBox.TextProperty);
            WriteBinding(this.Name, "TextBox Answer", be);

            be = this.bindingReflector.GetBindingExpression(BindingReflector.SourceProperty);
            WriteBinding("BindingReflector", "Source", be);

            be = this.bindingReflector.GetBindingExpression(BindingReflector.TargetProperty);
            WriteBinding("BindingReflector", "Target", be);
          });
    }

    private void WriteBinding(string control, string child, BindingExpression ex)
    {
      // A null expression means the property has no binding at all.
      if (ex == null)
      {
        this.Logger.Debug(() => { return string.Format("No binding in Record Card Control {0} for {1}.", control, child); });
        return;
      }

      // Resolved source and property stay null until the binding resolves; "EMPTY" marks that case
      // in the log.
      this.Logger.Debug(() => { return string.Format("The property {0} of {1} is bound in Record Card Control {2} to {3}, Status: {4}.", ex.ResolvedSourcePropertyName ?? "EMPTY", ex.ResolvedSource ?? "EMPTY", control, child, ex.Status); });
    }
  }
}
