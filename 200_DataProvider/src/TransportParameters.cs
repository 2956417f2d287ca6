/*
 * Holds transport parameters and converts them to and from a sequence of id, length and value
 * entries. Encode writes the fields under numeric ids and leaves out some that hold particular
 * values. Decode first resets the numeric limits, then reads entries in a loop, assigning each
 * known id to its field and passing over the rest. Encode, Decode and ToString use the same id for
 * each field.
 */
namespace DataProvider
{
	using System.Data.Common;
	using System.Data.Odbc;

	/// <summary>
	/// Quic交换参数
	/// </summary>
	internal sealed class TransportParameters
	{
		/// 
		/// Destination conn hex(var)
		/// 
		public byte[] OriginalDestinationConnectionId = ByteConstants.DefaultKey;
		/// 
		/// Idle time out 30s(huge)
		/// 
		public int MaxIdleTimeout = 30000;
		/// 
		/// Static reset token
		/// 
		public byte[] StatelessResetToken = ByteConstants.DefaultKey;
		/// 
		/// Max udp payload size(eth)
		/// 
		public int MaxUdpPayloadSize = 1252;
		/// 
		/// Initial max data 768KB(huge)
		/// 
		public int InitialMaxData = 786432;
		/// 
		/// Initial max stream data local bidi 512K(huge) (bidi: bidirection, local:Receive stream from server perspective)
		/// 
		public int InitialMaxStreamDataBidiLocal = 524288;
		/// 
		/// Initial max stream data remote bidi 512K(huge)
		/// 
		public int InitialMaxStreamDataBidiRemote = 524288;
		/// 
		/// Initial max stream data uni 512K(huge)
		/// 
		public int InitialMaxStreamDataUni = 524288;
		/// 
		/// initial_max_streams_bidi(stream)
		/// 
		public int InitialMaxStreamsBidi = 100;
		/// 
		/// initial_max_streams_uni(stream)
		/// 
		public int InitialMaxStreamsUni = 100;
		/// 
		/// Ack delay exp 3(int)
		/// 
		public int AckDelayExponent = 3;
		/// 
		/// Max ack delay (int)
		/// 
		public int MaxAckDelay = 26;
		/// 
		/// Disable active migration(flag)
		/// 
		public bool DisableActiveMigration = false;
		/// 
		/// Preferred address(blob)
		/// 
		public int Reserved = 0;
		/// 
		/// Active connection id limit(int)
		/// 
		public int ActiveConnectionIdLimit = 4;
		/// 
		/// Client Initial Source conn hex(var)
		/// 
		public byte[] InitialSourceConnectionId = ByteConstants.DefaultKey;
		/// 
		/// Retry source conn hex(var)
		/// 
		public byte[] RetrySourceConnectionId = ByteConstants.DefaultKey;

		/// <summary>
		/// Starts with one extra parameter whose id is 31 times a random number below 100 plus 27
		/// (2 gives 89) and whose length is random below 16, then writes the limits. Parameter 11
		/// is left out only when MaxAckDelay is 25 and 10 only when AckDelayExponent is 3, so the
		/// field default of 26 is written.
		/// </summary>
		public byte[] Encode()
		{
			int r;
			int d;
			PacketBuffer3 u = new PacketBuffer3();
			r = ((31 * HexUtil.RandomBelow(100)) + 27);
			d = HexUtil.RandomBelow(16);
			u.WriteVarInt(r);
			u.WriteVarInt(d);
			u.x(ArrayUtil.bp(d));
			u.WriteVarIntAndSized((long)5, this.InitialMaxStreamDataBidiLocal);
			u.WriteVarIntAndSized((long)6, this.InitialMaxStreamDataBidiRemote);
			u.WriteVarIntAndSized((long)7, this.InitialMaxStreamDataUni);
			u.WriteVarIntAndSized((long)4, this.InitialMaxData);
			u.WriteVarIntAndSized((long)8, this.InitialMaxStreamsBidi);
			u.WriteVarIntAndSized((long)9, this.InitialMaxStreamsUni);
			u.WriteVarIntAndSized((long)1, this.MaxIdleTimeout);
			u.WriteVarIntAndSized((long)3, this.MaxUdpPayloadSize);
			if (this.MaxAckDelay != 25)
			{
				u.WriteVarIntAndSized((long)11, this.MaxAckDelay);
			}
			if (this.AckDelayExponent != 3)
			{
				u.WriteVarIntAndSized((long)10, this.AckDelayExponent);
			}
			// Migration is signalled by presence alone: id 12 with length 0.
			if (this.DisableActiveMigration)
			{
				u.WriteVarInt((long)12);
				u.WriteVarInt((long)0);
			}
			// The reset token is written only when it is exactly 16 bytes long; the connection ids
			// are written only when non-empty.
			if (this.StatelessResetToken.Length == 16)
			{
				u.WriteVarInt((long)2);
				u.WriteVarInt((long)16);
				u.x(this.StatelessResetToken);
			}
			if (this.OriginalDestinationConnectionId.Length > 0)
			{
				u.WriteVarInt(0L);
				u.WriteLengthPrefixed(this.OriginalDestinationConnectionId);
			}
			u.WriteVarIntAndSized((long)14, this.ActiveConnectionIdLimit);
			if (this.InitialSourceConnectionId.Length > 0)
			{
				u.WriteVarInt((long)15);
				u.WriteLengthPrefixed(this.InitialSourceConnectionId);
			}
			return u.C();
		}
		/// <summary>
		/// Fields reset here end up as 0, or 65527 for MaxUdpPayloadSize, when the peer omits them.
		/// AckDelayExponent, MaxAckDelay, DisableActiveMigration, the reset token and the
		/// connection ids keep whatever they held. A repeated id overwrites the earlier value.
		/// </summary>
		public void Decode(byte[] u)
		{
			long r;	
			PacketBuffer3 d = new PacketBuffer3(u);
			this.MaxIdleTimeout = 0;
			this.MaxUdpPayloadSize = 65527;
			this.InitialMaxData = 0;
			this.InitialMaxStreamDataBidiLocal = 0;
			this.InitialMaxStreamDataBidiRemote = 0;
			this.InitialMaxStreamDataUni = 0;
			this.InitialMaxStreamsBidi = 0;
			this.InitialMaxStreamsUni = 0;
			this.ActiveConnectionIdLimit = 0;
			while (d.A() > 0)
			{
				int f;
				r = d.ReadVarInt();
				f = (int)r;
				switch (f)
				{
					case 0:
						this.OriginalDestinationConnectionId = d.WC(ReadLength(d));
						break;
					case 1:
						this.MaxIdleTimeout = ReadIntValue(d);
						break;
					case 2:
						this.StatelessResetToken = d.WC(ReadLength(d));
						break;
					case 3:
						this.MaxUdpPayloadSize = ReadIntValue(d);
						break;
					case 4:
						this.InitialMaxData = ReadIntValue(d);
						break;
					case 5:
						this.InitialMaxStreamDataBidiLocal = ReadIntValue(d);
						break;
					case 6:
						this.InitialMaxStreamDataBidiRemote = ReadIntValue(d);
						break;
					case 7:
						this.InitialMaxStreamDataUni = ReadIntValue(d);
						break;
					case 8:
						this.InitialMaxStreamsBidi = ReadIntValue(d);
						break;
					case 9:
						this.InitialMaxStreamsUni = ReadIntValue(d);
						break;
					case 10:
						this.AckDelayExponent = ReadIntValue(d);
						break;
					case 11:
						this.MaxAckDelay = ReadIntValue(d);
						break;
					// A nonzero length is rejected because this parameter carries no value.
					case 12:
						r = d.ReadVarInt();
						if (r != 0)
						{
							throw new ArchiveException(-1, "wrong length for disable_active_migration");
						}
						this.DisableActiveMigration = true;
						break;
					// Id 13 and unknown ids are read with their length and the value is not kept.
					case 13:
						d.WC(ReadLength(d));
						break;
					case 14:
						this.ActiveConnectionIdLimit = ReadIntValue(d);
						break;
					case 15:
						this.InitialSourceConnectionId = d.WC(ReadLength(d));
						break;
					default:
						d.WC(ReadLength(d));
						break;
				}
			}
		}
		/// <summary>
		/// Rejects negative lengths and lengths above d.A() before they are cast to int.
		/// </summary>
		private static int ReadLength(PacketBuffer3 d)
		{
			long n = d.ReadVarInt();
			if (n < 0L || n > d.A())
			{
				throw new ArchiveException(-1, "invalid transport parameter length");
			}
			return (int)n;
		}
		/// <summary>
		/// The value from GetBuffer is range-checked: a negative value throws, and one above
		/// int.MaxValue is clamped, so 3000000000 becomes 2147483647.
		/// </summary>
		private static int ReadIntValue(PacketBuffer3 d)
		{
			long v = d.GetBuffer();
			if (v < 0L)
			{
				throw new ArchiveException(-1, "invalid transport parameter value");
			}
			return v > int.MaxValue ? int.MaxValue : (int)v;
		}
		/// <summary>
		/// preferred_address is printed as a fixed placeholder.
		/// </summary>
		public override string ToString()
		{
			return ("original_destination_connection_id(" + HexUtil.ToHex(this.OriginalDestinationConnectionId) + ") max_idle_timeout(" + this.MaxIdleTimeout + ") stateless_reset_token(" + HexUtil.ToHex(this.StatelessResetToken) + ") max_udp_payload_size(" + this.MaxUdpPayloadSize + ") initial_max_data(" + this.InitialMaxData + ") initial_max_stream_data_bidi_local(" + this.InitialMaxStreamDataBidiLocal + ") initial_max_stream_data_bidi_remote(" + this.InitialMaxStreamDataBidiRemote + ") initial_max_stream_data_uni(" + this.InitialMaxStreamDataUni + ") initial_max_streams_bidi(" + this.InitialMaxStreamsBidi + ") initial_max_streams_uni(" + this.InitialMaxStreamsUni + ") ack_delay_exponent(" + this.AckDelayExponent + ") max_ack_delay(" + this.MaxAckDelay + ") disable_active_migration(" + this.DisableActiveMigration + ") preferred_address(...) active_connection_id_limit(" + this.ActiveConnectionIdLimit + ") initial_source_connection_id(" + HexUtil.ToHex(this.InitialSourceConnectionId) + ") retry_source_connection_id(" + HexUtil.ToHex(this.RetrySourceConnectionId) + ")");
		}
	}
}
