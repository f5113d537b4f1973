namespace CardboxLearning
{
  using System.Windows;

  /// <summary>
  /// Interaction logic for CommonSettingsWindow.xaml.
  /// </summary>
  public partial class CommonSettingsWindow : Window
  {
    public CommonSettingsWindow()
    {
      this.InitializeComponent();
    }
  }
}
