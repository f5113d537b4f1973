/*
 * Three action values: Begin, End and Select.
 */
namespace Common {

	public enum VisibleAction {

		Begin,
		End,
		Select
	}
}
