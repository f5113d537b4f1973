/*
 * Classifies multimedia content as document, image, audio or video.
 */
namespace Common {

	public enum MultimediaType {
		
		Document,
		Image,
		Audio,
		Video
	}
}
