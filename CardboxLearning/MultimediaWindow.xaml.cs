namespace CardboxLearning
{
  using System.Windows;

  /// <summary>
  /// Interaction logic for MultimediaWindow.xaml.
  /// </summary>
  public partial class MultimediaWindow : Window
  {
    public MultimediaWindow()
    {
      this.InitializeComponent();
    }
  }
}
