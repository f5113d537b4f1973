/*
 * MathJax choices: none, a local copy, or a CDN.
 */
namespace Common {

	public enum MathJax {
		
		None,
		Local,
		CDN
	}
}
