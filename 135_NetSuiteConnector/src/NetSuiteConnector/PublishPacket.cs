/*
 * Adds the PUBLISH topic, packet id, payload and user properties to MqttPacket. The byte-array
 * constructor, reached through MqttPacket.Parse, reads the topic and an optional packet id. The
 * other constructor writes them for sending and keeps the payload aside until ToBytes appends the
 * properties and payload. After that, the base class adds the length header. User properties are
 * kept as parallel name and value lists, each stored under the name UserProperty with the value
 * key:value.
 */
namespace NetSuiteConnector {
	internal sealed class PublishPacket : MqttPacket {
		private string topic;
		/// <summary>
		/// Set to -1 for packets built here; parsed packets start at 6 for QoS 2 and at 5
		/// otherwise, and SetQosAndTimestamp replaces the value.
		/// </summary>
		private int state = 0;
		private long timestamp = 0L;
		private byte[] payload = Buffers.D;
		private bool hasUserProperties = false;
		private QueryParameters propertyNames = new QueryParameters ();
		private QueryParameters propertyValues = new QueryParameters ();

		public PublishPacket (byte[] a) : base(a) {
			topic = ReadString ();
			// Only QoS 1 and 2 packets carry a packet id after the topic.
			if (base.GetQos () > 0) {
				this.SetPacketId (this.ReadUInt16 ());
			}

			this.state = base.GetQos () == 2 ? 6 : 5;
		}

		public PublishPacket (bool a, int c, bool d, string j, int k, byte[] l) : base (3) {
			// DUP is forced off for QoS 0, whatever the value of a.
			SetDupFlag (c == 0 ? false : a);
			SetQos (c);
			SetRetainFlag (d);
			WriteString (j);

			bool withId = c > 0;
			if (withId) {
				WriteVariableInt (k);
			}

			this.payload = l;
			this.SetPacketId (k);

			topic = j;
			state = -1;
		}

		public string GetTopic () {
			string value = this.topic;
			return value;
		}

		public int GetQos2 () {
			int value = this.state;
			return value;
		}

		public bool GetDupFlag2 () {
			bool dup = GetDupFlag();
			return dup;
		}

		public bool GetQos () {
			bool retain = GetRetainFlag();
			return retain;
		}

		public long GetTimestamp()
		{
			long value = timestamp;
			return value;
		}

		/// <summary>
		/// Clears both output lists, then fills them from entries named UserProperty by splitting
		/// each stored value at ':'. For example, "a:b" yields key a and value b; a value without
		/// ':' yields an empty value.
		/// </summary>
		public void ReadUserProperties (QueryParameters a, QueryParameters c) {
			a.A ();
			c.A ();
			for (int i = 0; i < this.propertyNames.e(); i++) {
				bool isUserProperty = EdiText.ue (this.propertyNames.w (i), "UserProperty");
				if (isUserProperty) {
					string[] f = EdiText.e (this.propertyValues.w(i), ":", true, false);
					a.b (f.Length > 0 ? f[0] : "");
					c.b (f.Length > 1 ? f[1] : "");
				}
			}
		}

		/// <summary>
		/// Walks the variable header to find the payload. f starts at the remaining length and
		/// loses the topic plus its 2-byte prefix, 2 bytes for a packet id when QoS is above 0, and
		/// the property block when hasUserProperties is set. Example: a remaining length of 20, a
		/// 3-byte topic and QoS 1 leave 20 - 5 - 2 = 13 payload bytes.
		/// </summary>
		public byte[] ReadVariableInt () {
			this.SkipHeader ();
			int f = this.GetRemainingLength ();
			int o = this.ReadUInt16 ();

			this.ReadBytes (o);
			f -= o + 2;

			int qos = base.GetQos ();
			if (qos > 0) {
				this.ReadUInt16 ();
				f -= 2;
			}

			bool withProperties = this.hasUserProperties;
			if (withProperties) {
				int start = this.GetStreamPosition ();
				int length = base.ReadVariableInt ();
				this.ReadBytes (length);

				f -= this.GetStreamPosition () - start;
			}

			if (f < 0) {
				throw new System.IO.InvalidDataException ("MQTT publish packet length is inconsistent.");
			}

			byte[] data = this.ReadBytes (f);
			return data;
		}

		public void SetQosAndTimestamp (int a) {
			state = a;
			timestamp = ArrayCopier.x ();
		}

		public void SetHasUserProperties (bool a) {
			hasUserProperties = a;
		}

		public void SetUserProperties (QueryParameters a, QueryParameters c) {
			propertyNames.A ();
			propertyValues.A ();
			bool missing = a == null || c == null;
			if (!missing) {
				// Copies over the index range of a, so c needs at least as many entries as a.
				for (int i = 0; i < a.e(); i++) {
					propertyNames.b (a.w(i));
					propertyValues.b (c.w(i));
				}
			}
		}

		public void AddUserProperties (QueryParameters a, QueryParameters c) {
			// Existing UserProperty entries are removed from the end backward so that each removal
			// does not shift indexes still to be visited; the new pairs are then appended.
			for (int i = propertyNames.e () - 1; i >= 0; i--) {
				bool isUserProperty = EdiText.ue (propertyNames.w (i), "UserProperty");
				if (isUserProperty) {
					propertyNames.l (i);
					propertyValues.l (i);
				}
			}

			for (int i = 0; i < a.e(); i++) {
				propertyNames.b ("UserProperty");
				propertyValues.b (a.w (i) + ":" + c.w (i));
			}
		}

		public override byte[] ToBytes() {
			// Properties and payload are appended only on the first call; once the base class has
			// written the header, later calls skip straight to base.ToBytes.
			bool built = this.GetRemainingLength () >= 0;
			if (!built) {
				bool noProperties = !this.hasUserProperties;
				if (!noProperties) {
					ByteStream properties = new ByteStream ();
					WVY.e (properties, this.propertyNames, this.propertyValues);
					WriteBytes (properties.C ());
				}

				WriteBytes (payload);
			}

			byte[] bytes = base.ToBytes ();
			return bytes;
		}
	}
}
