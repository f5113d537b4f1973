// Main/MainWindow.xaml.cs
using System.Windows;
using System.Windows.Controls;
using Common;
using GalaSoft.MvvmLight.Messaging;

namespace CardboxLearning
{
    public partial class MainWindow : IMainWindow
    {
        static MainWindow()
        {
        }
        public MainWindow()
        {
            InitializeComponent();

            // Subscribe UserMessage messages
            Messenger.Default.Register<UserMessage>(this, msg => ShowMessage(msg));
        }
        #region Show Message
        private void ShowMessage(UserMessage message)
        {
            MessageBox.Show(message.Message, message.Caption, MessageBoxButton.OK, message.Icon);
        }
        #endregion

        #region FocusButton
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Null when the context is cleared, then nothing is focused.
            if (e.NewValue != null) FocusEnabledButton();
        }

        // WPF only sets the focus to the first button defined.
        // To overcome this, set a delegate to the IsEnabledChanged event of the buttons
        // The buttons will then change the focus as soon as they are available.
        private void focusButtons_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a button turning enabled takes focus; disabling leaves focus where it is.
            if ((bool)e.NewValue)
            {
                Button focusButton = (Button)sender;
                // Skips the call when focus is already there.
                if (!focusButton.IsKeyboardFocused)
                    focusButton.Focus();
            }
        }

        // Focus one of the buttons. 
        public void FocusEnabledButton()
        {
            // Delayed by 200 ms so bindings set by the new DataContext can enable buttons first;
            // order is Accept, Fill, Proof, Take, first enabled wins.
            Helper.InvokeDelayed(200, () =>
            {
                if (buttonAccept.IsEnabled)
                    buttonAccept.Focus();
                else if (buttonFill.IsEnabled)
                    buttonFill.Focus();
                else if (buttonProof.IsEnabled)
                    buttonProof.Focus();
                else if (buttonTake.IsEnabled)
                    buttonTake.Focus();
            });
        }
        #endregion

        /// <summary>
        /// Plays the sound file in the window's media element.
        /// </summary>
        public void Play(string file)
        {
            mediaElement.Source = new System.Uri(file);
            mediaElement.Stop();
            mediaElement.Play();
        }
    }
}
