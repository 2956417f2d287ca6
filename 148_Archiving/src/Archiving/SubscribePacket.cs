/*
 * SUBSCRIBE and UNSUBSCRIBE builder (type 10 is unsubscribe), plus a parser for the reply. The
 * constructor sets the header QoS bits to 1 and writes the packet ID, but keeps the topic filters
 * and QoS list as raw strings. ToBytes validates and writes them only when the packet is first
 * encoded, throwing ProtocolException on bad input. ReadRemaining takes a received reply, skips
 * its ID and optional properties, and keeps the rest for ReadByte.
 */
using System;

namespace Archiving
{
	internal sealed class SubscribePacket : MqttPacket
	{
		public SubscribePacket(int typSea, int pb, string fxs, string ijo, string jym) : base(typSea)
		{
			this.SetQos(1);
			this.SetPacketId(pb);
			this.WriteLength(pb);
			this.separator = jym;
			this.isUnsubscribe = (typSea == 10);
			this.qosList = ijo;
			this.topicFilters = fxs;
		}

		public string GetTopicFilters()
		{
			string fxs = this.topicFilters;
			return fxs;
		}

		public new string[] GetQos()
		{
			string[] ets = this.topics;
			return ets;
		}

		public new int[] GetPacketType()
		{
			int[] qsi = this.qosValues;
			return qsi;
		}

		public new byte[] ReadByte()
		{
			byte[] rry = this.responseData;
			return rry;
		}

		public void SetUseOptions(bool use)
		{
			this.useOptions = use;
		}

		/// <summary>
		/// Despite its name, this only sets the subscription identifier used by ToBytes.
		/// </summary>
		public new void ReadBytes(int sif)
		{
			this.subscriptionId = sif;
		}

		public void SetOptions(byte[] opt)
		{
			this.options = opt;
		}

		public void ReadRemaining(MqttPacket resp)
		{
			// Expects the reply positioned at its variable header, so the first two bytes read are
			// its packet ID.
			int tot = resp.GetRemainingLength();
			resp.ReadUInt16();
			tot -= 2;
			bool flag = this.useOptions;
			if (flag)
			{
				int idLoc = resp.GetPosition();
				int idLen = resp.ReadRemainingLength();
				bool flag2 = idLen > 0;
				if (flag2)
				{
					resp.ReadBytes(idLen);
				}
				tot -= resp.GetPosition() - idLoc;
			}
			// Whatever follows the ID and properties is kept as the reply data; for SUBACK these
			// are the per-topic result bytes.
			this.responseData = resp.ReadBytes(tot);
		}

		public void ParseFrom(MqttPacket resp)
		{
			this.ReadRemaining(resp);
		}

		private string[] ValidateTopics(string qs, string fxs)
		{
			// A null or empty filter string fails with code 503 before any splitting is done.
			bool flag = qs == null || qs.Length == 0;
			if (flag)
			{
				throw new ProtocolException(503, "Must supply at least one topic filter.");
			}
			string[] tpcs = this.SplitTopics(qs, fxs);
			for (int j = 0; j < tpcs.Length; j++)
			{
				this.ValidateTopicFilter(tpcs[j]);
			}
			return tpcs;
		}

		private int[] ParseQosList(string csv)
		{
			string[] prm = ByteConverter.t(csv, ",", true, false);
			int[] qsi = new int[prm.Length];
			int j = 0;
			while (j < qsi.Length)
			{
				qsi[j] = ByteConverter.sw(prm[j]);
				// Each value must be 0, 1 or 2, or error 505 is thrown. For example, "0,1,2" gives
				// [0,1,2].
				bool flag = qsi[j] > 2 || qsi[j] < 0;
				if (flag)
				{
					throw new ProtocolException(505, "Invalid QoS '" + qsi[j] + "' in '" + csv + "'; must be 0, 1, or 2.");
				}
				j++;
			}
			return qsi;
		}

		private string[] SplitTopics(string qs, string fxs)
		{
			ObjectList fxt = new ObjectList();
			int pos;
			// Empty segments are dropped. For "a,,b," with separator ",": "a" is added, the empty
			// middle segment is skipped, "b" is added, and the trailing remainder is empty, giving
			// ["a","b"].
			while ((pos = qs.IndexOf(fxs, StringComparison.Ordinal)) >= 0)
			{
				bool flag = pos > 0;
				if (flag)
				{
					fxt.Add(ByteConverter.Nd(qs, 0, pos));
				}
				qs = ByteConverter.ap(qs, pos + fxs.Length);
			}
			bool flag2 = qs.Length > 0;
			if (flag2)
			{
				fxt.Add(qs);
			}
			string[] prm = (string[])fxt.ToArray(typeof(string));
			return prm;
		}

		private void ValidateTopicFilter(string fxs)
		{
			byte[] upa = ByteConverter.sg(fxs);
			int len = upa.Length;
			// The limit applies to the encoded byte length, not the character count.
			bool flag = len < 1 || len > 65535;
			if (flag)
			{
				throw new ProtocolException(503, "Topic filter must be between '1' and '65535' characters long.");
			}
			flag = fxs.Contains("#");
			if (flag)
			{
				bool flag2 = fxs.Length == 1;
				if (!flag2)
				{
					int loc = fxs.IndexOf("#", StringComparison.Ordinal);
					// "#" must be the whole filter, or the last character directly after "/".
					// "a/#" passes, while "a#" and "a/#/b" fail. Only the first "#" is located.
					bool flag3 = fxs.Length - 1 != loc || fxs[loc - 1] != '/';
					if (flag3)
					{
						throw new ProtocolException(503, "Invalid usage of '#' wildcard in topic filter.");
					}
				}
			}
			char[] tpc = fxs.ToCharArray();
			int topLen = tpc.Length;
			int j = 0;
			while (j < topLen)
			{
				char mir = (j - 1 >= 0) ? tpc[j - 1] : '\0';
				char mir2 = (j + 1 < topLen) ? tpc[j + 1] : '\0';
				bool flag4 = tpc[j] == '+';
				if (flag4)
				{
					// "+" must have "/" or the filter edge on both sides. "a/+/b" and "+" pass,
					// while "a+" fails.
					bool flag5 = (mir != '/' && mir != '\0') || (mir2 != '/' && mir2 != '\0');
					if (flag5)
					{
						throw new ProtocolException(503, "Invalid usage of '+' wildcard in topic filter.");
					}
				}
				j++;
			}
		}

		public override byte[] ToBytes()
		{
			bool flag = base.GetRemainingLength() < 0;
			if (flag)
			{
				bool flag2 = !this.isUnsubscribe;
				bool flag3 = this.useOptions;
				// The properties block comes first in the body. It contains SubscriptionIdentifier
				// only when an identifier above 0 was set.
				if (flag3)
				{
					PacketBuffer prs = new PacketBuffer();
					StringList rma = new StringList();
					StringList opq = new StringList();
					bool flag4 = this.subscriptionId > 0;
					if (flag4)
					{
						rma.dCR("SubscriptionIdentifier");
						opq.dCk(this.subscriptionId);
					}
					PacketDispatcher.I(prs, rma, opq);
					this.WriteBytes(prs.y());
				}
				this.topics = this.ValidateTopics(this.topicFilters, this.separator);
				this.qosValues = this.ParseQosList(this.qosList);
				bool flag5 = flag2 && this.topics.Length != this.qosValues.Length;
				if (flag5)
				{
					// A single QoS applies to every topic. For example, topics "a,b,c" with QoS
					// "1" give [1,1,1]. Other count mismatches fail with error 202.
					bool flag6 = this.qosValues.Length == 1;
					if (flag6)
					{
						int same = this.qosValues[0];
						this.qosValues = new int[this.topics.Length];
						for (int j = 0; j < this.topics.Length; j++)
						{
							this.qosValues[j] = same;
						}
					}
					else
					{
						bool flag7 = this.qosValues.Length != this.topics.Length;
						if (flag7)
						{
							throw new ProtocolException(202, "Topic filter count must match requested topic QoS value count.");
						}
					}
				}
				// Options, when any are given, must match the number of topics one-to-one. With
				// none, only the QoS is written.
				flag5 = (this.useOptions && flag2 && this.options.Length > 0 && this.options.Length != this.topics.Length);
				if (flag5)
				{
					throw new ProtocolException(202, "Subscription options count must match topic filters count.");
				}
				for (int j = 0; j < this.topics.Length; j++)
				{
					this.WriteString(this.topics[j]);
					bool flag8 = flag2;
					if (flag8)
					{
						bool flag9 = this.options.Length > j;
						if (flag9)
						{
							// Each subscribe entry is the topic followed by one byte: QoS in the
							// low two bits, ORed with that topic's option byte. Unsubscribe writes
							// topics only.
							this.WriteByte((int)((byte)(this.qosValues[j] & 3) | this.options[j]));
						}
						else
						{
							this.WriteByte(this.qosValues[j] & 3);
						}
					}
				}
			}
			byte[] result = base.ToBytes();
			return result;
		}

		private bool isUnsubscribe = false;

		private string qosList = "";

		private string topicFilters = "";

		private string separator = ",";

		private string[] topics = null;

		private int[] qosValues = null;

		private byte[] responseData = null;

		private bool useOptions = false;

		private int subscriptionId = 0;

		private byte[] options = ByteConstants.d;
	}
}
