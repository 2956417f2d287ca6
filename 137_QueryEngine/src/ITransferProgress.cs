/*
 * Reports errors and a 64-bit processed byte count with a percentage.
 */
namespace QueryEngine {
	internal interface ITransferProgress {
		void OnError(int code, string message);
		void OnProgress(long bytesProcessed, int percent);
	}

}
