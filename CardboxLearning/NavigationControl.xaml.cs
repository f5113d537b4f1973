namespace CardboxLearning
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media.Animation;

  using GalaSoft.MvvmLight.CommandWpf;

  /// <summary>
  /// Interaction logic for NavigationControl.xaml.
  /// </summary>
  public partial class NavigationControl : ListBox
  {
    private ICommand first;
    private ICommand last;
    private ICommand next;
    private ICommand previous;

    /// <summary>
    /// Initializes a new instance of the <see cref="NavigationControl"/> class.
    /// </summary>
    public NavigationControl()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Gets the first command.
    /// </summary>
    public ICommand First
    {
      get
      {
        if (this.first == null)
        {
          // Created on first access and cached, so every binding gets the same command instance.
          // Enabled only when an item after the first is selected. With nothing selected the index
          // is -1, so it stays disabled.
          this.first = new RelayCommand(() => this.SelectedIndex = 0, () => this.SelectedIndex > 0);
        }

        return this.first;
      }
    }

    /// <summary>
    /// Gets the last command.
    /// </summary>
    public ICommand Last
    {
      get
      {
        if (this.last == null)
        {
          // On an empty list Count - 1 is -1: executing clears the selection, and the check
          // compares -1 < -1, so the command stays disabled.
          this.last = new RelayCommand(() => this.SelectedIndex = this.Items.Count - 1, () => this.SelectedIndex < this.Items.Count - 1);
        }

        return this.last;
      }
    }

    /// <summary>
    /// Gets the next command.
    /// </summary>
    public ICommand Next
    {
      get
      {
        if (this.next == null)
        {
          // With nothing selected (-1), the increment selects the first item, since -1 < Count - 1
          // whenever the list has at least one item.
          this.next = new RelayCommand(() => this.SelectedIndex++, () => this.SelectedIndex < this.Items.Count - 1);
        }

        return this.next;
      }
    }

    /// <summary>
    /// Gets the previous command.
    /// </summary>
    public ICommand Previous
    {
      get
      {
        if (this.previous == null)
        {
          // Guarded by SelectedIndex > 0, so the decrement never goes below the first item.
          this.previous = new RelayCommand(() => this.SelectedIndex--, () => this.SelectedIndex > 0);
        }

        return this.previous;
      }
    }
  }
}
