/*
 * Describes a tree node's parent, level, selection state and display flags.
 */
namespace Common {

	public interface IGroup {

		IGroup Parent2 { get; }
		int Level { get; }
		bool IsSelected { get; }
		bool HasSelectedChild { get; }
		bool ShowSiblings { get; }
		bool HasRecordCards { get; }
	}
}
