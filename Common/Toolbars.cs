/*
 * Bit flags for toolbar groups; All is -1, setting every bit.
 */
namespace Common {
	using System;

	[Flags]
	public enum Toolbars {
		
		None = 0,
		Undo = 1,
		Formatting = 2,
		Fonts = 4,
		Justify = 8,
		Lists = 16,
		Objects = 32,
		All = -1
	}
}
