/*
 * Declares a source that opens a stream for a numeric identifier.
 */
namespace Common {
	using System.IO;

	public interface IStreamProvider {

		Stream GetStream(int id);
	}
}
