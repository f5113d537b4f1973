using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Threading;
using Common;

namespace CardboxLearning
{
    /// <summary>
    /// Shows the splash window on a thread of its own while the program starts, listing the data
    /// exchange providers as they are resolved.
    /// </summary>
    public class SplashViewModel : ISplashViewModel
    {
        private readonly dynamic window;
        private Dispatcher dispatcher;

        public SplashViewModel(IDynamicWindow window)
        {
            if (window == null) throw new ArgumentNullException(nameof(window));
            this.window = window;
            Providers = new ObservableCollection<string>();

            using (var shown = new ManualResetEventSlim())
            {
                var thread = new Thread(() =>
                {
                    this.window.DataContext = this;
                    this.window.Show();
                    dispatcher = Dispatcher.CurrentDispatcher;
                    shown.Set();
                    // Runs until the window closes, which shuts its dispatcher down.
                    Dispatcher.Run();
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();
                shown.Wait();
            }
        }

        public ObservableCollection<string> Providers { get; private set; }

        public void AddProvider(string provider)
        {
            dispatcher.Invoke(() => Providers.Add(provider));
        }

        public void Dispose()
        {
            if (!dispatcher.HasShutdownStarted)
            {
                dispatcher.Invoke(() => window.Close());
            }
        }
    }
}
