namespace CardboxLearning
{
  using System.Windows.Controls;

  /// <summary>
  /// Shows the compartments of a cardbox with their card counts and limits, and the session's
  /// counts.
  /// </summary>
  public partial class CardboxControl : UserControl
  {
    public CardboxControl()
    {
      this.InitializeComponent();
    }
  }
}
