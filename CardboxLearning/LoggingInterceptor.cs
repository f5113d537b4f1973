/*
 * Wraps intercepted calls with debug messages on entry and exit, listing arguments and any
 * non-null return value, and logs then rethrows any exception the call raises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Castle.Core.Logging;
using Castle.DynamicProxy;

namespace CardboxLearning {
	public class LoggingInterceptor : IInterceptor {
		/// <summary>
		/// Defaults to a no-op logger so interception works even when no logger is injected.
		/// </summary>
		public ILogger Logger { set; get; } = NullLogger.Instance;

		public void Intercept(IInvocation invocation) {
			try {
				// The lambda overload builds the entry text only if debug logging is enabled.
				Logger.Debug(() => string.Format("=> {0}({1})", QualifiedName(invocation), Parameters(invocation)));

				invocation.Proceed();

				Logger.Debug(string.Format("<= {0}{1}", QualifiedName(invocation), Returns(invocation)));
			} catch (Exception e) {
				Logger.Error(string.Format("Exception thrown in {0}: ", QualifiedName(invocation)), e);
				throw;
			}
		}

		private string QualifiedName(IInvocation invocation) {
			return invocation.InvocationTarget.GetType().Name + "." + invocation.Method.Name;
		}

		private string Parameters(IInvocation invocation) {
			// E.g. arguments 5 and null render as "5", "<null>".
			IEnumerable<string> arguments = invocation.Arguments.Select(item => item != null ? "\"" + item.ToString() + "\"" : "\"<null>\"");
			return string.Join(", ", arguments);
		}

		private string Returns(IInvocation invocation) {
			if (invocation.ReturnValue == null)
				return "";

			return string.Format(", returns: \"{0}\"", invocation.ReturnValue);
		}
	}
}
