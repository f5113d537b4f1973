namespace CardboxLearning
{
  using System.Windows;
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for TreeViewControl.xaml.
  /// </summary>
  public partial class TreeViewControl : UserControl
  {
    public TreeViewControl()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// The tree's selection becomes the tree view model's selected node.
    /// </summary>
    private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
      if (this.DataContext is ITreeViewModel treeViewModel)
      {
        treeViewModel.SelectedGroup = e.NewValue as INodeViewModel;
      }
    }
  }
}
