using System.Net.Sockets;

namespace QueryRewriting
{
	/// <summary>
	/// A connection accepted by the local listener.
	/// </summary>
	internal sealed class ClientConnection : SocketConnection
	{
		private bool readingBody = false;

		private TextBuilder2 bodyBuffer = new TextBuilder2();

		private int contentLength = 0;

		private TextBuilder2 headerBuffer = new TextBuilder2();

		private ConnectionListener listener = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="ClientConnection"/> class.
		/// </summary>
		/// <param name="instance">The instance parameter.</param>
		/// <param name="s">The s parameter.</param>
		/// <param name="param">The param parameter.</param>
		/// <param name="clientIP">The client IP parameter.</param>
		internal ClientConnection(ConnectionListener instance, Socket s, object param, string clientIP) : base(instance, s, param, clientIP)
		{
			this.listener = instance;
		}

		/// <summary>
		/// The receive data function.
		/// </summary>
		/// <param name="data">The data parameter.</param>
		/// <param name="end">The end parameter.</param>
		public void ProcessIncomingData(byte[] data, bool end)
		{
			// Once headers are done, every chunk is body data until the declared Content-Length is
			// reached.
			if (this.readingBody)
			{
				this.bodyBuffer.U(data);
				// The body is handed on only once the buffer holds at least Content-Length; with a
				// zero length nothing is ever sent.
				if (this.bodyBuffer.S() >= this.contentLength && this.contentLength > 0)
				{
					this.listener.SendResponse(this.ServerName, "/", this.bodyBuffer.b());
				}
			}
			else
			{
				this.headerBuffer.U(data);
				if (end)
				{
					if (this.headerBuffer.yJ("GET "))
					{
						// A GET line needs a space after the path; otherwise the line is dropped
						// and nothing is reported.
						if (this.headerBuffer.S() > 5 && this.headerBuffer.k(" ", 5) >= 0)
						{
							// Keeps the text from offset 4 up to the next space, so "GET /cb?x=1
							// HTTP/1.1" reports "/cb?x=1".
							this.headerBuffer.X(4, this.headerBuffer.yA(" "));
							this.listener.SendResponse(this.ServerName, this.headerBuffer.b(), "");
						}
						else
						{
							return;
						}
					}

					if (this.headerBuffer.yJ("Content-Length:"))
					{
						// Skips the 16 characters of "Content-Length: " before reading the number.
						this.headerBuffer.RL(16);
						this.contentLength = this.headerBuffer.l();
					}

					// An empty line after a nonzero Content-Length ends the headers and turns off
					// single-line mode so the body arrives as raw data.
					if (this.headerBuffer.S() == 0 && this.contentLength > 0)
					{
						this.readingBody = true;
						this.SetSingleLineMode(false);
					}

					this.headerBuffer.c();
				}
			}
		}
	}
}
