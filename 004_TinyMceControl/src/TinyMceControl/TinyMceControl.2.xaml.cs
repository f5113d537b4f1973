namespace TinyMceControl
{
    /// <summary>
    /// Interaction logic for TinyMceControl.xaml
    /// </summary>
    public partial class TinyMceControl : TinyMceControlBase.TinyMceControlBase
    {
    }
}
