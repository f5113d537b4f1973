/*
 * Describes a stored binary item with its content, extension, optional hash and type.
 */
namespace Common {
	using System.Data.Linq;

	public interface IBlob {

		Binary Content { get; set; }
		string Extension { get; set; }
		int? Hash { get; set; }
		int Id { get; set; }
		string Type { get; set; }
	}
}
