/*
 * Resolves mail-exchange (MX) records over DNS. RequestResolver adapts ResolverCore by passing
 * received data, errors and completion to a ResolverSink, and by handling a few configuration
 * keys. MxQueryResolver builds on it: it encodes a DNS MX query, sends it, and blocks the caller
 * on the monitor P until a matching reply or error arrives or the time limit passes. Replies come
 * back through ForwardData, which parses the answer records, keeps the lowest-preference host as
 * mailServer and reports each record through ReportResult; a matching ID there clears pendingId
 * and wakes the waiting query.
 */
using System;
using DataProvider;

namespace DataProvider
{
	internal class RequestResolver:ResolverCore
	{
		/// <summary>
		/// Stays null when the connection object is not a ResolverSink, and then every callback
		/// below is dropped.
		/// </summary>
		ResolverSink sink = null;
		
		internal RequestResolver(object oDataNetConn, object oParent) : base(oParent)
		{
			if (oDataNetConn is ResolverSink)
			{
				sink = (ResolverSink)oDataNetConn;
			}
		}
		
		protected override string GetEmptyText()
		{
			string retval = "";
			return retval;
		}
		
		/// <summary>
		/// QoS is applied only after the base flush has run, and only when fvh or fvi is nonzero.
		/// </summary>
		protected override void FlushReceiveBuffer()
		{
			base.FlushReceiveBuffer();
			if (fvh != 0 || fvi != 0)
			{
				QosHelper.ApplyQos(null, fvq, ref fvj, fvh, ref fvk, fvi);
			}
		}
		
		/// <summary>
		/// Here the order is reversed: QoS is applied before the base flush.
		/// </summary>
		protected override void FlushSendBuffer()
		{
			if (fvh != 0 || fvi != 0)
			{
				QosHelper.ApplyQos(fvq, null, ref fvj, fvh, ref fvk, fvi);
			}
			base.FlushSendBuffer();
		}

		/// <summary>
		/// For UseConnection and AcceptData, a bare key reads the current value as text and a key
		/// with a value sets it and returns an empty string. DataToSend is only taken with a value;
		/// a bare DataToSend falls through to the base handler.
		/// </summary>
		protected internal override string HandleRequest(ConfigEntry entry)
		{
			if (entry.KeyIs("UseConnection"))
			{
				if (! entry.IsBareKey())
				{
					r(entry.GetBoolean());
					return "";
				}
				else
				{
					return "" + qq();
				}
			}
			else if (entry.KeyIs("AcceptData"))
			{
				if (! entry.IsBareKey())
				{
					mh(entry.GetBoolean());
					return "";
				}
				else
				{
					return "" + qp();
				}
			}
			else if (entry.KeyIs("DataToSend") && ! entry.IsBareKey())
			{
				byte[] bytes = StringHelper.rS(entry.GetValue());
				m(bytes);
				return "";
			}
			else
			{
				return base.HandleRequest(entry);
			}
		}
		
		
		public override void ForwardData(byte[] data, string remoteHost, int remotePort)
		{
			// Data and completion are forwarded only while ekk is null, but errors are forwarded
			// regardless.
			if (sink != null && ekk == null)
			{
				sink.Y(data, remoteHost, remotePort);
			}
		}
		
		public override void ReportError(int code, string description)
		{
			if (sink != null)
			{
				sink.V(code, description);
			}
		}
		
		public override void NotifyComplete()
		{
			if (sink != null && ekk == null)
			{
				sink.q();
			}
		}
	}

	internal class MxQueryResolver:RequestResolver
	{
		private string queryName = "";
		private string mailServer = "";
		protected internal int QueryId = 1;
		private int pendingId = 0;
		private string resultText = "";
		QueryCallback callback = null;

		public MxQueryResolver(object oDataNetConn, object oParent) : base(oDataNetConn, oParent)
		{
			if (oDataNetConn is QueryCallback)
			{
				callback = (QueryCallback)oDataNetConn;
			}
			Init();
		}
		
		public override void Reset()
		{
			Init();
		}
		
		/// <summary>
		/// Any ArchiveException during setup is swallowed, so construction still succeeds without a
		/// server. Server discovery is skipped under the Mono runtime. Otherwise the system setting
		/// is tried first, then the Tcpip registry key, then the MSTCP key.
		/// </summary>
		private void Init()
		{
			queryName = "";
			mailServer = "";
			QueryId = 1;
			pendingId = 0;
			resultText = "";
            try
            {
                SetTimeout(53);
                if (System.Type.GetType("Mono.Runtime") == null && ! LoadSystemDns())
                {
                    if (!LoadRegistryDns("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters"))
                    {
                        LoadRegistryDns("System\\CurrentControlSet\\Services\\VxD\\MSTCP");
                    }
                }
            }
            catch (ArchiveException)
            {
            }
		}

		private bool LoadRegistryDns(string path)
		{
			if (ByteConstants.W())
			{
				// The registry value may hold several servers separated by spaces or commas; only
				// the first one is used.
				string s = DnsHelper.ReadDnsServer(path);
				if (s.Length > 0)
				{
					char[] c = {' ', ','};
					string[] arr = s.Split(c);
					SetServer(arr[0]);
					return true;
				}
			}
			return false;
		}

		private bool LoadSystemDns()
		{
			if (ByteConstants.W())
			{
				string s = DnsHelper.GetSystemDnsServer();
				if (s != null)
				{
					SetServer(s);
					return true;
				}
			}
			return false;
		}
		
		public void QueryMx(string address)
		{
			bool lockTaken = false;
			try
			{
				System.Threading.Monitor.Enter(P, ref lockTaken);
				// A null or empty address acts as a cancel: it clears all results and the pending
				// ID, and ignores any error from ZP(false).
				if (address == null || address.Length == 0)
				{
					mailServer = "";
					resultText = "";
					pendingId = 0;
					
					try
					{
						ZP(false);
					}
					catch (ArchiveException)
					{}
					return;
				}
			
				if (pendingId != 0)
				{
					throw new ArchiveException(530, "Busy performing current action.");
				}
			
				// pendingId is set only when ekr is positive; otherwise the wait loop below exits
				// at once and the method returns without waiting for a reply.
				if (ekr > 0)
				{
					pendingId = QueryId;
				}
			}
			finally
			{
				if (lockTaken)
				{
					System.Threading.Monitor.Exit(P);
				}
			}
			
			mailServer = "";
			resultText = "";
			
			this.queryName = address;
			byte[] baAddr = StringHelper.rZ(address);
			// When there is no '@', LastIndexOf gives -1, so n1 is 0 and the whole string is used
			// as the domain.
			int n1 = address.LastIndexOf('@') + 1;
			int n2;
			int dot;
			int n3;
			// The size is a 12-byte header, plus the name (its length plus one, for the label
			// bytes), plus 5 bytes for the root byte, type and class. For example, "mx.net" (6
			// chars) is encoded as 2 'mx' 3 'net' 0, which is 8 bytes, and the buffer is 24 bytes
			// in total.
			byte[] ba = new byte[13 + address.Length - n1 + 5];
			n3 = 0;
			ba[n3++] = ((byte) ((QueryId >> 8) & 255));
			ba[n3++] = ((byte) (QueryId & 255));
			// The flag bytes 0x01 0x00 set the recursion-desired bit, and the question count is 1.
			ba[n3++] = ((byte) 1);
			ba[n3++] = ((byte) 0);
			ba[n3++] = ((byte) 0);
			ba[n3++] = ((byte) 1);
			ba[n3++] = ((byte) 0);
			ba[n3++] = ((byte) 0);
			ba[n3++] = ((byte) 0);
			ba[n3++] = ((byte) 0);
			ba[n3++] = ((byte) 0);
			ba[n3++] = ((byte) 0);
			do
			{
				dot = address.IndexOf('.', n1);
				if (dot == -1)
				{
					n2 = address.Length - n1;
				}
				else
				{
					n2 = dot - n1;
				}
				ba[n3++] = (byte) (n2);
				IoUtil.CopyRange(baAddr, n1, ba, n3, n2);
				n3 += n2;
				n1 = dot + 1;
			}
			while (dot != -1);
			ba[n3++] = ((byte) 0);
			ba[n3++] = ((byte) 0);
			// Query type 15 (MX), class 1 (IN).
			ba[n3++] = ((byte) 15);
			ba[n3++] = ((byte) 0);
			ba[n3++] = ((byte) (1));
			
			// The ID already written into the packet is the old value. It wraps within 15 bits and
			// skips 0, so 32767 becomes 1, because pendingId 0 means idle.
			QueryId++;
			QueryId &= 32767;
			if (QueryId == 0)
			{
				QueryId++;
			}

			try
			{
				long n = IoUtil.UtcNowMillis();
				if (! bby())
				{
					ZP(true);
				}
				I(ba);
				
				bool lockTaken2 = false;
				try
				{
					System.Threading.Monitor.Enter(P, ref lockTaken2);
					while (bby() && pendingId != 0)
					{
						// The deadline is measured from just before the send, at ekr * eks
						// milliseconds.
						int remaining = (int)(n + ekr * eks - IoUtil.UtcNowMillis());
						if (remaining <= 0)
						{
							throw new ArchiveException(201, "Timeout.");
						}
						cO(remaining);
					}
				}
				finally
				{
					if (lockTaken2)
					{
						System.Threading.Monitor.Exit(P);
					}
				}
			}
			finally
			{
				// pendingId is cleared on every exit path, including a timeout, so the next query
				// is not rejected as busy.
				bool lockTaken2 = false;
				try
				{
					System.Threading.Monitor.Enter(P, ref lockTaken2);
					pendingId = 0;
				}
				finally
				{
					if (lockTaken2)
					{
						System.Threading.Monitor.Exit(P);
					}
				}
			}
		}
		
		internal override void CancelQuery()
		{
			QueryMx(null);
		}
		
		public void SetTimeout(int value)
		{
			mQ(value);
		}
		
		public string GetServerName()
		{
			string ret = qn();
			return ret;
		}
		
		public virtual void SetServer(string value)
		{
			mN(value);
		}
		
		public virtual string GetResultText()
		{
			string ret = resultText;
			return ret;
		}
		
		/// <summary>
		/// Returns the offset just past the name in the original record: two bytes past the first
		/// compression pointer if one was followed, or one byte past the zero terminator. Malformed
		/// input jumps to the end of the data.
		/// </summary>
		private int ReadName(byte[] data, int offset, TextBuilder2 name)
		{
			int n, n1;
			if (offset >= data.Length)
			{
				n1 = data.Length;
			}
			else
			{
				n = 0;
				int limit = offset;
				while (offset < data.Length && data[offset] != 0)
				{
					if ((data[offset] & 192) > 0)
					{
						if (offset + 2 > data.Length)
						{
							offset = data.Length;
							break;
						}
						if (n == 0)
						{
							n = offset + 2;
						}
						int target = StringHelper.ya(data, offset, 2) & 16383;
						// A pointer must point strictly before the previous jump point, which
						// stops pointer loops.
						if (target >= limit)
						{
							offset = data.Length;
							break;
						}
						offset = target;
						limit = target;
						continue;
					}
					if (offset + 1 + data[offset] > data.Length)
					{
						offset = data.Length;
						break;
					}
					if (name.I() > 0)
					{
						name.byu('.');
					}
					name.byu(StringHelper.yi(data, offset + 1, data[offset]));
					offset += data[offset] + 1;
				}
				n1 = n > 0 ? n : offset + 1;
			}
			return n1;
		}
		
		public override void ForwardData(byte[] data, string remoteHost, int remotePort)
		{
			TextBuilder2 ukn = new TextBuilder2();
			if (data.Length < 12)
			{
				return;
			}
			
			int n = StringHelper.ya(data, 0, 2);
			// The low four bits of byte 3 hold the response code. Any nonzero code is reported
			// with the question name and no host.
			int n7 = data[3] & 15;
			int n1 = 12;
			bool b = false;
			
			if (n7 != 0)
			{
				switch (n7)
				{
					case 1:  resultText = "Format error" ;break;
					case 2:  resultText = "Server failure" ;break;
					case 3:  resultText = "Name error" ;break;
					case 4:  resultText = "Not implemented" ;break;
					case 5:  resultText = "Refused" ;break;
					default:  resultText = "Unknown Error" ;break;
				}
				n1 = ReadName(data, 12, ukn);
                ReportResult(n, ukn.d(), "", 0, 0, n7, resultText, b);
				return;
			}
			int count = StringHelper.ya(data, 4, 2);
			int n2 = StringHelper.ya(data, 6, 2);
			int n3 = StringHelper.ya(data, 8, 2);
			int n4 = StringHelper.ya(data, 10, 2);
			if (n2 == 0)
			{
				resultText = "No mail servers were found.";
                ReportResult(n, ukn.d(), "", 0, 0, 100, resultText, b);
				return;
			}
			// Skips each question's name and its 4 bytes of type and class. The question names
			// build up in ukn.
			for (int i = 0; i < count; i++)
			{
				n1 = ReadName(data, n1, ukn) + 4;
			}
			string host = "";
			int n5 = 65535;
			bool found = false;
			lock (P)
			{
			for (int i = 0; i < n2; i++)
			{
				TextBuilder2 ukn2 = new TextBuilder2();
				n1 = ReadName(data, n1, ukn2);
				// A record header is 10 bytes: type, class, a 4-byte TTL and the data length.
				if (n1 + 10 > data.Length)
				{
					break;
				}
				int qType = StringHelper.ya(data, n1, 2);
				n1 += 2;
				int n8 = StringHelper.ya(data, n1, 2);
				n1 += 2;
				int n6 = StringHelper.ya(data, n1, 4);
				n1 += 4;
				int n9 = StringHelper.ya(data, n1, 2);
				n1 += 2;
				if (n1 + n9 > data.Length)
				{
					break;
				}
				// MX data starts with a 2-byte preference, followed by the exchange name. Each MX
				// record is reported, but only a strictly lower preference replaces host, so on a
				// tie the first record is kept.
				if (qType == 15 && n8 == 1 && n9 >= 2)
				{
					int test = StringHelper.ya(data, n1, 2);
					found = true;
					TextBuilder2 ukn3 = new TextBuilder2();
					ReadName(data, n1+2, ukn3);
					if (test < n5)
					{
						n5 = test;
						host = ukn3.d();
					}
                    ReportResult(n, ukn.d(), ukn3.d(), test, n6, n7, "OK", b);
				}
				n1 += n9;
			}
			mailServer = host;
			resultText = found ? "OK" : "No mail servers were found.";
			if (!found)
			{
				ReportResult(n, ukn.d(), "", 0, 0, 100, resultText, b);
			}
			}
		}
		
		public virtual int GetPreambleLength()
		{
			int ret = 0;
			return ret;
		}

        /// <summary>
        /// Result is 100 when no servers were found. Cached is false in every call made in this
        /// file.
        /// </summary>
        public virtual void ReportResult(int ID, string Name, string Host, int Priority, int TTL, int Result, string Info, bool Cached)
		{
			// Wakes the thread waiting in QueryMx once the reply that carries its ID is reported.
			if (ID == pendingId)
			{
			   pendingId = 0;
				SystemUtils.PulseAll(P);
			}
			if (callback != null)
			{
				callback.k(ID, Name, Host, Priority, TTL, Result, Info, Cached);
			}
		}
		
		/// <summary>
		/// Any error ends the wait, whatever the pending ID is.
		/// </summary>
		public override void ReportError(int code, string description)
		{
			lock (P)
			{
				pendingId = 0;
				SystemUtils.PulseAll(P);
			}
			if (callback != null)
			{
				callback.K(code, description);
			}
		}
	}
}
