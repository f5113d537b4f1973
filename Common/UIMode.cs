/*
 * Lists the interface modes, from Basic through Editing.
 */
namespace Common {

	public enum UIMode {
		
		Basic,
		Learning,
		Testing,
		Editing
	}
}
