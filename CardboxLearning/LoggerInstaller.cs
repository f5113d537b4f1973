/*
 * Adds Windsor's logging facility backed by log4net, so components with an ILogger property, such
 * as LoggingInterceptor, get a real logger injected.
 */
using Castle.Facilities.Logging;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Services.Logging.Log4netIntegration;
using Castle.Windsor;

namespace CardboxLearning {
	public class LoggerInstaller : IWindsorInstaller {
		public void Install(IWindsorContainer container, IConfigurationStore store) {
			container.AddFacility<LoggingFacility>(f => f.LogUsing<Log4netFactory>());
		}
	}
}
