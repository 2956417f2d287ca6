/*
 * Encodes and decodes QUIC transport parameters as a run of entries, each an identifier, a length
 * and a value. Encode writes a random reserved entry first, then the stream and flow limits, then
 * the entries sent only when they differ from the protocol default or are set. Decode resets the
 * limits, reads entries until the buffer is used up, keeps the ones it recognises and skips the
 * rest.
 */
namespace QueryEngine
{
	internal sealed class TransportParameters
	{
		public byte[] Encode() {
			QuicBuffer writer = new QuicBuffer();
			// Reserved identifiers have the form 31*N+27 and receivers must ignore them; N=2 gives
			// 89. The entry then carries a length from RandomBelow(16) and that many random bytes.
			int num = 27 + 31 * RandomHexUtil.RandomBelow(100);
			int num2 = RandomHexUtil.RandomBelow(16);
			writer.WriteVarInt((long)num);
			writer.WriteVarInt((long)num2);
			writer.WriteBytes(CryptoHelper.GenerateRandomBytes(num2));
			writer.WriteVarIntPair(5L, (long)this.InitialMaxStreamDataBidiLocal);
			writer.WriteVarIntPair(6L, (long)this.InitialMaxStreamDataBidiRemote);
			writer.WriteVarIntPair(7L, (long)this.InitialMaxStreamDataUni);
			writer.WriteVarIntPair(4L, (long)this.InitialMaxData);
			writer.WriteVarIntPair(8L, (long)this.InitialMaxStreamsBidi);
			writer.WriteVarIntPair(9L, (long)this.InitialMaxStreamsUni);
			writer.WriteVarIntPair(1L, (long)this.MaxIdleTimeout);
			writer.WriteVarIntPair(3L, (long)this.MaxUdpPayloadSize);
			// The protocol defaults are 25 ms for max_ack_delay and 3 for ack_delay_exponent, so
			// these entries are left out at those values. With the field default of 26,
			// max_ack_delay is sent unless it is changed to 25.
			if (this.MaxAckDelay != 25)
			{
				writer.WriteVarIntPair(11L, (long)this.MaxAckDelay);
			}
			if (this.AckDelayExponent != 3)
			{
				writer.WriteVarIntPair(10L, (long)this.AckDelayExponent);
			}
			// disable_active_migration has no value, so it is written as its identifier and a zero
			// length.
			if (this.DisableActiveMigration)
			{
				writer.WriteVarInt(12L);
				writer.WriteVarInt(0L);
			}
			// The stateless reset token is sent only when it is exactly 16 bytes; any other length
			// is left out.
			if (this.StatelessResetToken.Length == 16)
			{
				writer.WriteVarInt(2L);
				writer.WriteVarInt(16L);
				writer.WriteBytes(this.StatelessResetToken);
			}
			if (this.OriginalDestinationConnectionId.Length > 0)
			{
				writer.WriteVarInt(0L);
				writer.WriteLengthPrefixedBytes(this.OriginalDestinationConnectionId);
			}
			writer.WriteVarIntPair(14L, (long)this.ActiveConnectionIdLimit);
			if (this.InitialSourceConnectionId.Length > 0)
			{
				writer.WriteVarInt(15L);
				writer.WriteLengthPrefixedBytes(this.InitialSourceConnectionId);
			}
			return writer.ToArray();
		}
		public void Decode(byte[] buffer) {
			QuicBuffer reader = new QuicBuffer(buffer);
			// Absent parameters count as 0, except max_udp_payload_size, which gets its protocol
			// default of 65527. AckDelayExponent, MaxAckDelay and the byte-array fields keep the
			// values they had before the call.
			this.MaxIdleTimeout = 0;
			this.MaxUdpPayloadSize = 65527;
			this.InitialMaxData = 0;
			this.InitialMaxStreamDataBidiLocal = 0;
			this.InitialMaxStreamDataBidiRemote = 0;
			this.InitialMaxStreamDataUni = 0;
			this.InitialMaxStreamsBidi = 0;
			this.InitialMaxStreamsUni = 0;
			this.ActiveConnectionIdLimit = 0;
			while (reader.Remaining() > 0)
			{
				// Identifier 13 (preferred_address) and unknown identifiers are skipped by reading
				// their length and discarding that many bytes.
				int num = (int)reader.ReadVarInt();
				switch (num)
				{
				case 0:
					this.OriginalDestinationConnectionId = reader.ReadBytes((int)reader.ReadVarInt());
					break;
				case 1:
					this.MaxIdleTimeout = (int)reader.ReadSizedVarInt();
					break;
				case 2:
					this.StatelessResetToken = reader.ReadBytes((int)reader.ReadVarInt());
					break;
				case 3:
					this.MaxUdpPayloadSize = (int)reader.ReadSizedVarInt();
					break;
				case 4:
					this.InitialMaxData = (int)reader.ReadSizedVarInt();
					break;
				case 5:
					this.InitialMaxStreamDataBidiLocal = (int)reader.ReadSizedVarInt();
					break;
				case 6:
					this.InitialMaxStreamDataBidiRemote = (int)reader.ReadSizedVarInt();
					break;
				case 7:
					this.InitialMaxStreamDataUni = (int)reader.ReadSizedVarInt();
					break;
				case 8:
					this.InitialMaxStreamsBidi = (int)reader.ReadSizedVarInt();
					break;
				case 9:
					this.InitialMaxStreamsUni = (int)reader.ReadSizedVarInt();
					break;
				case 10:
					this.AckDelayExponent = (int)reader.ReadSizedVarInt();
					break;
				case 11:
					this.MaxAckDelay = (int)reader.ReadSizedVarInt();
					break;
				case 12:
					// A non-zero length for disable_active_migration is rejected.
					if (reader.ReadVarInt() != 0L)
					{
						throw new CertificateException(-1, "wrong length for disable_active_migration");
					}
					this.DisableActiveMigration = true;
					break;
				case 13:
					reader.ReadBytes((int)reader.ReadVarInt());
					break;
				case 14:
					this.ActiveConnectionIdLimit = (int)reader.ReadSizedVarInt();
					break;
				case 15:
					this.InitialSourceConnectionId = reader.ReadBytes((int)reader.ReadVarInt());
					break;
				default:
					reader.ReadBytes((int)reader.ReadVarInt());
					break;
				}
			}
		}
		/// <summary>
		/// Lists every field under its protocol parameter name; preferred_address is printed as a
		/// fixed placeholder.
		/// </summary>
		public override string ToString() {
			return string.Concat(new object[]
			{
				"original_destination_connection_id(",
				RandomHexUtil.ToHex(this.OriginalDestinationConnectionId),
				") max_idle_timeout(",
				this.MaxIdleTimeout,
				") stateless_reset_token(",
				RandomHexUtil.ToHex(this.StatelessResetToken),
				") max_udp_payload_size(",
				this.MaxUdpPayloadSize,
				") initial_max_data(",
				this.InitialMaxData,
				") initial_max_stream_data_bidi_local(",
				this.InitialMaxStreamDataBidiLocal,
				") initial_max_stream_data_bidi_remote(",
				this.InitialMaxStreamDataBidiRemote,
				") initial_max_stream_data_uni(",
				this.InitialMaxStreamDataUni,
				") initial_max_streams_bidi(",
				this.InitialMaxStreamsBidi,
				") initial_max_streams_uni(",
				this.InitialMaxStreamsUni,
				") ack_delay_exponent(",
				this.AckDelayExponent,
				") max_ack_delay(",
				this.MaxAckDelay,
				") disable_active_migration(",
				this.DisableActiveMigration,
				") preferred_address(...) active_connection_id_limit(",
				this.ActiveConnectionIdLimit,
				") initial_source_connection_id(",
				RandomHexUtil.ToHex(this.InitialSourceConnectionId),
				") retry_source_connection_id(",
				RandomHexUtil.ToHex(this.RetrySourceConnectionId),
				")"
			});
		}
		/// <summary>
		/// These defaults are what Encode sends when the caller changes nothing.
		/// </summary>
		public byte[] OriginalDestinationConnectionId = SessionBase.EmptyBytes;
		public int MaxIdleTimeout = 30000;
		public byte[] StatelessResetToken = SessionBase.EmptyBytes;
		public int MaxUdpPayloadSize = 1252;
		public int InitialMaxData = 786432;
		public int InitialMaxStreamDataBidiLocal = 524288;
		public int InitialMaxStreamDataBidiRemote = 524288;
		public int InitialMaxStreamDataUni = 524288;
		public int InitialMaxStreamsBidi = 100;
		public int InitialMaxStreamsUni = 100;
		public int AckDelayExponent = 3;
		public int MaxAckDelay = 26;
		public bool DisableActiveMigration = false;
		public int reservedUnused = 0;
		public int ActiveConnectionIdLimit = 4;
		public byte[] InitialSourceConnectionId = SessionBase.EmptyBytes;
		public byte[] RetrySourceConnectionId = SessionBase.EmptyBytes;
	}
}
