/*
 * Callbacks for pending-count queries on a buffer slice, received data and records, certificate
 * errors, handshake completion, retry and readiness.
 */
namespace QueryEngine {
	internal interface IBlockCodec {
		int ReadPendingCount(byte[] buffer, int offset, int count);
		void OnDataReceived(byte[] buffer, int offset, int count, int targetOffset, int targetCount);
		void OnRecordReceived(byte[] record);
		void OnError(QueryEngine.CertificateException error);
		void OnHandshakeComplete();
		void OnHelloRetry(bool retry);
		void OnReady();
	}
}
