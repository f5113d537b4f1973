using System;
using Castle.Windsor;
using Common;

namespace CardboxLearning {
    public class DynamicWindowFactory : IDynamicWindowFactory {
		IWindsorContainer container;

		/// <summary>
		/// The container is required, because every window is resolved through it.
		/// </summary>
		public DynamicWindowFactory(IWindsorContainer container) {
			if (container == null) {
				throw new ArgumentNullException("container");
			}
			this.container = container;
		}

        /// <summary>
        /// Get window wrapped in a DynamicWindowProxy.
        /// So you can call the window as is, without exchanging the concrete window implementation.
        /// </summary>
        /// <param name="name">window name</param>
        /// <returns>IDynamicWindow</returns>
		public IDynamicWindow GetWindow(string name) {
			// Throws if no IDynamicWindow is registered under the given name.
			return container.Resolve<IDynamicWindow>(name);
		}
	}
}
