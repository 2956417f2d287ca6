/*
 * Wraps an optional BufferTarget via BufferedSinkBase; the parameterless constructor passes null.
 */
namespace QueryEngine {
	internal class BufferedSink :BufferedSinkBase {
		public BufferedSink() :this((BufferTarget)null) {
		}

		public BufferedSink(BufferTarget target) :base(target) {
		}
	}

}
