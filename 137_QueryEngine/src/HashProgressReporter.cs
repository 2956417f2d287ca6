/*
 * Reports errors and a 64-bit processed byte count with a percentage.
 */
namespace QueryEngine {
	internal interface HashProgressReporter {
		void OnError(int code, string message);
		void OnProgress(long bytesProcessed, int percent);
	}

}
