/*
 * Wraps a secure TCP client as a connection that forwards socket events and writes to an
 * IConnectionHost2, tagging every call with ServerName. It records TLS state in Secure, holds
 * pending data for later retrieval, and after a reconnect-mode change can swallow one
 * acknowledgement packet.
 */
using System;

namespace QueryRewriting
{
	internal class SocketConnection : SecureTcpClient, ICloneable, IBlockWriter
	{
		private IConnectionHost2 host = null;
		/// <summary>
		/// 16 while reconnect mode is set, otherwise 0. Any non-zero value makes NotifyDataReceived
		/// inspect the next packet.
		/// </summary>
		private int reconnectSkip = 0;
		protected internal bool Secure = false;
		protected internal string ServerName = null;
		private byte[] pendingData = CryptoSettings.a;

		internal SocketConnection(IConnectionHost2 srv, System.Net.Sockets.Socket s, object c, string id)
			: base(null, s, c)
		{
			this.host = srv;
			this.ServerName = id;
		}

		public void LogMessage(string val)
		{
			if (this.Transport.Al() != null)
			{
				this.Transport.Al().WriteName(val);
			}
		}

		public string GetPeerName()
		{
			if (this.Transport.Al() != null)
			{
				return ((TlsProtocolHandler)this.Transport.Al()).GetCipherFilter();
			}
			return "*";
		}

		public override void OnSslStatusChanged(bool value)
		{
			this.Secure = value;
		}

		public override bool IsAuthenticated()
		{
			return this.Secure;
		}

		public virtual void SendRecord(CmsContent record)
		{
			base.SendStream(record);
		}

		public string GetServerName()
		{
			return this.ServerName;
		}

		/// <summary>
		/// Returns the stored pending data; it starts as CryptoSettings.a until SetPendingData
		/// replaces it.
		/// </summary>
		public byte[] IsSslReady()
		{
			return this.pendingData;
		}

		public void SetPendingData(byte[] val)
		{
			this.pendingData = val;
		}

		public string GetLocalAddress()
		{
			return base.GetLocalHost();
		}

		public override void OnReconnectModeChanged()
		{
			this.reconnectSkip = (base.IsReconnectModeSet() ? 16 : 0);
		}

		public override void NotifyConnectionClosed(int index, string data)
		{
			this.host.D(this.ServerName, index, data);
		}

		public override void NotifyReadComplete()
		{
			this.host.BJ(this.ServerName);
		}

		public override void NotifyDataReceived(byte[] data, bool isBatch)
		{
			// Only the first packet after reconnect mode is set is examined. If its first four
			// bytes are 20, 0, 0, 12 it is dropped; either way the flag resets. When the flag is
			// set, data must hold at least four bytes.
			if ((this.reconnectSkip > 0) && (data[0] == 20) && (data[1] == 0) && (data[2] == 0) && (data[3] == 12))
			{
				this.reconnectSkip = 0;
				return;
			}
			this.reconnectSkip = 0;
			this.host.I(this.ServerName, data, isBatch);
		}

		public override void NotifyDisconnect(int code, string inType)
		{
			this.host.A(this.ServerName, code, inType);
		}

		public override void NotifyError(int queryTimeout, string dataSource)
		{
			this.host.b(this.ServerName, queryTimeout, dataSource);
		}

		public override void WriteBlock(byte[] body, string dataSource, string userName, string password, bool[] logonError)
		{
			this.host.v(this.ServerName, body, dataSource, userName, password, logonError);
		}

		public override void Open(string inType)
		{
			this.host.Tv(this.ServerName, inType);
		}

		public void WriteBlockEntry(string scope, byte[] ticket, string dataSource, string defaultType, string defaultDb, bool[] logonError)
		{
			// The scope argument is not forwarded.
			this.host.v(this.ServerName, ticket, dataSource, defaultType, defaultDb, logonError);
		}

		public void WritePairEntry(string name, string val)
		{
			// Only val is forwarded; name is ignored.
			this.host.Tv(this.ServerName, val);
		}

		public void WriteTable(string user, string host, string dataSource, int[] userflag, string[] policies, string[] passwordLastSet, string[] passwordExpired)
		{
			// The user argument is not forwarded.
			this.host.s(this.ServerName, host, dataSource, userflag, policies, passwordLastSet, passwordExpired);
		}

		public virtual object Clone()
		{
			// Always throws PgpException 702, so ICloneable callers never receive a copy.
			throw new PgpException(702, "Clone is not supported by Connection.");
		}
	}
}
