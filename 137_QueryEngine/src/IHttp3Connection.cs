/*
 * Forwards a message string or a packet with certificate details and an accept array.
 */
namespace QueryEngine {
	internal interface IHttp3Connection {
		void ReportMessage(string message);
		void ForwardPacket(byte[] data, string subject, string issuer, string status, bool[] accept);
	}
}
