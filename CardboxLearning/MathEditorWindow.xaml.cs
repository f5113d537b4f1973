namespace CardboxLearning
{
  using System.Windows;

  /// <summary>
  /// Interaction logic for MathEditorWindow.xaml.
  /// </summary>
  public partial class MathEditorWindow : Window
  {
    public MathEditorWindow()
    {
      this.InitializeComponent();
    }
  }
}
