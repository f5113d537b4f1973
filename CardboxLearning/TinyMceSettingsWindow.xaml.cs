namespace CardboxLearning
{
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for TinyMceSettingsWindow.xaml.
  /// </summary>
  public partial class TinyMceSettingsWindow : Window
  {
    public TinyMceSettingsWindow()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// The flag lists write their checked items back before the Okay command runs.
    /// </summary>
    private void Okay_Click(object sender, RoutedEventArgs e)
    {
      this.plugins.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateSource();
      this.toolbars.GetBindingExpression(ItemsControl.ItemsSourceProperty).UpdateSource();
    }
  }
}
