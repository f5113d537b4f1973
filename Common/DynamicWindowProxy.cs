/*
 * Wraps a WPF Window or FileDialog subclass in a dynamic proxy whose instance is built lazily.
 * Create saves the current instance's DataContext into the shared expando state before replacing
 * the lazy, so CreateInternal hands it to the next window, which also becomes
 * Application.MainWindow if one is stored. A member call whose only argument is another proxy
 * records that proxy as owner, sets the real Owner where the type has one, and forwards the call
 * with no arguments.
 */
using System;
using System.Dynamic;
using Microsoft.Win32;
using System.Windows;

namespace Common
{
	public class DynamicWindowProxy : GenericProxy, IDynamicWindow
	{
		public DynamicWindowProxy(Type type)
			: base(type)
		{
			// Window and FileDialog themselves fail this test, so only types derived from them
			// pass.
			if ( !type.IsSubclassOf(typeof(Window)) &&
				 !type.IsSubclassOf(typeof(FileDialog)) )
			{
				throw new NotSupportedException("type");
			}

			expandoObject.DataContext = null;
			expandoObject.Owner = null;
			expandoObject.Application = null;
		}

		public override void Create()
		{
			if ( embeddedObject != null &&
				 embeddedObject.IsValueCreated == true )
			{
				expandoObject.DataContext = (embeddedObject.Value as dynamic).DataContext;
			}

			embeddedObject = new Lazy<object>(() => { return CreateInternal(); });
		}

		public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
		{
			if ( args.Length == 1 &&
				 args[0].GetType().IsSubclassOf(typeof(GenericProxy)) )
			{
				dynamic arg = args[0];

				expandoObject.Owner = arg;

				bool isWindow = type.GetProperty("Owner") != null;

				if ( isWindow )
				{
					(embeddedObject.Value as dynamic).Owner = arg.embeddedObject.Value;
				}

				return base.TryInvokeMember(binder, new object[] { }, out result);
			}

			return base.TryInvokeMember(binder, args, out result);
		}

		private object CreateInternal()
		{
			var window = Activator.CreateInstance(type);

			if ( expandoObject.Application != null &&
				 window is Window )
			{
				expandoObject.Application.MainWindow = (window as Window);
			}
			if ( expandoObject.DataContext != null &&
				 window is Window )
			{
				(window as Window).DataContext = expandoObject.DataContext;
			}

			return window;
		}
	}
}
