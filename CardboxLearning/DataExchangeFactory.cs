/*
 * Gives the data-exchange code every card data sink and source currently registered in the
 * container.
 */
using System;
using Castle.Windsor;
using DataExchange;

namespace CardboxLearning {
    public class DataExchangeFactory : IDataExchangeFactory {
		private IWindsorContainer container = null;

		public DataExchangeFactory(IWindsorContainer container) {
			if (container == null) {
				throw new ArgumentNullException("container");
			}

			this.container = container;
		}

		public ICardDataSink[] CardDataSinks {
			get {
				// ResolveAll builds a new array on each read; it is empty when nothing is
				// registered.
				return container.ResolveAll<ICardDataSink>();
			}
		}

		public ICardDataSource[] CardDataSources {
			get {
				return container.ResolveAll<ICardDataSource>();
			}
		}

	}
}
