/*
 * Shows the wait cursor across the whole application from construction until Dispose, which puts
 * back whatever override was active before. Nested using blocks therefore unwind in order.
 */
namespace Common {
	using System;
	using System.Windows.Input;

	public class WaitCursor : IDisposable {
		
		private Cursor previousCursor;
		
		public WaitCursor() {
			
			this.previousCursor = Mouse.OverrideCursor;
			
			Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
		}

		public void Dispose() {
			
			Mouse.OverrideCursor = this.previousCursor;
		}
	}
}
