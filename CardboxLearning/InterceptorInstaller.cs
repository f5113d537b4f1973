/*
 * Registers LoggingInterceptor as an IInterceptor under the name "LoggingInterceptor", the name by
 * which components can attach it for call logging.
 */
using Castle.DynamicProxy;
using Castle.MicroKernel.Registration;
using Castle.MicroKernel.SubSystems.Configuration;
using Castle.Windsor;

namespace CardboxLearning {
	public class InterceptorInstaller : IWindsorInstaller {
		public void Install(IWindsorContainer container, IConfigurationStore store) {
			container.Register(Component.For<IInterceptor>()
					.ImplementedBy<LoggingInterceptor>()
					.Named("LoggingInterceptor"));
		}
	}
}
