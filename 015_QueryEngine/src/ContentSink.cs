/*
 * Passes an IBatchWriter, or null by default, straight to SinkWriterBase.
 */
namespace QueryEngine {
	internal class ContentSink :SinkWriterBase {
		public ContentSink() :this((IBatchWriter)null) {
		}

		public ContentSink(IBatchWriter writer) :base(writer) {
		}
	}

}
