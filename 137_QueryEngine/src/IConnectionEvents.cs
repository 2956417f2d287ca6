/*
 * Connection callbacks for certificate requests with a writable accept array, negotiated
 * name-value pairs, and peer parameters given as code, name, value and description arrays.
 */
namespace QueryEngine {
	internal interface IConnectionEvents {
		void OnCertificateRequest(string name, byte[] data, string subject, string issuer, string status, bool[] accept);
		void OnNegotiated(string name, string value);
		void OnPeerParameters(string name, string value, string status, int[] codes, string[] names, string[] values, string[] descriptions);
	}

}
