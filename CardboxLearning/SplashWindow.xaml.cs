namespace CardboxLearning
{
  using System.Windows;

  /// <summary>
  /// Interaction logic for SplashWindow.xaml.
  /// </summary>
  public partial class SplashWindow : Window
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SplashWindow"/> class.
    /// </summary>
    public SplashWindow()
    {
      try
      {
        this.InitializeComponent();
      }
      finally
      {
        // Attached in finally so that closing the window ends its dispatcher even if
        // InitializeComponent threw.
        this.Closed += (sender, e) => this.Dispatcher.InvokeShutdown();
      }
    }
  }
}
