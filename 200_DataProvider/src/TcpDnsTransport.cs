/*
 * Moves DNS messages between a resolver and its transports, and parses resource records out of
 * replies. TcpDnsTransport frames each outgoing message with a two-byte big-endian length. It
 * rebuilds whole replies from arriving chunks before passing them to DnsResolver.ForwardData.
 * DnsPacketChannel buffers arriving bytes per host and port and pulls packets out once enough have
 * arrived. DnsHttpChannel builds an HTTP request in one of three styles and forwards the response
 * body as it is. DnsResourceRecord exposes one record at a time: SelectField picks a field, and
 * GetFieldData or FieldText render it as text, cached in a shared buffer until another index is
 * selected.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Net.Sockets;
using System.Collections;

namespace DataProvider {
	#pragma warning disable 1591
	
	/// <summary>
	/// Reassembles length-prefixed replies from a stream. The state below persists across
	/// OnDataReceived calls, so a header or body split over several chunks is still joined, and
	/// SendMessage clears it before each new request.
	/// </summary>
	sealed class TcpDnsTransport : ChannelInfo {

        private DnsResolver resolver;
        
		/// <summary>
		/// messageLength first collects the two header bytes, then counts down the body bytes still
		/// expected; headerBytesRead runs from 0 to 2.
		/// </summary>
		private int
		messageLength = 0,
		headerBytesRead = 0;
		/// <summary>
		/// Body bytes received so far for the current reply.
		/// </summary>
		private ByteBuffer pending = new ByteBuffer();
		
        public TcpDnsTransport(object owner, DnsResolver dnsResolver)
			: base(null,owner) {
            this.resolver = dnsResolver;
		}

        /// <summary>
        /// Clears leftover reply state so the next chunk is read as a fresh header. It then
        /// prefixes the message with its length as two bytes, high byte first, and hands the result
        /// to vw. A 300-byte message gets the prefix 0x01 0x2C; lengths above 65535 keep only their
        /// low 16 bits.
        /// </summary>
        public void SendMessage(byte[] message) {
			this.messageLength = 0;
			headerBytesRead = 0;
			pending = new ByteBuffer();
			ByteBuffer buffer = new ByteBuffer();
			buffer.AppendByte((byte) (message.Length >> 8 & 0xff));
			buffer.AppendByte((byte) (message.Length & 0xff));
			buffer.Append(message);
			vw(buffer.ToArray());
		}
		
		public override void OnInformation(int code, string description) { }

		public override void OnMessageText(string text) { }

		public override void OnResponseData(byte[] data, string first, string second, string third, bool[] flags) { }

		/// <summary>
		/// Consumes up to two header bytes first, then appends the rest of the chunk to pending.
		/// Example: header 0x01 0x2C gives 300; a chunk of 2 + 100 bytes leaves messageLength at
		/// 200, and a following 200-byte chunk brings it to 0. At that point the 300 bytes go to
		/// ForwardData with the current Su() and Nz() values.
		/// </summary>
		public override void OnDataReceived(byte[] data, bool last) {
			int offset = 0;
			while (headerBytesRead < 2 && offset < data.Length) {
				headerBytesRead++;
				// The first header byte is shifted by 8 and the second by 0, so the length is read
				// big-endian.
				messageLength |= (0xff & data[offset]) << (8 * (2 - headerBytesRead));
				offset++;
			}
			
			// A chunk holding only header bytes stops here and waits for the body.
			if (headerBytesRead == 2 && offset < data.Length) {
				// Drops the header bytes already consumed so only body bytes are appended.
				if (offset > 0) {
					byte[] rest = new byte[data.Length - offset];
					SystemUtils.CopyBytes(data, offset, rest, 0, rest.Length);
					data = rest;
				}
				pending.Append(data);
				messageLength -= data.Length;
				// Until the countdown reaches zero or below, the chunk is only buffered.
				if (messageLength > 0) {
					return;
				}
				data = pending.ToArray();
				// The buffer is replaced before forwarding so the next message starts empty.
				pending = new ByteBuffer();
				this.resolver.ForwardData(data, Su(), Nz());
				if (messageLength <= 0) {
					// ArchiveException from yZ is swallowed so it does not leave the data
					// callback.
					try { yZ(false, false); } catch (ArchiveException) { }
				}
			}
		}

		public override void OnWarning(int code, string description) { }

		/// <summary>
		/// Failures go straight to the resolver; the other notifications are ignored.
		/// </summary>
		public override void OnFailure(int code, string description) {
            this.resolver.ReportError(code, description);
		}

		public override void OnClosed() {
			//nothing to do
		}
	}

    /// <summary>
    /// Sends queries through the base channel and rebuilds reply packets from arriving bytes,
    /// buffered per remote host and port. The listener, when the owner implements
    /// IDnsResponseListener, receives failures, message text and response data.
    /// </summary>
    sealed class DnsPacketChannel : ChannelInfo, IDnsChannel {
		
		private DnsResolver
		resolver = null; // Construction parameters.
		
		private IDnsResponseListener
		listener = null; // Reference to the connection that instantiated this instance.

		/// <summary>
		/// Maps "host:port" keys to the bytes received from that endpoint that have not yet formed
		/// a whole packet.
		/// </summary>
		private System.Collections.Hashtable
		frames = new System.Collections.Hashtable();

		private bool
		active = false; // Connection is started?
		
        /// <summary>
        /// The listener stays null when owner does not implement IDnsResponseListener, and the
        /// notification handlers then do nothing.
        /// </summary>
        public DnsPacketChannel(object owner, object parent, DnsResolver dnsResolver)
			: base(null,parent) {
			resolver = dnsResolver;
			if (owner is IDnsResponseListener) {
				listener = (IDnsResponseListener) owner;
			}			
			if (resolver.GetServerName() == 2) {
				St(true);
            }
		}

		public bool IsActive() {
			bool result = active;
			return result;
		}

		/// <summary>
		/// Activating twice throws error 104, while deactivating may be repeated. Each call applies
		/// resolver.fw() through cL and empties frames, so partial replies from an earlier session
		/// are dropped.
		/// </summary>
		public void SetActive(bool value) {
			if (IsActive() && value) {
				throw new ArchiveException(104, "Control is already Active.");
			}
			cL(resolver.fw());
			active = value; // Save new state.
			frames = new System.Collections.Hashtable(); // Clear frames.
		}

        /// <summary>
        /// Null or empty queries are ignored. The query is combined with a prefix built from its
        /// length, and the write length grows by 2 to match. When Sb() holds, the connection is
        /// rebuilt only if Su() and Nz() differ from the resolver's host and port. When Sb() is
        /// false, the values from qi and qg are set before the endpoint and a connection is made.
        /// </summary>
        public void SendQuery(byte[] query) {
            if (query == null || query.Length == 0) {
                return;
            }
            int length = query.Length;
			string host = resolver.qn();
			int port = resolver.qy();
            byte[] prefix = StringHelper.sb(length, 2);
            query = StringHelper.sV(prefix, query);
			length += 2;
			cO(0);
			if (Sb()) {
				if (!(Su().Equals(host) && Nz() == port)) {
					SetConnected(false);
					fD(host);
					vf(port);
					SetConnected(true);
				}
			}
			else {
				fb(resolver.qi());
				fe(resolver.qg());
                fD(host);
				vf(port);
				SetConnected(true);
			}
			// Write the data to the end point.
			VZ(query, 0, length);
		}

		/// <summary>
		/// Calls fR with cL set to 60, then restores cL to resolver.fw(), so the 60 applies only
		/// while the connection state changes.
		/// </summary>
		private void SetConnected(bool value) {
			cL(60);
			fR(value);
			cL(resolver.fw());
		}

		/// <summary>
		/// Appends the chunk to the endpoint's buffer. Once the buffer holds the two leading length
		/// bytes plus that many more, it copies the packet from index 2 on, forwards it and removes
		/// length + 2 bytes from the front. Example: 52 buffered bytes with a length of 50 forward
		/// 50 bytes and leave the buffer empty. At most one packet is forwarded per call; any
		/// surplus waits for the next chunk.
		/// </summary>
		private void AppendFrame(byte[] data, string host, int port) {
			string key = host + ":" + port;
			ByteBuffer frame = null;
			if (!frames.ContainsKey(key)) {
				frame = new ByteBuffer();
				SystemUtils.SyncSet(frames, key, frame);
			}
			else {
				frame = (ByteBuffer) SystemUtils.SyncGet(frames, key);
			}
			frame.Append(data);
			int frameLength = StringHelper.ya(frame.ToArray(), 0, 2);
			if (frame.Length() - 2 >= frameLength) {
				byte[] packet = new byte[frameLength];
				Array.Copy(frame.ToArray(), 2, packet, 0, frameLength);
                resolver.ForwardData(packet, host, port);
				frame.RemoveRange(0, frameLength + 2);
				try { yZ(false, false); } catch (ArchiveException) { }
			}
		}

		/// <summary>
		/// Chunks are keyed by the current Su() and Nz() values, so bytes from different endpoints
		/// never mix.
		/// </summary>
		public override void OnDataReceived(byte[] data, bool last) {
			AppendFrame(data, Su(), Nz());
		}

		public override void OnFailure(int code, string description) {
			if (listener != null) {
				listener.tD(code, description);
			}
		}

		public override void OnMessageText(string text) {
			if (listener != null) {
				listener.Qa(NE(), Nz(), text);
			}
		}

		public override void OnResponseData(byte[] data, string first, string second, string third, bool[] flags) {
			if (listener != null) {
				listener.L(Su(), Nz(), data, first, second, third, flags);
			}
		}

		/// <summary>
		/// Thin wrappers that expose the base operations r, fX and fy through IDnsChannel.
		/// </summary>
		public void ResetTransport() {
			base.r();
		}

		public void AbortTransport() {
			base.fX();
		}

		public void CloseTransport() {
			base.fy();
		}
	}

    /// <summary>
    /// Carries queries over HTTP through DnsHttpTransportBase. St(true) is set before anything
    /// else, and each SendQuery ends by forwarding the body returned by Np() to the resolver.
    /// </summary>
    sealed class DnsHttpChannel : DnsHttpTransportBase, IDnsChannel {

        private DnsResolver
		resolver = null; // Construction parameters.
		
		private IDnsResponseListener
		listener = null; // Reference to the connection that instantiated this instance.

		private System.Collections.Hashtable
		frames = new System.Collections.Hashtable();

		private bool
		active = false; // Connection is started?
		
        public DnsHttpChannel(object owner, object parent, DnsResolver dnsResolver)
			: base(null,parent) {
			St(true);
			resolver = dnsResolver;
			if (owner is IDnsResponseListener) {
				listener = (IDnsResponseListener) owner;
			}
		}

		public bool IsActive() {
			bool result = active;
			return result;
		}

		/// <summary>
		/// Same rules as in DnsPacketChannel: a second activation throws 104, and every call
		/// empties frames.
		/// </summary>
		public void SetActive(bool value) {
            if (IsActive() && value) {
                throw new ArchiveException(104, "Control is already Active.");
            }
            cL(resolver.fw());
            active = value; // Save new state.
			frames = new System.Collections.Hashtable();  // Clear frames.
		}

        /// <summary>
        /// The request style comes from GetDohMethod: 0 sets the server address, the body and both
        /// content headers; 1 carries the query in the URL after ?dns=; 2 asks by domain name and
        /// query type. Any other value skips all three branches, yet AppendResponse still runs with
        /// whatever Np() returns.
        /// </summary>
        public void SendQuery(byte[] query) {
            if (query == null || query.Length == 0) {
                return;
            }
            int length = query.Length;
            if(resolver.GetDohMethod() == 0) { // Post
				pq(resolver.GetServerAddress());
				E(query, 0, length);
				fZ("application/dns-message"); // Content-Type
				pf("application/dns-message");
				GY(0x02);
			}
			else if(resolver.GetDohMethod() == 1) { // Get
				// For GET, rw turns the query bytes into text, and the whole URL passes through OT
				// with '=' before pq.
				this.pq(StringHelper.OT(resolver.GetServerAddress() + "?dns=" + StringHelper.rw(query), new char[] {'='}));				
				this.pf("application/dns-message"); // Accept
				GY(0x01);
			}
			else if(resolver.GetDohMethod() == 2) { // Json
				// The JSON form sends no body and is built only from GetDomainName and
				// GetQueryType, so the query bytes are not used.
				string
				url = (resolver.GetServerAddress() + "?" + "name=" + resolver.GetDomainName() + "&ct=application/dns-json&do=false&cd=1&type=" + resolver.GetQueryType());
				pq(url);
				GY(0x01);
			}
			AppendResponse(Np(), Su(), Nz());
		}
		
		/// <summary>
		/// Appends the response to the endpoint's buffer, forwards the whole buffer, then clears
		/// it. Each response is therefore forwarded once in full, with no length parsing.
		/// </summary>
		private void AppendResponse(byte[] data, string host, int port) {
			string key = host + ":" + port;
			ByteBuffer frame = null;
			if (!frames.ContainsKey(key)) {
				frame = new ByteBuffer();
				SystemUtils.SyncSet(frames, key, frame);
			}
			else {
				frame = (ByteBuffer) SystemUtils.SyncGet(frames, key);
			}
			frame.Append(data);
            resolver.ForwardData(frame.ToArray(), host, port);
			try { yZ(false, false); } catch (ArchiveException) { }
			frame.ResetCapacity();
		}

		public override void OnFailure(int code, string description) {
			if (listener != null) {
				listener.tD(code, description);
			}
		}

		public override void OnMessageText(string text) {
			if (listener != null) {
				listener.Qa(Su(), Nz(), text);
			}
		}

		public override void OnResponseData(byte[] data, string first, string second, string third, bool[] flags) {
			if (listener != null) {
				listener.L(Su(), Nz(), data, first, second, third, flags);
			}
		}

		public void ResetTransport() {
			base.r();
		}

		public void AbortTransport() {
			base.fX();
		}

		public void CloseTransport() {
			base.fy();
		}
	}
	
	/// <summary>
	/// Describes one record type: its name and the ordered names of its fields, with FieldCount set
	/// from the length of the array passed in.
	/// </summary>
	sealed class DnsRecordType {
		
		public string
		TypeName = "";
		
		public int
		FieldCount = 0;
		
		public string[]
		FieldNames = new string[] { };
		
		internal DnsRecordType(string name, string[] fields) {
			TypeName = name;
			this.FieldCount = fields.Length;
			FieldNames = fields;
		}
	}

	/// <summary>
	/// Holds one resource record in one of three forms and renders a selected field as text. The
	/// wire form keeps the packet and the offset of the record data, so names can follow
	/// compression pointers into earlier parts of the packet. The text form keeps a space-separated
	/// field string, and the list form keeps ready values.
	/// </summary>
	sealed class DnsResourceRecord : BaseComponent {
		
		/// <summary>
		/// Indexed directly by type code. Codes not filled in stay null, which makes IsKnownType
		/// false, FieldCount 0 and TypeName empty.
		/// </summary>
		private static DnsRecordType[] recordTypes = new DnsRecordType[256];

		static DnsResourceRecord() {
			for (int i = 0; i < 256; i++) {
				recordTypes[i] = null;
			}
			recordTypes[1] = new DnsRecordType("A", new string[] { "ADDRESS" });
			recordTypes[2] = new DnsRecordType("NS", new string[] { "DNAME" });
			recordTypes[3] = new DnsRecordType("MD", new string[] { "MADNAME" });
			recordTypes[4] = new DnsRecordType("MF", new string[] { "MADNAME" });
			recordTypes[5] = new DnsRecordType("CNAME", new string[] { "CNAME" });
			recordTypes[6] = new DnsRecordType("SOA", new string[] { "MNAME", "RNAME", "SERIAL", "REFRESH", "RETRY", "EXPIRE", "MINIMUM" });
			recordTypes[7] = new DnsRecordType("MB", new string[] { "MADNAME" });
			recordTypes[8] = new DnsRecordType("MG", new string[] { "MGMNAME" });
			recordTypes[9] = new DnsRecordType("MR", new string[] { "NEWNAME" });
			recordTypes[10] = new DnsRecordType("NULL", new string[] { });
			recordTypes[11] = new DnsRecordType("WKS", new string[] { "ADDRESS", "PROTOCOL", "SERVICEMAP" }); //Variable fields (ip, protocol, bit-mapped service list).
			recordTypes[12] = new DnsRecordType("PTR", new string[] { "PTRDNAME" });
			recordTypes[13] = new DnsRecordType("HINFO", new string[] { "CPU", "OS" });
			recordTypes[14] = new DnsRecordType("MINFO", new string[] { "RMAILBX", "EMAILBX" });
			recordTypes[15] = new DnsRecordType("MX", new string[] { "PREFERENCE", "EXCHANGE" });
			recordTypes[16] = new DnsRecordType("TXT", new string[] { "TXT" });
			recordTypes[17] = new DnsRecordType("RP", new string[] { "MBOXDNAME", "TXTDNAME" });
			recordTypes[18] = new DnsRecordType("AFSDB", new string[] { "SUBTYPE", "HOSTNAME" });
			recordTypes[19] = new DnsRecordType("X25", new string[] { "PSDNADDRESS" });
			recordTypes[20] = new DnsRecordType("ISDN", new string[] { "ISDNADDRESS" });
			recordTypes[21] = new DnsRecordType("RT", new string[] { "PREFERENCE", "INTERMEDIATE" });
			recordTypes[28] = new DnsRecordType("AAAA", new string[] { "ADDRESS" });
			recordTypes[33] = new DnsRecordType("SRV", new string[] { "PRIORITY", "WEIGHT", "PORT", "TARGET" });
			recordTypes[35] = new DnsRecordType("NAPTR", new string[] { "ORDER", "PRIORITY", "FLAGS", "SERVICES", "REGEXP", "REPLACEMENT" });
			recordTypes[37] = new DnsRecordType("CERT", new string[] { "TYPE", "KEYTAG", "ALGORITHM", "CERTIFICATE" });
			recordTypes[38] = new DnsRecordType("A6", new string[] { "PREFIX_LEN", "ADDRESS_SUFFIX", "PREFIX_NAME" });
			recordTypes[39] = new DnsRecordType("DNAME", new string[] { "DNAME" });
		}
		
		/// <summary>
		/// Starts at -1, so SelectField must be called before FieldName or FieldText.
		/// </summary>
		private int
		fieldIndex = -1;
		
		private byte[]
		data = null; // Data.
		
		/// <summary>
		/// Offset of the record data inside data, where the first field begins.
		/// </summary>
		private int
		start = 0; //Start;
		
		private string
		domainName = ""; // Dname.
		
		private int
		recordClass = 0;
		
		private int
		recordType = 0; //Rtype;
		
		private int
		dataLength = 0; // Rdlength;
		
		private System.Collections.ArrayList
		fieldValues = new System.Collections.ArrayList();
		
		/// <summary>
		/// textName, textType, textClass and textFields are set only by the text constructor and
		/// are read whenever data is null.
		/// </summary>
		private string
		textName = null;
		
		private int
		textType = 0;
		
		private int
		textClass = 0;
		
		private string
		textFields = null;
		
		private ByteBuffer
		fieldBuffer = new ByteBuffer(); // Fields.
		
		public DnsResourceRecord() {
		}

		/// <summary>
		/// Nothing is parsed here; fields are decoded only when requested.
		/// </summary>
		public DnsResourceRecord(byte[] packet, int offset, int length, string name, int classValue, int typeValue) {
			data = packet;
			this.start = offset; //Start;
			domainName = name; // Dname;
			this.recordClass = classValue;
			this.recordType = typeValue; //Rtype;
			dataLength = length; // Rdlength;
		}

		/// <summary>
		/// fields holds the field values separated by single spaces, as split later by
		/// GetFieldData.
		/// </summary>
		public DnsResourceRecord(string name, int typeValue, int classValue, string fields) {
			textName = name;
			textType = typeValue;
			textClass = classValue;
			textFields = fields;
		}

		public DnsResourceRecord(System.Collections.ArrayList values, int length, string name, int classValue, int typeValue) {
			fieldValues = values;
			domainName = name; // Dname;
			this.recordClass = classValue;
			this.recordType = typeValue; //Rtype;
			dataLength = length; // Rdlength;
		}

		/// <summary>
		/// The choice between forms depends only on whether data is null.
		/// </summary>
		public string Name() {
			string result = data == null ? textName : domainName;
			return result;
		}

		private bool IsKnownType() {
			bool result = this.RecordType() > 0 &&
			this.RecordType() < 256 &&
			recordTypes[this.RecordType()] != null;
			return result;
		}

		public int FieldCount() {
			int result = IsKnownType() ? recordTypes[this.RecordType()].FieldCount : 0;
			return result;
		}

		/// <summary>
		/// Throws 221 unless 0 &lt;= index &lt; FieldCount. A new index empties fieldBuffer so the
		/// field is rendered again; the same index keeps the cached text.
		/// </summary>
		public void SelectField(int index) {
			if (index < 0 ||
			index >= this.FieldCount()) {
				throw new ArchiveException(221, "Field index out of range.");
			}
			if (fieldIndex != index) {
				fieldIndex = index;
				fieldBuffer.ResetCapacity();
			}
		}

		public string FieldName() {
			string result = IsKnownType() ? recordTypes[this.RecordType()].FieldNames[fieldIndex] : "";
			return result;
		}

		public int RecordClass() {
			int result = data == null ? textClass : recordClass;
			return result;
		}

		public int RecordType() {
			int result = data == null ? textType : recordType;
			return result;
		}

		public string TypeName() {
			string result = IsKnownType() ? recordTypes[this.RecordType()].TypeName : "";
			return result;
		}

		/// <summary>
		/// Renders a value of the list form. For types 11 and 33, index 0 is written as text and
		/// later indexes as a byte or an int, into a fresh buffer that is not cached. Other types
		/// store the value's ToString text in fieldBuffer, which later calls return until it is
		/// emptied.
		/// </summary>
		public byte[] GetFieldBytes(int index) {
			if (fieldBuffer.Length() == 0) {
				ByteBuffer buffer = new ByteBuffer();
				switch (recordType) {
				case 11: //WKS.
					if (index == 0) {
						buffer.AppendText((string) fieldValues[index]);
					}
					else {
						buffer.AppendByte((byte) fieldValues[index]);
					}
					return buffer.ToArray();
				case 33:
					if (index == 0) {
						buffer.AppendText((string) fieldValues[index]);
					}
					else {
						buffer.AppendInt((int) fieldValues[index]);
					}
					return buffer.ToArray();
				default:
					fieldBuffer.AppendText(fieldValues[index].ToString());
					break;
				}
			}
			byte[] result = fieldBuffer.ToArray();
			return result;
		}

		/// <summary>
		/// Writes the two bytes at offset as one group of digits from the local table, one digit
		/// per nibble. Leading zero nibbles are skipped but the last is always written, so a zero
		/// word gives one digit and the word 0x0010 gives two.
		/// </summary>
		private void AppendHexWord(ByteBuffer target, byte[] source, int offset) {
			byte[] digits = {
				0x30, 0x31, 0x32, 0x33, 0x34, 0x35, 0x36, 0x37,
				0x38, 0x39, 0x61, 0x62, 0x63, 0x64, 0x65, 0x66
			};
			
			if ((source[offset] & 0xf0) != 0) {
				target.AppendInt(digits[(source[offset] >> 4) & 0x0f]);
			}
			
			if (!((source[offset] & 0xf0) == 0 && (source[offset] & 0x0f) == 0)) {
				target.AppendInt(digits[source[offset] & 0x0f]);
			}

			if (!((source[offset] & 0xff) == 0 && (source[offset + 1] & 0xf0) == 0)) {
				target.AppendInt(digits[(source[offset + 1] >> 4) & 0x0f]);
			}

			target.AppendInt(digits[source[offset + 1] & 0x0f]);
		}
		
		/// <summary>
		/// The list form goes to GetFieldBytes, the text form splits textFields, and the wire form
		/// parses from start. Each wire case reads the fields before index only to move position
		/// forward, emptying fieldBuffer between them, and stops once the requested field is in the
		/// buffer. Unlisted types throw 223.
		/// </summary>
		public byte[] GetFieldData(int index) {
			if (fieldValues.Count > 0) {
				return GetFieldBytes(index);
			}
			if (data == null) {
				if (fieldBuffer.Length() == 0) {
					string[] parts = StringHelper.OF(textFields, " ");
					// A negative index selects the last space-separated part; an index past the
					// end throws from the array access.
					string part = index >= 0 ? parts[index] : parts[parts.Length - 1];
					fieldBuffer.AssignText(StringHelper.OT(part, new char[] {'.'}));
				}
				return fieldBuffer.ToArray();
			}
			if (fieldBuffer.Length() == 0) {
				int	position = start; //Start;
				switch (recordType) { // Pretty print the Data.
				case 1: //A
					fieldBuffer.Append(StringHelper.rZ("" + (data[position++] & 0xff))).AppendByte(46);
					fieldBuffer.Append(StringHelper.rZ("" + (data[position++] & 0xff))).AppendByte(46);
					fieldBuffer.Append(StringHelper.rZ("" + (data[position++] & 0xff))).AppendByte(46);
					fieldBuffer.Append(StringHelper.rZ("" + (data[position++] & 0xff)));
					break;
				case 2: //NS;
				case 3: //MD;
				case 4: //MF;
				case 5: //CNAME;
				case 7: //MB;
				case 8: //MG;
				case 9: //MR;
				case 12: //PTR;
				case 19: //X25;
				case 20: //ISDN;
				case 39: //DNAME;
					// These types carry a single name, which ReadName decodes while following
					// compression pointers.
					position = ReadName(data, position, fieldBuffer);
					break;
				case 28: //AAAA.
					byte[] colon = StringHelper.rZ(":");
					byte[] doubleColon = StringHelper.rZ("::");
					// Finds the longest run of zero 16-bit words; on equal lengths the first run
					// wins, and single zero words are not shortened. Example: words w0 w1 0 0 0 0
					// 0 w7 give a run at 2 of length 5 and print as w0:w1::w7.
					int wordStart = position;
					int bestStart = -1;
					int bestLength = 0;
					int runStart = -1;
					int runLength = 0;
					for (int i = 0; i < 8; i++) {
						if ((data[wordStart + i * 2] == (int) 0x00) && (data[wordStart + i * 2 + 1] == (int) 0x00)) {
							if (runStart == -1) {
								runStart = i;
								runLength = 1;
							}
							else {
								runLength++;
							}
						}
						else {
							if (runStart != -1) {
								if (bestStart == -1 || runLength > bestLength) {
									bestStart = runStart;
									bestLength = runLength;
								}
								runStart = -1;
							}
						}
					}
					// A run that reaches the last word is closed only here, after the loop.
					if (runStart != -1) {
						if (bestStart == -1 || runLength > bestLength) {
							bestStart = runStart;
							bestLength = runLength;
						}
					}
					if (bestStart != -1 && bestLength < 2) {
						bestStart = -1;
					}
					// A run covering the first six words prints as :: followed by the last four
					// bytes in dotted decimal.
					if (bestStart == 0 && (bestLength == 6 || (bestLength == 5 && data[wordStart + 10] == 0xFF && data[wordStart + 10 + 1] == 0xFF))) {
						fieldBuffer.AssignBytes(doubleColon);
						if (bestLength == 5) {
							fieldBuffer.AssignBytes(StringHelper.rZ(""));
						}
						fieldBuffer.Append(StringHelper.rZ("" + (data[wordStart + 12] & 0xff))).AppendByte(46);
						fieldBuffer.Append(StringHelper.rZ("" + (data[wordStart + 12 + 1] & 0xff))).AppendByte(46);
						fieldBuffer.Append(StringHelper.rZ("" + (data[wordStart + 12 + 2] & 0xff))).AppendByte(46);
						fieldBuffer.Append(StringHelper.rZ("" + (data[wordStart + 12 + 3] & 0xff)));
					}
					else {
						// On reaching the run, one colon is written and i skips past it; the colon
						// before the next word completes ::. A run that ends at word 8 writes a
						// second colon and stops, so trailing zeros print as a final ::.
						for (int i = 0; i < 8; i++) {
							if (i == bestStart) {
								fieldBuffer.Append(colon);
								i += bestLength;
								if (i == 8) {
									fieldBuffer.Append(colon);
									break;
								}
							}
							if (i != 0) {
								fieldBuffer.Append(colon);
							}
							AppendHexWord(fieldBuffer, data, wordStart + i * 2);
						}
					}	
					
					break;
				// MNAME and RNAME are read as names. The five numbers after them take four bytes
				// each, so EXPIRE, index 5, starts 12 bytes after the end of RNAME.
				case 6: //SOA.
					position = ReadName(data, position, fieldBuffer); // MNAME
					if (index == 0) {
						break;
					}
					position = ReadName(data, position, fieldBuffer); // RNAME
					if (index == 1) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 4)));
					position = position + 4;
					if (index == 2) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 4)));
					position = position + 4;
					if (index == 3) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 4)));
					position = position + 4;
					if (index == 4) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 4)));
					position = position + 4;
					if (index == 5) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 4)));
					position = position + 4;
					break;
				// A single length-prefixed string: the first byte gives the length, and the text
				// starts one byte later.
				case 16: //TXT;
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.yV(data, position + 1, data[position] & 0xff)); //String.
					position = position + data[position] + 1;
					break;
				// Two length-prefixed strings; for CPU, index 0, only the first is read.
				case 13: //HINFO.
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.yV(data, position + 1, data[position] & 0xff)); //String.
					position = position + (data[position] & 0xff) + 1;
					if (index == 0) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.yV(data, position + 1, data[position] & 0xff));
					position = position + (data[position] & 0xff) + 1;
					break;
				case 14: //MINFO.
				case 17: //RP.
					position = ReadName(data, position, fieldBuffer);
					if (index == 0) {
						break;
					}
					position = ReadName(data, position, fieldBuffer);
					break;
				// A two-byte number followed by a name, so the name starts at start + 2.
				case 15: // MX; 
				case 18: // AFSDB;
				case 21: // RT;
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 2)));
					position = position + 2;
					if (index == 0) {
						break;
					}
					position = ReadName(data, position, fieldBuffer);
					break;
				// Four address bytes, one protocol byte, then a bitmap whose set bits list ports,
				// joined by single spaces. The high bit of the first bitmap byte is port 0, so a
				// first byte of 0x40 yields port 1 and a second byte of 0x80 yields port 8.
				case 11: //WKS.
					fieldBuffer.Append(StringHelper.rZ("" + (data[position++] & 0xff))).AppendByte(46);
					fieldBuffer.Append(StringHelper.rZ("" + (data[position++] & 0xff))).AppendByte(46);
					fieldBuffer.Append(StringHelper.rZ("" + (data[position++] & 0xff))).AppendByte(46);
					fieldBuffer.Append(StringHelper.rZ("" + (data[position++] & 0xff)));
					if (index == 0) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + (data[position++] & 0xff)));
					if (index == 1) {
						break;
					}
					fieldBuffer.ResetCapacity();
					byte mask;
					mask = (byte) 0x80;
					int port = 0;
					while (position < data.Length) {
						for (int i = 0; i < 8; i++) {
							if ((data[position] & (mask >> i)) != 0) {
								if (fieldBuffer.Length() > 0) {
									fieldBuffer.AppendByte(32);
								}
								fieldBuffer.Append(StringHelper.rZ("" + port));
							}
							port++;
						}
						position++;
					}
					break;
				// Three two-byte numbers precede the target name, which therefore starts at start
				// + 6.
				case 33: //SRV.
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 2)));
					position = position + 2;
					if (index == 0) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 2)));
					position = position + 2;
					if (index == 1) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 2)));
					position = position + 2;
					if (index == 2) {
						break;
					}
					position = ReadName(data, position, fieldBuffer);
					break;
				// Two two-byte numbers, then four values each read with ReadName.
				case 35: //NAPTR.
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 2)));
					position = position + 2;
					if (index == 0) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 2)));
					position = position + 2;
					if (index == 1) {
						break;
					}
					position = ReadName(data, position, fieldBuffer);
					if (index == 2) {
						break;
					}
					position = ReadName(data, position, fieldBuffer);
					if (index == 3) {
						break;
					}
					position = ReadName(data, position, fieldBuffer);
					if (index == 4) {
						break;
					}
					position = ReadName(data, position, fieldBuffer);
					break;
				// After 2 + 2 + 1 header bytes, the certificate runs to start + dataLength, which
				// is why the end is position + dataLength - 5.
				case 37: //CERT.
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 2)));
					position = position + 2;
					if (index == 0) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 2)));
					position = position + 2;
					if (index == 1) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + StringHelper.yG(data, position, 1)));
					position++;
					if (index == 2) {
						break;
					}
					fieldBuffer.ResetCapacity();
					fieldBuffer.AppendRange(data, position, position + dataLength - 5);
					break;
				// The first byte is the prefix length; the suffix comes from the bytes after it,
				// with 16 minus that length passed to yi.
				case 38: //A6.
					int prefixLength = StringHelper.yG(data, position, 1);
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ("" + prefixLength));
					if (index == 0) {
						break;
					}
					position++;
					fieldBuffer.ResetCapacity();
					fieldBuffer.Append(StringHelper.rZ(StringHelper.yi(data, position, 16 - prefixLength) ?? ""));
					if (index == 1) {
						break;
					}
					ReadName(data, 16, fieldBuffer);
					break;
				default:
					string message = "Unknown record type (can't parse fields).";
					throw new ArchiveException(223, message);
				}
			}
			return fieldBuffer.ToArray();
		}
		
		/// <summary>
		/// Renders the selected field; for CERT field 3, the raw bytes first pass through q with 8
		/// before rf.
		/// </summary>
		public string FieldText() {
			byte[] bytes = GetFieldData(fieldIndex);
			string result;
			if (recordType == 37 && fieldIndex == 3) { // CERT Field #3 is the Certificate.
				result = StringHelper.rf(StringHelper.q(8, bytes));
			}
			else {
				result = StringHelper.rf(bytes);
			}
			return result;
		}

		/// <summary>
		/// Empties target first, so it holds only this name, and returns the offset just after the
		/// name as it appears at offset.
		/// </summary>
		private static int ReadName(byte[] packet, int offset, ByteBuffer target) {
			target.ResetCapacity();
			int next = ReadNameLabels(packet, offset, target, true);
			return next;
		}

		/// <summary>
		/// Appends labels joined by byte 46 and returns where the name ends in place. That is after
		/// the zero byte, or two bytes after the first compression pointer, even when the labels
		/// continue elsewhere. Example: at offset 20, the bytes 03 w w w C0 0C append www, jump to
		/// offset 12 for the rest and return 26. With follow false, only one label is read and the
		/// offset after it is returned.
		/// </summary>
		private static int ReadNameLabels(byte[] packet, int offset, ByteBuffer target, bool follow) {
			int next = -1;
			int limit = packet.Length;
			while (true) {
				// An offset outside the packet ends the name; if no end was recorded yet, the
				// packet length is returned.
				if (offset >= packet.Length || offset < 0) { // Sanity.
					if (next < 0) {
						next = packet.Length;
					}
					break;
				}
				if (packet[offset] == 0x00) {
					if (next < 0) {
						next = offset + 1;
					}
					break;
				}
				if ((packet[offset] & 0xc0) != 0) {
					if (next < 0) {
						next = offset + 2;
					}
					if (offset + 1 >= packet.Length) {
						break;
					}
					// A pointer uses the low six bits of the first byte and the whole second byte,
					// so C0 0C gives 12.
					int pointer = 256 * (packet[offset] & 0x3f) + packet[offset + 1];
					// Compression pointers must refer to earlier data in the packet.
					if (offset < limit) {
						limit = offset;
					}
					// Each jump must land before both the pointer itself and the previous target,
					// so targets strictly decrease and a chain of pointers cannot loop.
					if (pointer >= limit) {
						break;
					}
					limit = pointer;
					offset = pointer;
					continue;
				}
				if (target.Length() > 0) {
					target.AppendByte(46);
				}
				target.AppendRange(packet, offset + 1, offset + 1 + packet[offset]);
				offset = offset + 1 + packet[offset];
				if (!follow) {
					if (next < 0) {
						next = offset;
					}
					break;
				}
			}
			return next;
		}
		
		/// <summary>
		/// MemberwiseClone is shallow: the copy shares data, fieldValues and fieldBuffer with the
		/// original, so rendering a field on one changes the cached text seen by the other.
		/// </summary>
		public override object Clone() {
			object copy = MemberwiseClone();
			return copy;
		}
	}

    #pragma warning restore 1591
}
