namespace Common {
	using System.Web;

	/// <summary>
	/// Content types of files, taken from their extension.
	/// </summary>
	public static class MimeTypes {

		public static string GetContentType(string file) {
			return MimeMapping.GetMimeMapping(file);
		}
	}
}
