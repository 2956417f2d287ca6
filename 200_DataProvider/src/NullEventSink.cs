/*
 * Empty IChunkSink: both callbacks accept their arguments and do nothing.
 */
namespace DataProvider {
	internal sealed class NullEventSink : IChunkSink {
		public void OnMessage(string message) {
		}

		public void OnEnvelope(byte[] data, string first, string second, string third, bool[] flags) {
		}
	}
}
