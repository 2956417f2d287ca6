/*
 * Two channel classes that pass network traffic on to whichever owner object they were given.
 * RelayChannel forwards received packets, errors and completion to an owner that implements
 * IPacketSink. It reapplies QoS settings around flushes and answers the UseConnection, AcceptData
 * and DataToSend setting queries. MxResolver builds on it to send a DNS MX query to a name server
 * on port 53, taken from the system API or the registry at construction. Query then blocks the
 * caller under SyncRoot until a reply, an error or the timeout clears pendingId. HandleResponse
 * parses the reply, reports each MX record through NotifyResult and keeps the lowest-preference
 * exchange, and NotifyResult wakes the waiting Query.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Windows.Forms;

namespace ConnectionProperties
{
	class RelayChannel : ChannelBase3
	{
		private IPacketSink packetSink;

		internal RelayChannel(object owner, object settings) : base(settings)
		{
			// An owner that is not an IPacketSink leaves packetSink null, so HandleResponse,
			// ReportError and Finish then do nothing.
			if (owner is IPacketSink)
			{
				packetSink = (IPacketSink) owner;
			}
		}

		protected override string GetEmptyText()
		{
			string text = "";
			return text;
		}

		protected override void FlushOutbound()
		{
			base.FlushOutbound();
			// QoS is reapplied only when a traffic type or flags are set; outbound flushes pass
			// the socket as the second argument after the base flush, inbound ones as the first
			// argument before it.
			if (qosTrafficType != 0 || qosFlags != 0)
			{
				QosHelper.UpdateQos(null, socket, ref qosHandle, qosTrafficType, ref qosFlowId, qosFlags);
			}
		}

		protected override void FlushInbound()
		{
			if (qosTrafficType != 0 || qosFlags != 0)
			{
				QosHelper.UpdateQos(socket, null, ref qosHandle, qosTrafficType, ref qosFlowId, qosFlags);
			}
			base.FlushInbound();
		}

		protected internal override string ProcessQuery(SettingEntry entry)
		{
			string result;
			// Each of these keys acts as a getter when the entry carries only a name, returning
			// the value as text, and as a setter otherwise, returning an empty string.
			if (entry.MatchesKey("UseConnection"))
			{
				if (!entry.IsNameOnly())
				{
					SetUseConnection(entry.GetBool());
					result = "";
				}
				else
				{
					result = System.Convert.ToString(GetUseConnection());
				}
			}
			else if (entry.MatchesKey("AcceptData"))
			{
				if (!entry.IsNameOnly())
				{
					SetAcceptData(entry.GetBool());
					result = "";
				}
				else
				{
					result = System.Convert.ToString(GetAcceptData());
				}
			}
			else if (entry.MatchesKey("DataToSend") && !entry.IsNameOnly())
			{
				byte[] bytes = StringUtil.GetBytes((string) entry.GetValue());
				SendData(bytes);
				result = "";
			}
			else
			{
				result = base.ProcessQuery(entry);
			}
			return result;
		}

		public override void HandleResponse(byte[] data, string sourceAddress, int sourcePort)
		{
			// Packets and the finish callback are suppressed once PendingError is set, but errors
			// are still reported.
			if (packetSink != null && PendingError == null)
			{
				packetSink.OnPacket(data, sourceAddress, sourcePort);
			}
		}

		public override void ReportError(int code, string description)
		{
			if (packetSink != null)
			{
				packetSink.OnError(code, description);
			}
		}

		public override void Finish()
		{
			if (packetSink != null && PendingError == null)
			{
				packetSink.OnFinished();
			}
		}
	}

	class MxResolver : RelayChannel
	{
		private string mailServer = "";

		private string queryHost = "";

		/// <summary>
		/// ID for the next query; the increment in Query keeps it in 1..32767.
		/// </summary>
		protected internal int transactionId = 1;

		/// <summary>
		/// ID that Query is waiting for; 0 means no query is in progress.
		/// </summary>
		private int pendingId = 0;

		private string status = "";

		private IResolverSink resolverSink = null;

		public MxResolver(object owner, object settings)
			: base(owner, settings)
		{
			if (owner is IResolverSink)
			{
				resolverSink = (IResolverSink) owner;
			}
			Initialize();
		}

		public override void Reset()
		{
			Initialize();
		}

		private void Initialize()
		{
			mailServer = "";
			queryHost = "";
			transactionId = 1;
			pendingId = 0;
			status = "";
			try
			{
				SetPort(53);
				// Under Mono, or when the system API yields a server, the registry is not read;
				// otherwise the Tcpip parameters key is tried first, then the VxD MSTCP key.
				// PgpException is swallowed so construction still completes without a server.
				if (System.Type.GetType("Mono.Runtime") != null || LoadSystemNameServer())
				{
					return;
				}
				if (!LoadRegistryNameServer("SYSTEM\\CurrentControlSet\\Services\\Tcpip\\Parameters"))
				{
					LoadRegistryNameServer("System\\CurrentControlSet\\Services\\VxD\\MSTCP");
				}
			}
			catch (PgpException)
			{
			}
		}

		private bool LoadRegistryNameServer(string keyPath)
		{
			bool result;
			if (ConfigurableBase.IsWindowsPlatform())
			{
				string text = NativeDnsApi.ReadNameServer(keyPath);
				if (text.Length > 0)
				{
					char[] separators = new char[2]
					{
						' ',
						','
					};
					string[] array = text.Split(separators);
					SetServer(array[0]);
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool LoadSystemNameServer()
		{
			bool result;
			if (ConfigurableBase.IsWindowsPlatform())
			{
				string text = NativeDnsApi.GetNameServer();
				if (text != null)
				{
					SetServer(text);
					result = true;
				}
				else
				{
					result = false;
				}
			}
			else
			{
				result = false;
			}
			return result;
		}

		public void Query(string domain)
		{
			lock (SyncRoot)
			{
				// A null or empty domain cancels: it clears state and deactivates the channel,
				// which is how InterruptInternal stops a running query.
				if (domain == null || domain.Length == 0)
				{
					mailServer = "";
					status = "";
					pendingId = 0;
					try
					{
						SetActive(false);
					}
					catch (PgpException)
					{
					}
					return;
				}
				if (pendingId != 0)
				{
					throw new PgpException(530, "Busy performing current action.");
				}
				// pendingId is set only for a positive timeout; with zero, the wait loop below is
				// skipped and Query returns right after sending.
				if (TimeoutMs > 0)
				{
					pendingId = transactionId;
				}
			}
			mailServer = "";
			status = "";
			queryHost = domain;
			byte[] nameBytes = StringUtil.GetAsciiBytes(domain);
			int labelStart = domain.LastIndexOf('@') + 1;
			// 12 header bytes, labels taking name length + 1 bytes, a root zero and 4 type/class
			// bytes: for "example.com" (11 chars), 13 + 11 + 5 = 29.
			byte[] packet = new byte[13 + domain.Length - labelStart + 5];
			int position = 0;
			// Header: big-endian ID, flags 0x0100 (recursion desired), one question, and zero
			// answer, authority and additional counts.
			packet[position++] = (byte) (transactionId >> 8);
			packet[position++] = (byte) (transactionId & 255);
			packet[position++] = 1;
			packet[position++] = 0;
			packet[position++] = 0;
			packet[position++] = 1;
			packet[position++] = 0;
			packet[position++] = 0;
			packet[position++] = 0;
			packet[position++] = 0;
			packet[position++] = 0;
			packet[position++] = 0;
			int dot;
			do
			{
				// Each dot-separated label is written as a length byte followed by its bytes, so
				// "example.com" becomes 7 example 3 com.
				dot = domain.IndexOf('.', labelStart);
				int labelLength;
				if (dot == -1)
				{
					labelLength = domain.Length - labelStart;
				}
				else
				{
					labelLength = dot - labelStart;
				}
				packet[position++] = (byte) labelLength;
				IoUtil.CopyArray(nameBytes, labelStart, packet, position, labelLength);
				position += labelLength;
				labelStart = dot + 1;
			}
			while (dot != -1);
			// Root terminator, then QTYPE 15 (MX) and QCLASS 1 (IN), both big-endian.
			packet[position++] = 0;
			packet[position++] = 0;
			packet[position++] = 15;
			packet[position++] = 0;
			packet[position++] = 1;
			// The ID wraps within 15 bits and skips 0, because pendingId 0 means idle; for
			// example, 32767 becomes 32768 & 32767 = 0, then 1.
			transactionId++;
			transactionId &= 32767;
			if (transactionId == 0)
			{
				transactionId++;
			}
			try
			{
				long startTime = IoUtil.GetUnixMillis();
				if (!GetActive())
				{
					SetActive(true);
				}
				WriteRecord(packet);
				lock (SyncRoot)
				{
					while (GetActive() && pendingId != 0)
					{
						// The deadline is measured from startTime, so each wake-up recomputes the
						// time left and the total wait never exceeds TimeoutMs * TickScale ms.
						int remaining = (int) (startTime + TimeoutMs * TickScale - IoUtil.GetUnixMillis());
						if (remaining <= 0)
						{
							throw new PgpException(201, "Timeout.");
						}
						WaitMilliseconds(remaining);
					}
				}
			}
			finally
			{
				// Clearing pendingId in finally keeps a timeout or send failure from leaving the
				// resolver permanently busy.
				lock (SyncRoot)
				{
					pendingId = 0;
				}
			}
		}

		internal override void InterruptInternal()
		{
			Query(null);
		}

		public void SetPort(int port)
		{
			SetRemotePort(port);
		}

		public string LastError()
		{
			string result = GetLastError();
			return result;
		}

		public virtual void SetServer(string server)
		{
			SetRemoteHost(server);
		}

		public virtual string GetStatus()
		{
			string result = status;
			return result;
		}

		/// <summary>
		/// Appends the dot-joined labels of a possibly compressed name. A byte with either top bit
		/// set is a two-byte pointer whose low 14 bits give the next offset. Returns the position
		/// just after the first pointer, or after the terminating zero, or data.Length when the
		/// input runs out.
		/// </summary>
		private int ReadName(byte[] data, int offset, TextBuilder name)
		{
			int result;
			if (offset >= data.Length)
			{
				result = data.Length;
			}
			else
			{
				int nextOffset = 0;
				int jumps = 0;
				while (offset < data.Length && data[offset] != 0)
				{
					if ((data[offset] & 192) > 0)
					{
						// Counting jumps up to data.Length stops pointer loops that would
						// otherwise never end.
						if (offset + 1 >= data.Length || ++jumps > data.Length)
						{
							offset = data.Length;
							break;
						}
						if (nextOffset == 0)
						{
							nextOffset = offset + 2;
						}
						offset = (StringUtil.ReadInt(data, offset, 2) & 16383);
					}
					else
					{
						if (offset + 1 + data[offset] > data.Length)
						{
							offset = data.Length;
							break;
						}
						if (name.GetLength() > 0)
						{
							name.Append('.');
						}
						name.Append(StringUtil.GetString(data, offset + 1, data[offset]));
						offset += data[offset] + 1;
					}
				}
				// Example: "3 com 0" starting at 12 ends the loop at offset 16 and returns 17.
				result = ((nextOffset <= 0) ? Math.Min(offset + 1, data.Length) : nextOffset);
			}
			return result;
		}

		public override void HandleResponse(byte[] data, string sourceAddress, int sourcePort)
		{
			if (data.Length < 12)
			{
				return;
			}
			int id = StringUtil.ReadInt(data, 0, 2);
			// The ID is read from bytes 0-1 and RCODE from the low four bits of byte 3.
			int responseCode = data[3] & 15;
			int offset = 12;
			bool moreData = false;
			TextBuilder question = new TextBuilder();
			if (responseCode != 0)
			{
				switch (responseCode)
				{
					case 1:
						status = "Format error";
						break;
					case 2:
						status = "Server failure";
						break;
					case 3:
						status = "Name error";
						break;
					case 4:
						status = "Not implemented";
						break;
					case 5:
						status = "Refused";
						break;
					default:
						status = "Unknown Error";
						break;
				}
				// On an error reply, only the question name is read, and the raw RCODE is passed
				// as the status code.
				offset = ReadName(data, offset, question);
				NotifyResult(id, question.GetText(), "", 0, 0, responseCode, status, moreData);
			}
			else
			{
				int questionCount = StringUtil.ReadInt(data, 4, 2);
				int answerCount = StringUtil.ReadInt(data, 6, 2);
				if (answerCount == 0)
				{
					status = "No mail servers were found.";
					// Status code 100 marks "no servers"; the question section has not been read
					// at this point.
					NotifyResult(id, question.GetText(), "", 0, 0, 100, status, moreData);
				}
				else
				{
					int i;
					for (i = 0; i < questionCount; i++)
					{
						// Skips each question: its name plus 4 bytes of type and class.
						offset = ReadName(data, offset, question) + 4;
					}
					string bestServer = "";
					int bestPreference = 65535;
					bool found = false;
					lock (SyncRoot)
					{
					for (i = 0; i < answerCount; i++)
					{
						TextBuilder owner = new TextBuilder();
						offset = ReadName(data, offset, owner);
						// Each record needs 10 fixed bytes after its name (type, class, TTL,
						// RDLENGTH); a truncated reply stops parsing.
						if (offset + 10 > data.Length)
						{
							break;
						}
						int recordType = StringUtil.ReadInt(data, offset, 2);
						offset += 2;
						int recordClass = StringUtil.ReadInt(data, offset, 2);
						offset += 2;
						int timeToLive = StringUtil.ReadInt(data, offset, 4);
						offset += 4;
						int dataLength = StringUtil.ReadInt(data, offset, 2);
						offset += 2;
						if (offset + dataLength > data.Length)
						{
							break;
						}
						// Only IN-class MX records holding at least a preference are used, and
						// each one is reported. A strictly lower preference wins, so for
						// preferences 20 then 10 the second becomes mailServer, and ties keep the
						// first.
						if (recordType == 15 && recordClass == 1 && dataLength >= 2)
						{
							int preference = StringUtil.ReadInt(data, offset, 2);
							found = true;
							TextBuilder exchange = new TextBuilder();
							ReadName(data, offset + 2, exchange);
							if (preference < bestPreference)
							{
								bestPreference = preference;
								bestServer = exchange.GetText();
							}
							NotifyResult(id, question.GetText(), exchange.GetText(), preference, timeToLive, responseCode, "OK", moreData);
						}
						// Moving on by RDLENGTH, whatever the type, keeps offset aligned on the
						// next record.
						offset += dataLength;
					}
					mailServer = bestServer;
					status = found ? "OK" : "No mail servers were found.";
					if (!found)
					{
						NotifyResult(id, question.GetText(), "", 0, 0, 100, status, moreData);
					}
					}
				}
			}
		}

		public virtual int GetReplyCount()
		{
			int result = 0;
			return result;
		}

		public virtual void NotifyResult(int id, string domain, string server, int preference, int timeToLive, int statusCode, string description, bool moreData)
		{
			// Only a result carrying the awaited ID releases Query, but every result still reaches
			// resolverSink.
			if (id == pendingId)
			{
				pendingId = 0;
				SystemUtil.PulseAll(SyncRoot);
			}
			if (resolverSink != null)
			{
				resolverSink.OnResult(id, domain, server, preference, timeToLive, statusCode, description, moreData);
			}
		}

		public override void ReportError(int code, string description)
		{
			// Clearing pendingId and pulsing ends the Query wait loop at once.
			lock (SyncRoot)
			{
				pendingId = 0;
				SystemUtil.PulseAll(SyncRoot);
			}
			// The sink hears about the error after the waiting Query has been released.
			if (resolverSink != null)
			{
				resolverSink.OnResolveError(code, description);
			}
		}
	}
}
