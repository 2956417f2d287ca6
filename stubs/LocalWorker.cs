// Stand-in for the API server engine the window runs in its own process, which is not in this
// tree: Start takes the configured port on this machine (the plain port, or the TLS port when
// only TLS is on) as the server would, and fails as it would when the port is taken; Stop frees it.
using System;
using System.Net;
using System.Net.Sockets;

namespace ZalroRex
{
	internal sealed class LocalWorker : IConnectionStatus
	{
		TcpListener _listener;

		public event EventHandler<EventArgs> Started;

		public event EventHandler<EventArgs> Stopped;

		public bool IsRunning
		{
			get { return _listener != null; }
		}

		public bool Start()
		{
			if (_listener != null)
				return true;
			XmlConfig config = new XmlConfig();
			string port = config.GetValue("PlainPort");
			if (String.Equals(config.GetValue("UsePlain"), "false", StringComparison.InvariantCultureIgnoreCase))
				port = config.GetValue("SSLPort") ?? DefaultPorts.GetSslPort().ToString();
			TcpListener listener = new TcpListener(IPAddress.Loopback, port == null ? DefaultPorts.GetPlainPort() : int.Parse(port));
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				return false;
			}
			_listener = listener;
			if (Started != null)
				Started(this, EventArgs.Empty);
			return true;
		}

		public bool Stop()
		{
			if (_listener != null)
			{
				_listener.Stop();
				_listener = null;
			}
			if (Stopped != null)
				Stopped(this, EventArgs.Empty);
			return true;
		}
	}
}
