/*
 * Secure channel contract. Setters configure protocol, host name, ciphers, certificates,
 * validation, revocation, renegotiation, timeout, state and blocking, and data is read and written
 * as buffer ranges.
 */
namespace DataProvider
{
	internal interface ISecureChannel
	{
		bool IsConnected();
		int Read(byte[] buffer, int offset, int count);
		void Write(byte[] buffer, int offset, int count);
		/// <summary>
		/// This Write adds an int flags argument to the same buffer range.
		/// </summary>
		void Write(byte[] buffer, int offset, int count, int flags);
		/// <summary>
		/// Certificates come back as object, so callers cast them to the concrete type.
		/// </summary>
		object GetLocalCertificate();
		object GetRemoteCertificate();
		void SetProtocol(ProtocolVersion protocol);
		void SetHostName(string hostName);
		void SetCipherList(string ciphers);
		void SetRequireClientCertificate(bool required);
		void SetCertificate(Certificate certificate);
		void SetState(object state);
		void SetTimeout(int timeout);
		void SetValidator(CertificateValidator validator);
		void SetCheckRevocation(bool check);
		void SetAllowRenegotiation(bool allow);
		/// <summary>
		/// SetWriter accepts an IFileWriter.
		/// </summary>
		void SetWriter(IFileWriter writer);
		void Close();
		void SetBlocking(bool blocking);
	}
}
