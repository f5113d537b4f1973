/*
 * Horizontal snap positions a window can take against the main window.
 */
namespace Common {
	
	internal enum HorizontalDockingMode {

		None,
		LeftOutside,
		LeftInside,
		RightInside,
		RightOutside
	}
}
