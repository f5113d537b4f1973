/*
 * Lists the visual skins available for the math editor.
 */
namespace Common {

	public enum MathEditorSkin {
		Aguas,
		Black,
		Bootstrap,
		Gray,
		Metro
	}
}
