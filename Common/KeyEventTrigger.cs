/*
 * An interaction trigger listens to KeyUp and fires its actions only when the released key equals
 * Key, which defaults to Escape.
 */
using System;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace Common
{
	public class KeyEventTrigger : EventTrigger
	{
		public KeyEventTrigger()
			: base("KeyUp")
		{
			Key = Key.Escape;
		}

		#region Public Properties

		public Key Key { private get; set; }

		#endregion Public Properties

		#region Protected Methods

		protected override void OnEvent(EventArgs eventArgs)
		{
			// Event args that are not key args become null here and are ignored.
			KeyEventArgs keyEventArgs = eventArgs as KeyEventArgs;

			if ( keyEventArgs != null &&
				keyEventArgs.Key == this.Key )
			{
				base.OnEvent(eventArgs);
			}
		}

		#endregion Protected Methods
	}
}
