/*
 * Holds two pass-through forwarders and the SUBSCRIBE/UNSUBSCRIBE packet body logic. The
 * forwarders relay each callback to their target or session field without checks, so that field
 * must be set before any call. SubscribePacket reads an incoming body by skipping the packet
 * identifier and, for version 5, the property block, keeping the rest as payload. When
 * serializing, it splits and validates topic filters, parses QoS values, pairs them with the
 * filters and writes each filter with its options byte before the base class finishes the packet.
 */
using System;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace ConnectionProperties {
	internal sealed class PacketForwarder : ForwarderBase {
		// override
		protected internal override void DeliverText(string name, int code, string text) {
			target.HandleText(name, code, text);
		}

		// override
		protected internal override void DeliverFlags(string name, int code, bool[] flags) {
			target.HandleFlags(name, code, flags);
		}

		// override
		protected internal override void DeliverBinary(string name, byte[] data, bool last) {
			target.HandleBinary(name, data, last);
		}

		// override
		protected internal override void DeliverValue(string name, int code, string value) {
			target.HandleValue(name, code, value);
		}

		// override
		protected internal override void DeliverStatus(string name, int code, string description) {
			target.HandleStatus(name, code, description);
		}

		// override
		public override void DeliverTopic(string topic) {
			target.HandleTopic(topic);
		}

		// override
		public override void DeliverPayload(object sender, byte[] data, string topic, string id, string info, bool[] handled) {
			target.HandlePayload(sender, data, topic, id, info, handled);
		}

		// override
		public override void DeliverProperty(object sender, string value) {
			target.HandleProperty(sender, value);
		}

		// override
		public override void DeliverSubscription(object sender, string topic, string id, int[] qosLevels, string[] names, string[] values, string[] options) {
			target.HandleSubscription(sender, topic, id, qosLevels, names, values, options);
		}
	}

	internal sealed class SessionForwarder : FtpStateBase {
		// override
		public override void SendReasonCode(int code, string description) {
			// No null check: calling any method here before session is set throws.
			session.HandleReasonCode(code, description);
		}

		// override
		public override void SendPublish(string host, int port, string protocol, string info) {
			// The info argument is not passed on; only host, port and protocol reach the session.
			session.HandleConnected(host, port, protocol);
		}

		// override
		public override void SendPayload(byte[] data, bool last) {
			session.HandleReceived(data, last);
		}

		// override
		public override void SendStatus(int code, string description) {
			session.HandleStatus(code, description);
		}

		// override
		public override void SendCode(int code, string description) {
			session.HandleError(code, description);
		}

		// override
		public override void SendPing() {
			// A ping is reported to the session as a send-ready event.
			session.HandleSendReady();
		}

		// override
		public override void SendTopic(string topic) {
			session.HandleTopic(topic);
		}

		// override
		public override void SendPublishData(byte[] data, string topic, string id, string info, bool[] handled) {
			session.HandlePublishData(data, topic, id, info, handled);
		}
	}

	internal sealed partial class SubscribePacket : MqttPacket {
		public string GetTopic() {
			string topic = topicFilter;
			return topic;
		}

		public new string[] ReadString() {
			string[] filters = topicFilters;
			return filters;
		}

		public int[] GetQoSLevels() {
			int[] levels = qosLevels;
			return levels;
		}

		public new byte[] GetRemainingLength() {
			byte[] data = payload;
			return data;
		}

		public void ReadFrom(MqttPacket packet) {
			// Byte count of the variable header and payload still unread; each step subtracts what
			// it consumes so the final read takes exactly the payload.
			int remaining = packet.GetRemainingLength();
			packet.ReadUInt16();
			// Accounts for the two bytes of the packet identifier read just above.
			remaining -= 2;
			int start, length;
			bool skipProperties = !isVersion5;
			if (!skipProperties) {
				start = packet.GetReaderPosition();
				length = packet.ReadVarInt();
				skipProperties = length <= 0;
				if (!skipProperties) {
					packet.ReadBytes(length);
				}
				// Subtracts the varint length field plus the skipped properties; e.g. remaining 20
				// after the identifier, a one-byte varint saying 3 consumes 4 bytes, leaving 16
				// payload bytes. A zero length still removes its one varint byte.
				remaining -= packet.GetReaderPosition() - start;
			}

			payload = packet.ReadBytes(remaining);
		}

		public void ReadFromPacket(MqttPacket packet) {
			ReadFrom(packet);
		}

		private string[] SplitTopicFilters(string filter, string separator) {
			string[] parts;
			int index;
			string[] result;
			// Null or empty input is rejected before splitting, so at least one filter is
			// required.
			bool valid = filter != null && filter.Length != 0;
			if (!valid) {
				throw new EdiException(503, "Must supply at least one topic filter.");
			}

			// Empty pieces are dropped by Split, so "a,,b" with a comma separator gives two
			// filters.
			parts = Split(filter, separator);
			for (index = 0; index < parts.Length; ++index) {
				ValidateTopicFilter(parts[index]);
			}

			result = parts;
			return result;
		}

		private int[] ParseQoSLevels(string text) {
			string[] parts = StringUtil.Split(text, ",", true, false);
			int[] levels = new int[parts.Length];
			int index;
			for (index = 0; index < levels.Length; ++index) {
				levels[index] = StringUtil.ParseInt(parts[index]);
				// Each value must be 0, 1 or 2; the error message quotes both the bad value and
				// the whole input text.
				bool valid = levels[index] <= 2 && levels[index] >= 0;
				if (!valid) {
					int code = 505;
					object[] message = new object[5];
					message[0] = "Invalid QoS '";
					message[1] = levels[index];
					message[2] = "' in '";
					message[3] = text;
					message[4] = "'; must be 0, 1, or 2.";
					throw new EdiException(code, string.Concat(message));
				}
			}

			return levels;
		}

		private string[] Split(string text, string separator) {
			NodeList parts = new NodeList();
			int index;
			// Each pass removes the text before the separator (if any) and then the separator;
			// e.g. "a,,b," with "," yields "a" and "b", since an index of 0 adds nothing.
			while ((index = text.IndexOf(separator, StringComparison.Ordinal)) >= 0) {
				if (index > 0) {
					parts.Add(StringUtil.Substring(text, 0, index));
					text = StringUtil.SubstringFrom(text, index);
				}

				text = StringUtil.SubstringFrom(text, separator.Length);
			}

			if (text.Length > 0) {
				parts.Add(text);
			}

			string[] result = (string[])parts.ToArray(typeof(string));
			return result;
		}

		private void ValidateTopicFilter(string filter) {
			// The length limit is counted in UTF-8 bytes, not characters, so multi-byte characters
			// reach 65535 sooner.
			int length = StringUtil.ToUtf8Bytes(filter).Length;
			bool valid = length >= 1 && length <= 65535;
			if (!valid) {
				throw new EdiException(503, "Topic filter must be between '1' and '65535' characters long.");
			}

			if (filter.Contains("#")) {
				// A lone "#" is complete and valid, so the '+' scan is skipped.
				if (filter.Length == 1) {
					return;
				}

				int position = filter.IndexOf("#", StringComparison.Ordinal);
				// Uses the first '#', so a filter with two '#' fails because the first one is not
				// last; "a/#" passes, "a#" and "a/#/b" throw.
				valid = filter.Length - 1 == position && filter[position - 1] == '/';
				if (!valid) {
					throw new EdiException(503, "Invalid usage of '#' wildcard in topic filter.");
				}
			}

			char[] chars = filter.ToCharArray();
			int count = chars.Length;
			int x;
			for (x = 0; x < count; ++x) {
				// A neighbour outside the string is taken as 0, so '+' at either end counts as
				// bounded; 47 is '/'. "a/+/b" and "+" pass, "a+/b" throws.
				int previous = (x - 1) < 0 ? 0 : chars[x - 1];
				int next = (x + 1) >= count ? 0 : chars[x + 1];
				if (chars[x] == '+') {
					valid = (previous == 47 || previous == 0) && (next == 47 || next == 0);
					if (!valid) {
						throw new EdiException(503, "Invalid usage of '+' wildcard in topic filter.");
					}
				}
			}
		}

		public override byte[] ToBytes() {
			bool withQoS;
			ByteBuffer buffer;
			StringList names, values;
			int qos, n;
			byte[] result;
			// The body is built only when the base reports a negative remaining length; otherwise
			// the base output is returned unchanged.
			if (base.GetRemainingLength() < 0) {
				// Unsubscribe packets carry filters only, with no QoS/options byte after each one.
				withQoS = !isUnsubscribe;
				if (isVersion5) {
					buffer = new ByteBuffer();
					names = new StringList();
					values = new StringList();
					if (subscriptionIdentifier > 0) {
						names.Add("SubscriptionIdentifier");
						values.AddInt(subscriptionIdentifier);
					}

					// Version 5 writes its property block, possibly empty, before the filter list,
					// as the packet layout expects.
					MqttClientSession.WriteProperties(buffer, names, values);
					WriteBytes(buffer.ToByteArray());
				}

				topicFilters = SplitTopicFilters(topicFilter, topicSeparator);
				qosLevels = ParseQoSLevels(qosText);
				if (withQoS && topicFilters.Length != qosLevels.Length) {
					// A single QoS value is applied to every filter; e.g. filters "a/b" and "c"
					// with QoS text "1" give levels [1, 1]. Any other mismatch throws.
					if (qosLevels.Length == 1) {
						qos = qosLevels[0];
						qosLevels = new int[topicFilters.Length];
						for (n = 0; n < topicFilters.Length; ++n) {
							qosLevels[n] = qos;
						}
					} else {
						throw new EdiException(202, "Topic filter count must match requested topic QoS value count.");
					}
				}

				// Options may be absent entirely; if any are given, their count must equal the
				// filter count.
				if (isVersion5 && withQoS && subscriptionOptions.Length > 0 && subscriptionOptions.Length != topicFilters.Length) {
					throw new EdiException(202, "Subscription options count must match topic filters count.");
				}

				for (n = 0; n < topicFilters.Length; ++n) {
					WriteString(topicFilters[n]);
					if (withQoS) {
						if (subscriptionOptions.Length > n) {
							// The low two bits hold the QoS; the option value is ORed on top,
							// since & binds tighter than |.
							WriteByte(qosLevels[n] & 3 | subscriptionOptions[n]);
						} else {
							WriteByte(qosLevels[n] & 3);
						}
					}
				}
			}

			result = base.ToBytes();
			return result;
		}
	}
}
