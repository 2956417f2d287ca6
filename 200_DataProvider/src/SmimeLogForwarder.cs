/*
 * Forwards S/MIME log lines to an OFTP session with an "SMIME: " prefix.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace DataProvider
{
	internal sealed class SmimeLogForwarder : LogSinkBase
	{
		public SmimeLogForwarder(OftpSession2 session)
		{
			this.oftpSession2 = session;
			this.oftpSession = null;
		}

		/// <summary>
		/// Each constructor sets exactly one of the two session fields, so Log forwards to one
		/// session.
		/// </summary>
		public SmimeLogForwarder(OftpSession session)
		{
			this.oftpSession2 = null;
			this.oftpSession = session;
		}

		public void Log(int level, string message)
		{
			if (this.oftpSession2 != null)
			{
				this.oftpSession2.OnMessage(level, "SMIME: " + message);
			}
			if (this.oftpSession != null)
			{
				this.oftpSession.OnMessage(level, "SMIME: " + message);
			}
		}

		/// <summary>
		/// File reports are accepted but discarded; only log messages are forwarded.
		/// </summary>
		public void ReportFile(string name, string type, string description, string path)
		{
		}

		public void ReportFileData(string name, string type, string description, byte[] data)
		{
		}

		private OftpSession2 oftpSession2 = null;

		private OftpSession oftpSession = null;
	}
}
