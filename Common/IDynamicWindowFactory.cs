/*
 * Declares a lookup that returns a dynamic window for a name.
 */
namespace Common {

	public interface IDynamicWindowFactory {
	
		IDynamicWindow GetWindow(string name);
	}
}
