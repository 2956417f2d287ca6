/*
 * Gives a simple client API over a RemotingSession that is created for the given host and port.
 * Every setting, send and close call is forwarded to that session unchanged.
 */
namespace App.Records
{
	internal class ClientFacade
	{


		private ISession session;

		private string host;

		private int port;

		public ClientFacade(string host, int port)
		{
			this.host = host;
			this.port = port;

			session = new RemotingSession (host, port);
		}

		public void SetEnabled(bool enabled)
		{
			session.SetSocketFlag (enabled);
		}

		public void SetTimeout(int timeout)
		{
			session.SetSocketLimit (timeout);
		}

		public void AddOption(int option, string name, string value, string extra)
		{
			session.AddSocketOption (option, name, value, extra);
		}

		/// <summary>
		/// The name becomes the session's certificate path, which RemotingSession passes to
		/// CertificateValidator when a server certificate is checked.
		/// </summary>
		public void SetName(string name)
		{
			session.SetCertificatePath (name);
		}

		public void SetLogger(ConnectionOptions logger)
		{
			session.SetSessionLogger (logger);
		}

		/// <summary>
		/// The label prefixes every log entry; RemotingSession wraps it as "[Connection: label]"
		/// and ignores null.
		/// </summary>
		public void SetLogFile(string label)
		{
			session.SetConnectionLabel (label);
		}

		public void SetDataHandler(IDataHandler handler)
		{
			session.SetSessionDataHandler (handler);
		}

		public void Send(byte[] data)
		{
			session.SendData (data);
		}

		/// <summary>
		/// Charset, config, buffer size and password reach the socket's SetValue, SetText, SetCount
		/// and SetSecret, respectively.
		/// </summary>
		public void SetCharset(string charset)
		{
			session.SetSocketValue (charset);
		}

		public void SetConfig(string config)
		{
			session.SetSocketText (config);
		}

		public void SetBufferSize(int size)
		{
			session.SetSocketCount (size);
		}

		public void SetPassword(string password)
		{
			session.SetSocketSecret (password);
		}

		public void SetHost(string hostName)
		{
			session.SetSocketHost (hostName);
		}

		public void SetPort(int portNumber)
		{
			session.SetSocketPort (portNumber);
		}

		public bool IsReady()
		{
			bool ready = session.IsSocketReady ();
			return ready;
		}

		public void SetFlagOption(bool flag)
		{
			session.SetSocketBlocking (flag);
		}

		public void Close()
		{
			session.CloseSocket ();
		}
	}
}
