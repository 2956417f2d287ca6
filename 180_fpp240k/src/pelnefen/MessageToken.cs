/*
 * Builds and checks a token in which a framing header, a token header, an encrypted 8-byte
 * sequence number and a checksum come before the data. One constructor prepares a token for
 * sending and takes the sequence number and confidentiality flag from the context. The other
 * parses received bytes, in order, into those header fields. A sender calls GenSignAndSeqNumber
 * and then EncodeHeader; a receiver calls VerifySignAndSeqNumber. Both paths compute the checksum
 * through GetChecksum and CalculateChecksum, and the sequence number is encrypted by the cipher
 * helper with that checksum as input, so the checksum must exist first.
 */
namespace pelnefen {
	using System;

	internal abstract class MessageToken {
		protected int seqNumber;
		protected QKj cipherHelper;
		public QKn Context;
		public QKy GssHeader = null;
		public QKK TokenHeader = null;
		public QKc Prop = null;
		public int TokenId = 0;
		public byte[] Checksum = null;
		public byte[] EncSeqNumber = null;
		public byte[] SeqNumberData = null;
		public static byte[] ZeroBytes = new byte[8];
		/// <summary>
		/// Set from context.C() only in the sending constructor; when false, the sending path
		/// forces Prop.W(false).
		/// </summary>
		private bool confState = true;

		/// <summary>
		/// Size of the data part after the token fields; EncodeHeader adds it to GetTokenSize to
		/// size the framing header.
		/// </summary>
		protected abstract int GetDataSize ();

		protected MessageToken( int tokenId, QKn context, QKc prop) {
			TokenId = tokenId;
			Prop = prop;
			Context = context;
			confState = context.C();
			cipherHelper = context.T();
			// Captured once here and written into SeqNumberData by GenSignAndSeqNumber.
			seqNumber = context.G();
		}

		/// <summary>
		/// Fields are read in a fixed order, so the reader ends positioned at the data part.
		/// </summary>
		protected MessageToken( byte[] tokenBytes, QKn context, QKc prop) {
			Prop = prop;
			Context = context;
			cipherHelper = context.T();
			Qsj reader = new Qsj(tokenBytes);
			GssHeader = new QKy(reader);
			if (!confState) {
				prop.W(false);
			}
			TokenHeader = new QKK(reader, prop);
			// The encrypted sequence number is always 8 bytes; the checksum length comes from
			// QKj.J for the context's Q() value.
			EncSeqNumber = reader.th(8);
			Checksum = reader.th(QKj.J(context.Q()));
		}

		/// <summary>
		/// EncSeqNumber and Checksum must already be set by GenSignAndSeqNumber; otherwise null
		/// arrays are written.
		/// </summary>
		public void EncodeHeader ( QsO writer) {
			QKy gssHeader = new QKy(GetTokenSize() + GetDataSize());
			TokenHeader = new QKK(513, Prop, cipherHelper);
			gssHeader.Q(writer);
			TokenHeader.d(writer);
			writer.hM(EncSeqNumber);
			writer.hM(Checksum);
		}

		/// <summary>
		/// Fixed 16 bytes plus the checksum length; for example a checksum length of 8 gives 24.
		/// </summary>
		protected int GetTokenSize () {
			int num = 0;
			num = 16 + QKj.J(this.Context.Q());
			return num;
		}

		/// <summary>
		/// Reads the sequence number from SeqNumberData with QsW.l when Q() is 23 and QsW.B
		/// otherwise, matching the QsG.l and QsG.K writers in GenSignAndSeqNumber.
		/// </summary>
		public int GetSequenceNumber() {
			int result;
			if (this.Context.Q() == 23) {
                result = QsW.l(this.SeqNumberData, 0);
			} else {
                result = QsW.B(this.SeqNumberData, 0);
			}
			return result;
		}

		/// <summary>
		/// A checksum mismatch throws instead of returning false. The sequence bytes are then
		/// decrypted with the freshly computed checksum, and the result is true only when bytes 4
		/// to 7 are all 0xFF.
		/// </summary>
		protected bool VerifySignAndSeqNumber (byte[] confounder, byte[] data, int offset, int length, byte[] padding) {
			byte[] computed = this.GetChecksum(confounder, data, offset, length, padding);
			if (!QKj.B(computed, this.Checksum)) {
				throw new System.ArgumentException("GSS Checksum verify failed.");
			}
			this.SeqNumberData = this.cipherHelper.m(computed, this.EncSeqNumber, 0, 8);
			byte b2 = byte.MaxValue;
			bool result;
			if (this.SeqNumberData[4] == b2 && this.SeqNumberData[5] == b2 && this.SeqNumberData[6] == b2 && this.SeqNumberData[7] == b2) {
				result = true;
				return result;
			}
			result = false;
			return result;
		}

		protected void GenSignAndSeqNumber(byte[] confounder, byte[] data, int offset, int length, byte[] padding) {
			this.Prop.C(0);
			if (!this.confState) {
				this.Prop.W(false);
			}
			// The header must be rebuilt before GetChecksum, because the checksum covers the
			// header's K bytes.
			this.TokenHeader = new QKK(513, this.Prop, this.cipherHelper);
			this.Checksum = this.GetChecksum(confounder, data, offset, length, padding);
			this.SeqNumberData = new byte[8];
			if (this.Context.Q() == 23) {
				QsG.l(this.SeqNumberData, 0, this.seqNumber);
			} else {
				QsG.K(this.SeqNumberData, 0, this.seqNumber);
			}
			// The checksum is passed to the cipher helper along with the sequence bytes, which is
			// why it is computed first.
			this.EncSeqNumber = this.cipherHelper.u(this.Checksum, this.SeqNumberData, 0, 8);
		}

		/// <summary>
		/// The prefix is the header's K bytes, followed by the confounder when one is given;
		/// padding becomes the suffix.
		/// </summary>
		private byte[] GetChecksum (byte[] confounder, byte[] data, int offset, int length, byte[] padding) {
			byte[] array = this.TokenHeader.K;
			byte[] array2 = confounder;
			byte[] array3 = array;
			if (array2 != null) {
				array3 = new byte[array.Length + array2.Length];
				Frm.d(array, 0, array3, 0, array.Length);
				Frm.d(array2, 0, array3, array.Length, array2.Length);
			}
            // The header's A value selects the signing algorithm, and its l value selects the key
            // usage in CalculateChecksum.
            byte[] result = this.CalculateChecksum(this.TokenHeader.A, array3, padding, data, offset, length, this.TokenHeader.l);
			return result;
		}

		/// <summary>
		/// Dispatches on signAlg. A value of 0 gives MD5 over prefix, data and suffix. A value of
		/// 4352 gives a keyed checksum cut to 8 bytes. Values 512 and 1024 throw. Any other value
		/// returns the data array itself.
		/// </summary>
		private byte[] CalculateChecksum (int signAlg, byte[] prefix, byte[] suffix, byte[] data, int offset, int length, int sealAlg) {
			byte[] result;
			switch (signAlg) {
			case 0: {
                    QsO qsO = new QsO();
                    qsO.hM(prefix);
                    qsO.yy(data, offset, length);
                    if (suffix != null) {
                    	qsO.hM(suffix);
                    }
                    result = hu.r("MD5", qsO.cO());
                    return result;
                }
			case 4352: {
                    byte[] buffer;
                    int bufferOffset;
                    int bufferLength;
                    // With no prefix or suffix, the caller's buffer is used directly and nothing
                    // is copied.
                    if (prefix == null && suffix == null) {
                        buffer = data;
                        bufferLength = length;
                        bufferOffset = offset;
                    } else {
                        int prefixLength = (prefix == null) ? 0 : prefix.Length;
                        int suffixLength = (suffix == null) ? 0 : suffix.Length;
                        bufferLength = prefixLength + length + suffixLength;
                        buffer = new byte[bufferLength];
                        int pos = 0;
                        if (prefix != null) {
                            Frm.d(prefix, 0, buffer, 0, prefix.Length);
                            pos = prefix.Length;
                        }
                        Frm.d(data, offset, buffer, pos, length);
                        pos += length;
                        if (suffix != null) {
                            Frm.d(suffix, 0, buffer, pos, suffix.Length);
                        }
                        bufferOffset = 0;
                    }
					// Usage 23 is mapped to 13 by MapUsage; when sealAlg is 257, usage 15 is used
					// and passes through MapUsage unchanged.
					int usage = 23;
					if (sealAlg == 257) {
						usage = 15;
					}
					byte[] fullChecksum = this.GetRc4HmacChecksum(this.Context.F(), usage, buffer, bufferOffset, bufferLength);
					// Only the first 8 of the 16 checksum bytes are kept.
					byte[] array4 = new byte[8];
					Frm.d(fullChecksum, 0, array4, 0, array4.Length);
                    result = array4;
                    return result;
                }
			case 512:
			case 1024: {
					QsO qsO = new QsO();
					qsO.hk(signAlg);
					// The message shows the algorithm value as written by hk and formatted by
					// hP.Nd.
					throw new System.ArgumentException("Deprecate encrypt type. (SGN ALG [" + hP.Nd(qsO.cO()) + "])");
				}
			}
			result = data;
			return result;
		}

		/// <summary>
		/// First derives a signing key by applying HMACMD5 with the context key to the label
		/// "signaturekey" plus one zero byte. Next it takes MD5 over the 4-byte usage and the data,
		/// then applies HMACMD5 with the signing key to that digest. A result longer than 16 bytes
		/// is cut to 16; a shorter one throws.
		/// </summary>
		private byte[] GetRc4HmacChecksum( byte[] key, int usage, byte[] data, int offset, int length) {
			byte[] signKey = null;
			try {
				byte[] bytes = hP.EN("signaturekey");
				// The extra trailing byte stays zero, so the label ends in a zero byte.
				byte[] array = new byte[bytes.Length + 1];
				Frm.d(bytes, 0, array, 0, bytes.Length);
                signKey = yG.I("HMACMD5", key, array);
            }
			catch (System.Exception inner) {
				throw new System.ArgumentException("Calculate rc4hmac Checkum Failed!", inner);
			}
			byte[] usageBytes = this.GetUsageBytes(usage);
			QsO qsO = new QsO();
			qsO.hM(usageBytes);
			qsO.yy(data, offset, length);
			byte[] cO = qsO.cO();
			byte[] array2 = hu.r("MD5", cO);
			byte[] array3 = yG.I("HMACMD5", signKey, array2);
			byte[] result;
			if (array3.Length == 16) {
				result = array3;
			} else {
				if (array3.Length > 16) {
					byte[] array4 = new byte[16];
					Frm.d(array3, 0, array4, 0, array4.Length);
					result = array4;
				} else {
					throw new System.ArgumentException(string.Concat(new object[]
					{
					"rc4hmac: checksum size too short: ",
					array3.Length,
					"; expecting : 16"
					}));
				}
			}
			return result;
		}

		/// <summary>
		/// Writes the mapped usage in little-endian order; for example, 13 becomes {13, 0, 0, 0}.
		/// </summary>
		private byte[] GetUsageBytes( int usage) {
			int num = this.MapUsage( usage);
			byte[] array = new byte[4];
            array[0] = (byte)(num & 255);
            array[1] = (byte)(num >> 8 & 255);
            array[2] = (byte)(num >> 16 & 255);
            array[3] = (byte)(num >> 24 & 255);
			return array;
		}

		/// <summary>
		/// Maps 3 and 9 to 8 and 23 to 13; all other usages pass through unchanged.
		/// </summary>
		private int MapUsage( int usage) {
			int result;
			switch (usage) {
			case 3:
				result = 8;
				break;
			case 9:
				result = 8;
				break;
			case 23:
				result = 13;
				break;
			default:
				result = usage;
				break;
			}
			return result;
		}
	}
}
