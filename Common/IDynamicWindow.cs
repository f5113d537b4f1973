namespace Common {

	/// <summary>
	/// A window or file dialog behind a DynamicWindowProxy; callers reach its members as dynamic.
	/// </summary>
	public interface IDynamicWindow {
	}
}
