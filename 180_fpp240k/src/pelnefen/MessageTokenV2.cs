/*
 * Handles a token form in which a 16-byte WrapTokenHeader comes before a data block holding either
 * plaintext followed by a checksum, or ciphertext. The sending constructor takes the sequence
 * number from the context; GenSignAndSeqNumber then builds the header and, when not confidential,
 * the checksum. The parsing constructor reads the header, which fills Ec, Rrc, SeqNumber and Prop,
 * and then a length-prefixed data block. It undoes the Rrc rotation and, when not confidential,
 * splits off the trailing checksum for VerifySign. Checksums cover the data followed by the header
 * bytes, and only etypes 17 and 18 are accepted.
 */
using System;

namespace pelnefen {

	internal class MessageTokenV2 {
		public int TokenId;
		protected WrapTokenHeader header = null;
		public QKn Context;
		public QKj CipherHelper;
		public QKc Prop = null;
		public int KeyUsage = 0;
		/// <summary>
		/// Ec must equal the checksum length for non-confidential tokens; Rrc is the rotation
		/// applied to TokenData.
		/// </summary>
		public int Ec = 0;
		public int Rrc = 0;
		public int SeqNumber;
		public byte[] TokenData;
		public int TokenDataLength;
		public byte[] Checksum;

		public MessageTokenV2( int tokenId, QKn context, QKc prop ) {
			this.TokenId = tokenId;
			this.Context = context;
			this.Prop = prop;
			this.CipherHelper = context.T();
			this.SeqNumber = context.G();
		}

		public MessageTokenV2( byte[] tokenBytes, QKn context, QKc prop ) {
			this.Context = context;
			this.Prop = prop;
			this.CipherHelper = context.T();
			Qsj reader = new Qsj(tokenBytes);
			this.header = new WrapTokenHeader(reader, this);
			this.TokenId = this.header.TokenId;
			// Only token id 1284 is accepted when parsing, and it uses key usage 22; the sending
			// side uses 24.
			bool flag = this.TokenId == 1284;
			if (flag) {
				this.KeyUsage = 22;
			} else {
				throw new System.ArgumentException("Unsupported Token (" + this.TokenId + ").");
			}
			this.TokenDataLength = reader.ck();
			if (this.TokenDataLength <= 0) {
				throw new System.ArgumentException(QKn.l(this.TokenId) + " : token data length incorrect!");
			}
			if (this.Rrc < 0) {
				throw new System.ArgumentException(QKn.l(this.TokenId) + " : RRC incorrect!");
			}
			this.TokenData = reader.th(this.TokenDataLength);
			// Rotation must be undone before the checksum is taken from the end of TokenData.
			this.Rotate();
			flag = !prop.C();
			if (flag) {
				int num = QKj.J(context.Q());
				if (num < 0 || num > this.TokenDataLength) {
					throw new System.ArgumentException(QKn.l(this.TokenId) + " : token data length incorrect!");
				}
				this.Checksum = new byte[num];
				// The checksum is the last num bytes of TokenData, and the header's EC field must
				// equal num.
				Frm.d(this.TokenData, this.TokenDataLength - num, this.Checksum, 0, num);
				flag = num != this.Ec;
				if (flag) {
					throw new System.ArgumentException(QKn.l(this.TokenId) + " : EC incorrect!");
				}
			}
		}

		/// <summary>
		/// Left-rotates TokenData by Rrc modulo its length, and stores the reduced Rrc. For
		/// example, with length 10 and Rrc 3, bytes 3 to 9 come first, followed by bytes 0 to 2. A
		/// multiple of the length leaves the data as it is.
		/// </summary>
		private void Rotate() {
			if (this.TokenDataLength <= 0 || this.Rrc < 0) {
				throw new System.ArgumentException("GSS Wrap Token RRC or length incorrect!");
			}
			bool flag = this.Rrc % this.TokenDataLength == 0;
			if (!flag) {
				this.Rrc %= this.TokenDataLength;
				byte[] array = new byte[this.TokenDataLength];
				Frm.d(this.TokenData, this.Rrc, array, 0, this.TokenDataLength - this.Rrc);
				Frm.d(this.TokenData, 0, array, this.TokenDataLength - this.Rrc, this.Rrc);
				this.TokenData = array;
			}
		}

		protected bool VerifySign (byte[] data, int offset, int length) {
			byte[] array = this.GetChecksum(data, offset, length);
			bool result;
			if (QKj.B(array, this.Checksum)) {
				result = true;
			} else {
				result = false;
			}
			return result;
		}

		/// <summary>
		/// GetChecksum zeroes header bytes 4 to 7 before hashing, so the EC field in bytes 4 and 5
		/// is filled with the big-endian checksum length only afterwards.
		/// </summary>
		protected void GenSignAndSeqNumber(byte[] data, int offset, int length, QKc prop) {
			this.Prop.C(0);
			this.header = new WrapTokenHeader(this.TokenId, prop.C(), this);
			this.KeyUsage = 24;
			if (!prop.C()) {
				this.Checksum = this.GetChecksum(data, offset, length);
                this.header.Bytes[4] = (byte)(this.Checksum.Length >> 8);
                this.header.Bytes[5] = (byte)this.Checksum.Length;
			}
		}

		private byte[] GetChecksum (byte[] data, int offset, int length) {
			// Without the confidential flag, bytes 4 to 7 of the header are zeroed in place, so
			// both sides compute the checksum with zero EC and RRC values.
			if ((this.header.Bytes[2] & 2) == 0 && this.TokenId == 1284) {
				this.header.Bytes[4] = 0;
				this.header.Bytes[5] = 0;
				this.header.Bytes[6] = 0;
				this.header.Bytes[7] = 0;
			}
			byte[] result = this.CalculateChecksum(this.header.Bytes, data, offset, length, this.KeyUsage);
 			return result;
		}

		/// <summary>
		/// The input is the data followed by the header; for example, 5 data bytes and a 16-byte
		/// header make 21 bytes.
		/// </summary>
		private byte[] CalculateChecksum(byte[] headerBytes, byte[] data, int offset, int length, int keyUsage) {
			int num = ((headerBytes != null) ? headerBytes.Length : 0) + length;
			byte[] array = new byte[num];
			Frm.d(data, offset, array, 0, length);
			bool flag = headerBytes != null;
			if (flag) {
				Frm.d(headerBytes, 0, array, length, headerBytes.Length);
			}
			byte[] result;
			switch (this.Context.Q()) {
			case 17:
			case 18:
                result = this.CipherHelper.S(this.Context.F(), keyUsage, array, 0, num);
				break;
			default:
				throw new System.ArgumentException("Unsupported etype: " + this.Context.Q());
			}
			return result;
		}
	}
}
