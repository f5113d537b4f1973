/*
 * Registers the application's components with a Windsor container under fixed names, so other code
 * can resolve them either by interface or by name. Windows are wrapped in DynamicWindowProxy, and
 * each proxy is told which concrete window Type to create. Most view models and services use
 * Windsor's default singleton lifestyle, while most window proxies are transient.
 */
using System;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;
using Common;
using DataExchange;
using Microsoft.Win32;

namespace CardboxLearning
{
	public class CommonComponentsInstaller : IWindsorInstaller
	{
		public void Install(IWindsorContainer container, IConfigurationStore store)
		{
			// The existing settings object is handed to the container, so every ISettings consumer
			// shares that one instance.
			container.Register(Component.For<ISettings>()
                .Instance(Properties.Settings.Default)
					.Named("Settings"));

			container.Register(Component.For<ILearnSession>()
					.ImplementedBy<LearnSession>()
					.Named("LearnSession"));

			container.Register(Component.For<ILearningStateMachine>()
					.ImplementedBy<LearningStateMachine>()
					.Named("LearningStateMachine"));

			// Transient lifestyle gives each GetWindow call a fresh proxy rather than a shared
			// one.
			container.Register(Component.For<IDynamicWindow>()
                .ImplementedBy<DynamicWindowProxy>()
                    .DependsOn(Dependency.OnValue<Type>(typeof(CardDataExchangeWindow)))
                .LifestyleTransient()
					.Named("CardDataExchangeWindow"));

            container.Register(Component.For<IDynamicWindow>()
                .ImplementedBy<DynamicWindowProxy>()
                    .DependsOn(Dependency.OnValue<Type>(typeof(AboutWindow)))
                .LifestyleTransient()
					.Named("AboutWindow"));

            container.Register(Component.For<IDynamicWindow>()
                .ImplementedBy<DynamicWindowProxy>()
                    .DependsOn(Dependency.OnValue<Type>(typeof(OpenFileDialog)))
                .LifestyleTransient()
					.Named("OpenFileDialog"));

            container.Register(Component.For<IDynamicWindow>()
                .ImplementedBy<DynamicWindowProxy>()
                    .DependsOn(Dependency.OnValue<Type>(typeof(SaveFileDialog)))
                .LifestyleTransient()
					.Named("SaveFileDialog"));

			// The window's class name doubles as its registration name, e.g.
			// typeof(MathEditorWindow) is registered as "MathEditorWindow", which is the string
			// GetWindow must be given.
			foreach (var window in new[] { typeof(CommonSettingsWindow), typeof(TinyMceSettingsWindow), typeof(MathEditorWindow), typeof(MultimediaWindow) })
			{
				container.Register(Component.For<IDynamicWindow>()
					.ImplementedBy<DynamicWindowProxy>()
						.DependsOn(Dependency.OnValue<Type>(window))
					.LifestyleTransient()
						.Named(window.Name));
			}

			container.Register(Component.For<MathEditorViewModel>()
					.Named("MathEditorViewModel"));

			container.Register(Component.For<IDynamicWindowFactory>()
					.ImplementedBy<DynamicWindowFactory>()
					.Named("DynamicWindowFactory"));

			container.Register(Component.For<IDataExchangeFactory>()
					.ImplementedBy<DataExchangeFactory>()
					.Named("DataExchangeFactory"));

			// Without LifestyleTransient this proxy uses Windsor's default singleton lifestyle, so
			// every resolve of "SplashWindow" returns the same proxy.
			container.Register(Component.For<IDynamicWindow>()
                .ImplementedBy<DynamicWindowProxy>()
                    .DependsOn(Dependency.OnValue<Type>(typeof(SplashWindow)))
					.Named("SplashWindow"));

			container.Register(Component.For<INodeManager>()
					.ImplementedBy<NodeManager>()
					.Named("NodeManager"));

			// The constructor parameter named window is bound to the component registered as
			// "MainWindow" rather than resolved by type, since several IDynamicWindow components
			// exist.
			container.Register(Component.For<IMainViewModel>()
					.ImplementedBy<MainViewModel>()
                    .DependsOn(Dependency.OnComponent("window", "MainWindow"))
					.Named("MainViewModel"));

			// Likewise, SplashViewModel's window parameter is pinned to the SplashWindow proxy.
			container.Register(Component.For<ISplashViewModel>()
					.ImplementedBy<SplashViewModel>()
                    .DependsOn(Dependency.OnComponent("window", "SplashWindow"))
					.Named("SplashViewModel"));

			container.Register(Component.For<IDataExchangeViewModel>()
					.ImplementedBy<DataExchangeViewModel>()
					.Named("DataExchangeViewModel"));

			container.Register(Component.For<IAboutViewModel>()
					.ImplementedBy<AboutViewModel>()
					.Named("AboutViewModel"));

			container.Register(Component.For<ITreeViewModel>()
					.ImplementedBy<TreeViewModel>()
					.Named("TreeViewModel"));

			container.Register(Component.For<IRecordCardViewModel>()
					.ImplementedBy<RecordCardViewModel>()
					.Named("RecordCardViewModel"));

			container.Register(Component.For<IMultimediaViewModel>()
					.ImplementedBy<MultimediaViewModel>()
					.Named("MultimediaViewModel"));
		}
	}
}
