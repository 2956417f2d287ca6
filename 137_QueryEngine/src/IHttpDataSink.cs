/*
 * Receives a slice of a character array.
 */
namespace QueryEngine {
	internal interface IHttpDataSink {
		void OnCharsReceived(char[] chars, int offset, int count);
	}

}
