/*
 * Declares a sealed marker class with no state and an empty constructor.
 */
namespace AmazonS3Metadata {
	internal sealed class EmptyMarker {
		public EmptyMarker() {
		}
	}
}
