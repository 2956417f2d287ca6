/*
 * PUBLISH packet. The byte-array constructor continues parsing after MqttPacket: it reads the
 * topic and, for QoS above 0, the packet ID. The builder constructor writes the topic and ID and
 * keeps the payload aside until ToBytes. Properties are kept as two parallel lists, propertyNames
 * and propertyValues, that share indexes. The getters look up a name and return 0 or "" when it is
 * absent. Several members hide base members with different meanings; for example, GetPacketType
 * returns the topic.
 */
using System;

namespace Archiving
{
	internal sealed class PublishPacket : MqttPacket
	{
		public PublishPacket(byte[] pckt) : base(pckt)
		{
			this.topic = this.ReadString();
			bool flag = this.GetQos() > 0;
			if (flag)
			{
				this.SetPacketId(this.ReadUInt16());
			}
			// Stores 6 for QoS 2 and 5 otherwise. ReadByte returns this value and SetTimestamp
			// overwrites it.
			this.pendingType = ((this.GetQos() == 2) ? 6 : 5);
		}

		public PublishPacket(bool rin, int qs, bool rtn, string fld, int pby, byte[] pld) : base(3)
		{
			// The duplicate flag is forced off for QoS 0, and the packet ID is written only when
			// QoS is above 0.
			this.SetDuplicate((qs == 0) ? false : rin);
			this.SetQos(qs);
			this.SetRetain(rtn);
			this.WriteString(fld);
			bool flag = qs > 0;
			if (flag)
			{
				this.WriteLength(pby);
			}
			this.payload = pld;
			this.SetPacketId(pby);
			this.topic = fld;
			// -1 marks a locally built packet.
			this.pendingType = -1;
		}

		public new string GetPacketType()
		{
			string cJM = this.topic;
			return cJM;
		}

		public new int ReadByte()
		{
			int fxt = this.pendingType;
			return fxt;
		}

		public new bool IsDuplicate()
		{
			bool result = base.IsDuplicate();
			return result;
		}

		public bool GetRetainFlag()
		{
			bool result = base.IsRetain();
			return result;
		}

		public new long SkipHeader()
		{
			long objeqi = this.timestamp;
			return objeqi;
		}

		/// <summary>
		/// Returns the PayloadFormatIndicator property, not the retain flag; GetRetainFlag reads
		/// the retain flag.
		/// </summary>
		public new int IsRetain()
		{
			int dex = this.propertyNames.dCB("PayloadFormatIndicator");
			int formatVal = (dex >= 0) ? this.propertyValues.dCl(dex) : 0;
			return formatVal;
		}

		public string GetContentType()
		{
			int dex = this.propertyNames.dCB("ContentType");
			string contentType = (dex >= 0) ? this.propertyValues.dCh(dex) : "";
			return contentType;
		}

		public string GetResponseTopic()
		{
			int dex = this.propertyNames.dCB("ResponseTopic");
			string respTopic = (dex >= 0) ? this.propertyValues.dCh(dex) : "";
			return respTopic;
		}

		public string GetCorrelationData()
		{
			int dex = this.propertyNames.dCB("CorrelationData");
			string correlator = (dex >= 0) ? this.propertyValues.dCh(dex) : "";
			return correlator;
		}

		public int GetMessageExpiryInterval()
		{
			int dex = this.propertyNames.dCB("MessageExpInterval");
			int expin = (dex >= 0) ? this.propertyValues.dCl(dex) : 0;
			return expin;
		}

		public string GetSubscriptionIdentifiers()
		{
			string subscriptionIds = "";
			// Visits every SubscriptionIdentifier entry in order. For example, values 3 and 7
			// produce "3,7", and no entries produce "".
			for (int dex = this.propertyNames.dCB("SubscriptionIdentifier"); dex >= 0; dex = this.propertyNames.V("SubscriptionIdentifier", dex + 1))
			{
				subscriptionIds = subscriptionIds + this.propertyValues.dCl(dex) + ",";
			}
			bool flag = subscriptionIds.EndsWith(",", StringComparison.Ordinal);
			if (flag)
			{
				subscriptionIds = ByteConverter.Nd(subscriptionIds, 0, subscriptionIds.Length - 1);
			}
			string result = subscriptionIds;
			return result;
		}

		public int GetTopicAlias()
		{
			int dex = this.propertyNames.dCB("TopicAlias");
			int tpcAls = (dex >= 0) ? this.propertyValues.dCl(dex) : 0;
			return tpcAls;
		}

		public void GetUserProperties(StringList fxs, StringList ijo)
		{
			fxs.y();
			ijo.y();
			for (int j = 0; j < this.propertyNames.r(); j++)
			{
				bool flag = ByteConverter.av(this.propertyNames.dCh(j), "UserProperty");
				if (flag)
				{
					// Each value is stored as "key:value". For example, "color:red" yields key
					// "color" and value "red", and a missing part becomes "".
					string[] split = ByteConverter.t(this.propertyValues.dCh(j), ":", true, false);
					fxs.dCR((split.Length > 0) ? split[0] : "");
					ijo.dCR((split.Length > 1) ? split[1] : "");
				}
			}
		}

		public byte[] ReadPayload()
		{
			// Parses again from the start of the variable header and subtracts each field read
			// from the remaining length. For example, a remaining length of 20 with topic "a/b"
			// leaves 20 - 5 = 15, and QoS 1 leaves 13 payload bytes.
			base.SkipHeader();
			int tot = this.GetRemainingLength();
			int tpcLen = this.ReadUInt16();
			this.ReadBytes(tpcLen);
			tot -= tpcLen + 2;
			bool flag = this.GetQos() > 0;
			if (flag)
			{
				this.ReadUInt16();
				tot -= 2;
			}
			flag = this.useProperties;
			if (flag)
			{
				int idLoc = this.GetPosition();
				int idLen = this.ReadRemainingLength();
				this.ReadBytes(idLen);
				// The properties block is measured by how far the position moved, which covers
				// both its length prefix and its content.
				tot -= this.GetPosition() - idLoc;
			}
			byte[] result = this.ReadBytes(tot);
			return result;
		}

		public void SetTimestamp(int nby)
		{
			this.pendingType = nby;
			this.timestamp = Tab.H();
		}

		public void SetRawProperties(bool use)
		{
			this.useProperties = use;
		}

		public void SetUserProperties(StringList glm, StringList qli)
		{
			this.propertyNames.y();
			this.propertyValues.y();
			// Replaces all properties. If either list is null, the result is an empty property
			// set. qli is read at every index of glm.
			bool flag = glm != null && qli != null;
			if (flag)
			{
				for (int j = 0; j < glm.r(); j++)
				{
					this.propertyNames.dCR(glm.dCh(j));
					this.propertyValues.dCR(qli.dCh(j));
				}
			}
		}

		public void AddUserProperties(StringList flj, StringList edh)
		{
			// Walks backwards so that removing an entry does not shift the indexes still to be
			// visited.
			for (int j = this.propertyNames.r() - 1; j >= 0; j--)
			{
				bool flag = ByteConverter.av(this.propertyNames.dCh(j), "UserProperty");
				if (flag)
				{
					this.propertyNames.dCN(j);
					this.propertyValues.dCN(j);
				}
			}
			for (int j = 0; j < flj.r(); j++)
			{
				this.propertyNames.dCR("UserProperty");
				this.propertyValues.dCR(flj.dCh(j) + ":" + edh.dCh(j));
			}
		}

		public override byte[] ToBytes()
		{
			// The properties block and then the payload are appended only once, after the topic
			// and ID written by the constructor, and before the base class encodes the fixed
			// header.
			bool flag = this.GetRemainingLength() < 0;
			if (flag)
			{
				bool flag2 = this.useProperties;
				if (flag2)
				{
					PacketBuffer prs = new PacketBuffer();
					PacketDispatcher.I(prs, this.propertyNames, this.propertyValues);
					this.WriteBytes(prs.y());
				}
				this.WriteBytes(this.payload);
			}
			byte[] result = base.ToBytes();
			return result;
		}

		private string topic = null;

		private bool useProperties = false;

		private StringList propertyNames = new StringList();

		private StringList propertyValues = new StringList();

		private int pendingType = 0;

		private long timestamp = 0L;

		private byte[] payload = ByteConstants.d;
	}
}
