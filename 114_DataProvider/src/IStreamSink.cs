/*
 * Connection contract set up with host, port, user, password, key or key file, cipher, mac,
 * compression, timeout, keep-alive and verifier. It is then connected, used for commands and port
 * forwards, and closed.
 */
namespace DataProvider
{
	internal interface IStreamSink
	{
		string Resolve(string name);
		void SetCompression(bool enabled);
		void SetPort(int port);
		/// <summary>
		/// AddForward takes the local port as int but the remote port as string.
		/// </summary>
		void AddForward(int port, string host, string remoteHost, string remotePort);
		void SetHost(string host);
		void SetLogger(ILogger logger);
		void SetUser(string user);
		/// <summary>
		/// The verifier is an IChecksum, whose Feed takes bytes and returns a bool.
		/// </summary>
		void SetVerifier(IChecksum verifier);
		void SetKey(byte[] key);
		void SetPassword(string password);
		void SetKeyFile(string path);
		void SetTimeout(int timeout);
		void SetCipher(string cipher);
		void SetMac(string mac);
		void SetKeepAlive(int interval);
		bool IsConnected();
		void SetAutoReconnect(bool enabled);
		void Connect();
		int GetLocalPort();
		void Disconnect();
		void Execute(string command);
		/// <summary>
		/// Connect has a timeout overload in addition to SetTimeout.
		/// </summary>
		void Connect(int timeout);
		void StartForwarding();
		void StopForwarding();
		int GetStatus();
		void Close();
		string GetBanner();
	}
}
