/*
 * Bit flags for editor plugins; each plugin owns one bit, so values combine with bitwise OR.
 */
namespace Common {
	using System;

	[Flags]
	public enum Plugins {
	
		None = 0,
		CharMap = 1,
		Code = 2,
		ColorPicker = 4,
		ContextMenu = 8,
		Emoticons = 16,
		FullPage = 32,
		FullScreen = 64,
		Hr = 128,
		Image = 256,
		InsertDateTime = 512,
		Link = 1024,
		NonBreaking = 2048,
		Paste = 4096,
		Preview = 8192,
		Print = 16384,
		SearchReplace = 32768,
		Table = 65536,
		TextColor = 131072,
		VisualChars = 262144,
		/// <summary>
		/// -1 sets every bit, so All contains each plugin flag above.
		/// </summary>
		All = -1
	}
}
