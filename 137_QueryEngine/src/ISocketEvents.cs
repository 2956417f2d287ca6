namespace QueryEngine {
	/// <summary>
	/// Socket callbacks for connect, status, incoming data with an end-of-line flag, disconnect,
	/// errors, ready-to-send and TLS checks; the certificate check's accept array lets a handler
	/// answer.
	/// </summary>
	internal interface ISocketEvents {
		void OnConnected(int code, string description);
		void OnConnectionStatus(string eventName, int code, string description);
		void OnDataIn(byte[] text, bool endOfLine);
		void OnDisconnected(int code, string description);
		void OnError(int code, string description);
		void OnReadyToSend();
		void OnSslServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
		void OnSslStatus(string message);
	}

}
