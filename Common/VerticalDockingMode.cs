/*
 * Vertical snap positions a window can take against the main window.
 */
namespace Common {
	
	internal enum VerticalDockingMode {
		
		None,
		TopOutside,
		TopInside,
		BottomInside,
		BottomOutside
	}
}
