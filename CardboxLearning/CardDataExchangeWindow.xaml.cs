namespace CardboxLearning
{
  using System.Windows;

  /// <summary>
  /// Interaction logic for CardDataExchangeWindow.xaml.
  /// </summary>
  public partial class CardDataExchangeWindow : Window
  {
    public CardDataExchangeWindow()
    {
      this.InitializeComponent();
    }
  }
}
