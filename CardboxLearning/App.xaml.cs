/*
 * Starts the program on its saved settings and builds a Castle Windsor container on the chosen
 * learn package, which serves the rest of the run. OnStartup upgrades and checks the settings,
 * picks a database server that answers and applies the theme. It creates the main window proxy
 * before ConfigureContainer, because the container registers that very instance.
 * ConfigureContainer runs again whenever another learn package is opened: it disposes the old
 * container, so components must be resolved anew afterwards. OnExit finishes the session while the
 * container still lives, then releases the temporary files, the blob drive and the container.
 */
using System;
using System.Data.Linq;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Windows;
using Castle.Core.Logging;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Common;
using DataExchange;
using Database;
using WPF.Themes;

namespace CardboxLearning
{
    /// <summary>
    /// The program: it builds the container on the settings' learn package, shows the main window
    /// and serves resources, strings and themes to the other parts.
    /// </summary>
    public partial class App : Application, IApplication
    {
        /// <summary>
        /// Replaced on each ConfigureContainer; null only before the first one, which OnExit
        /// checks.
        /// </summary>
        private IWindsorContainer container;
        /// <summary>
        /// Created once in OnStartup and registered into every container as the named main window,
        /// so it survives the rebuilds.
        /// </summary>
        private DynamicWindowProxy mainWindow;
        /// <summary>
        /// The theme dictionary now merged, kept so the next ApplyTheme removes exactly it; null
        /// while Themes.None is in force.
        /// </summary>
        private ResourceDictionary theme;

        private static ISettings Settings => CardboxLearning.Properties.Settings.Default;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Upgrade runs only once per settings store: Migrated is set and saved right after, so
            // later starts skip it.
            if (!Settings.Migrated)
            {
                Settings.Upgrade();
                Settings.Migrated = true;
                Settings.Save();
            }
            Settings.Check();

            // With no saved provider, the primary server is tried first, then the secondary, each
            // with the five-second timeout in Answers. If neither answers, the primary is kept
            // anyway, so a later connect can still fail.
            if (string.IsNullOrEmpty(Settings.DatabaseProvider))
            {
                Settings.DatabaseProvider = new[] { Settings.PrimaryDatabaseProvider, Settings.SecondaryDatabaseProvider }.FirstOrDefault(Answers)
                                            ?? Settings.PrimaryDatabaseProvider;
            }
            if (string.IsNullOrEmpty(Settings.DatabaseFile))
            {
                Settings.DatabaseFile = Settings.DefaultDatabaseFile;
            }
            TempFileHelper.Default.UseDokanFs = Settings.UseDokanFs;
            // DynamicStyleRegister needs the application before ApplyTheme, which ends by renewing
            // styles through it.
            DynamicStyleRegister.Default.Application = this;
            ApplyTheme();

            // The main window outlives the containers: each learn package opened gives it a new
            // main view model. Created, it becomes the application's main window.
            mainWindow = new DynamicWindowProxy(typeof(MainWindow));
            ((dynamic)mainWindow).Application = this;
            ConfigureContainer();

            // The program ends when the main window closes, whatever other windows are still open.
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            ((dynamic)Resolve<IMainViewModel>().Window).Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (container != null)
            {
                // The session is finished before the container is disposed. The null check covers
                // an exit before any container was built.
                Resolve<ILearnSession>().FinishSession();
            }
            Settings.Save();
            TempFileHelper.Default.Dispose();
            // Unmounted before the container goes, because the mounted drive reads blobs through
            // the main view model.
            BlobFileSystem.Unmount();
            container?.Dispose();
            base.OnExit(e);
        }

        #region IApplication

        public string GetString(string key)
        {
            return Helper.GetString(this, key);
        }

        public string GetTextResource(string url)
        {
            // Disposing the reader also closes the resource stream.
            using (var reader = new StreamReader(GetResourceStream(url)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// url is the key of a resource that holds a pack URI.
        /// </summary>
        public Stream GetResourceStream(string url)
        {
            // The resource under key url must be a string. It becomes a relative or absolute URI
            // and is opened by Application.GetResourceStream. A missing key gives null, and the
            // Uri constructor throws.
            return GetResourceStream(new Uri((string)Resources[url], UriKind.RelativeOrAbsolute)).Stream;
        }

        /// <summary>
        /// Replaces the theme's dictionary among the merged dictionaries; None applies none.
        /// </summary>
        public void ApplyTheme(ResourceDictionary resources, Themes theme)
        {
            // Removing before adding keeps at most one theme dictionary merged, whichever theme is
            // chosen.
            if (this.theme != null)
            {
                resources.MergedDictionaries.Remove(this.theme);
                this.theme = null;
            }
            if (theme != Themes.None)
            {
                this.theme = ThemeManager.GetResourceDictionary(theme);
                resources.MergedDictionaries.Add(this.theme);
            }
            // Registered styles are renewed after every change, a switch to None included.
            DynamicStyleRegister.Default.RenewInApp();
        }

        public void ApplyTheme()
        {
            ApplyTheme(Resources, Settings.Theme);
        }

        public T Resolve<T>()
        {
            // container is null until ConfigureContainer first runs, so calling this earlier
            // fails.
            return container.Resolve<T>();
        }

        /// <summary>
        /// Builds the container on the current settings, replacing the previous one, and opens the
        /// learn package in Settings.DatabaseFile: a missing file is created, an existing one migrated.
        /// </summary>
        public void ConfigureContainer()
        {
            if (container != null)
            {
                // Disposing releases the components the old container tracked, such as the
                // previous data context.
                container.Dispose();
            }
            container = new WindsorContainer();
            // The container registers itself so that components can take it as a dependency.
            container.Register(Component.For<IWindsorContainer>().Instance(container));
            container.Install(new LoggerInstaller(), new InterceptorInstaller(), new CommonComponentsInstaller());
            LoggerFactory.Instance = container.Resolve<ILoggerFactory>();

            // Two data contexts are registered. The first, the default for IDatabaseDataContext,
            // is bound to the current connection string. The transient one gives a new instance on
            // each resolve and gets no connection string here.
            container.Register(
                Component.For<IApplication>().Instance(this),
                Component.For<IDynamicWindow>().Instance(mainWindow).Named("MainWindow"),
                Component.For<IDatabaseDataContext>().ImplementedBy<DatabaseDataContext>()
                    .DependsOn(Dependency.OnValue("connectionString", Settings.ConnectionString))
                    .Named("DatabaseDataContext"),
                Component.For<IDatabaseDataContext>().ImplementedBy<DatabaseDataContext>()
                    .LifestyleTransient()
                    .Named("DatabaseDataContextTransient"),
                Classes.FromAssemblyContaining<ICardDataSink>().BasedOn<ICardDataSink>().WithServiceBase().LifestyleTransient(),
                Classes.FromAssemblyContaining<ICardDataSource>().BasedOn<ICardDataSource>().WithServiceBase().LifestyleTransient(),
                Component.For<IDownloader>().ImplementedBy<LeoAudioDownloader>());

            // The splash is resolved first and disposed in finally, so it goes away whether
            // opening the package succeeds or throws.
            var splash = container.Resolve<ISplashViewModel>();
            try
            {
                var factory = container.Resolve<IDataExchangeFactory>();
                foreach (var provider in factory.CardDataSources.Cast<ICardData>().Concat(factory.CardDataSinks))
                {
                    splash.AddProvider(provider.Name);
                }

                var dataContext = container.Resolve<IDatabaseDataContext>();
                // DatabaseExists and CreateDatabase belong to the LINQ to SQL DataContext, so the
                // context must be one; the cast fails for any other implementation.
                var linqContext = (DataContext)dataContext;
                if (!linqContext.DatabaseExists())
                {
                    linqContext.CreateDatabase();
                    // After creation the connection is closed and set back to
                    // Settings.ConnectionString before the new package gets its cardboxes and root
                    // group.
                    linqContext.Connection.Close();
                    linqContext.Connection.ConnectionString = Settings.ConnectionString;
                    dataContext.FillCardboxes();
                    dataContext.AddRootGroup();
                }
                else
                {
                    // An existing package is migrated instead of filled, so its cardboxes and
                    // groups stay as they are.
                    dataContext.MigrateDb();
                }
                // RecordCard gets the same context through a static, which is therefore replaced
                // on every rebuild.
                RecordCard.DataContext = (DatabaseDataContext)dataContext;

                // The main view model is the stream provider, so the drive is remounted for each
                // package while the splash is still shown.
                BlobFileSystem.Apply(Settings, container.Resolve<IMainViewModel>());
            }
            finally
            {
                splash.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// True when the SQL Server instance answers.
        /// </summary>
        private static bool Answers(string provider)
        {
            try
            {
                // Uses integrated security and a five-second timeout. Any exception, not only a
                // timeout, counts as no answer.
                using (var connection = new SqlConnection(string.Format("Data Source={0};Integrated Security=True;Connect Timeout=5", provider)))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
