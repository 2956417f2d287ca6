/*
 * Supplies MessageToken's data part, which is a confounder, the message and padding. When sending,
 * the constructor takes an 8-byte confounder from hu.P, picks padding, and signs at once; Encode
 * writes the header and then either the plain parts or the cipher helper's output. When receiving,
 * the constructor keeps the raw bytes and derives the data size from the framing header. GetData
 * then finds the data after the headers, decrypts or copies it, reads the padding length from the
 * last byte, verifies the checksum and sequence number, and strips the confounder and padding.
 */
namespace pelnefen {
	using System;

	internal class WrapToken : MessageToken {
		public byte[] Token = null;
		public byte[] Data = null;
		public byte[] Confounder = null;
		public byte[] Padding = null;
		private int dataSize = 0;
		private int dataOffset = 0;
		private int dataLength = 0;
		public static byte[][] Pads;

		public WrapToken( int tokenId, byte[] data, int offset, int length, QKn context, QKc prop)
			: base( tokenId, context, prop) {
			this.Confounder = hu.P(8);
			this.Padding = this.GetPadding(length);
			this.dataSize = this.Confounder.Length + length + this.Padding.Length;
			this.dataOffset = offset;
			this.dataLength = length;
			this.Data = data;
			base.Context = context;
			base.Prop = prop;
			this.GenSignAndSeqNumber(this.Confounder, this.Data, offset, length, this.Padding);
		}

		public WrapToken( byte[] tokenBytes, QKn context, QKc prop)
            : base( tokenBytes, context, prop) {
			base.Context = context;
			base.Prop = prop;
			this.Token = tokenBytes;
			// The framing header's total length, minus the token fields, gives the size of
			// confounder, message and padding together.
			this.dataSize = this.GssHeader.l() - this.GetTokenSize();
		}

		public byte[] GetData () {
			// Offset where the data part starts: the framing header's d() value plus the token
			// field size.
			int num = this.GssHeader.d() + base.GetTokenSize();
			// Requires room for at least the confounder and requires the data part to lie inside
			// Token.
			if (this.dataSize < 8 || num < 0 || num > this.Token.Length - this.dataSize) {
				throw new System.ArgumentException("Defective Wrap token length");
			}
			byte[] array = new byte[this.dataSize];
			this.Confounder = new byte[8];
			if (base.Prop.C()) {
				this.cipherHelper.K( this, this.Token, num, this.dataSize, array, 0);
			} else {
				Frm.d( this.Token, num, this.Confounder, 0, 8);
				// The last data byte gives the pad length, and values above 8 are reduced modulo
				// 8, so 10 becomes 2. A result of 0, or a pad longer than the data allows, is
				// rejected.
				int padLength = this.Token[num + this.dataSize - 1] & 255;
				if (padLength > 8) {
					padLength %= 8;
				}
				if (padLength == 0 || this.dataSize - 8 - padLength < 0) {
					throw new System.ArgumentException("Defective Wrap token padding");
				}
				// Padding is taken from the table rather than from the token, and the checksum is
				// verified over those table bytes.
				this.Padding = WrapToken.Pads[padLength];
				Frm.d( this.Token, num + 8, array, 0, this.dataSize - 8 - padLength);
			}
			if (!base.VerifySignAndSeqNumber( this.Confounder, array, 0, this.dataSize - 8 - this.Padding.Length, this.Padding)) {
				throw new System.ArgumentException("Corrupt checksum or sequence number in Wrap token");
			}
			// The message sits at the start of array, so only its length needs trimming.
			byte[] array2 = new byte[this.dataSize - this.Confounder.Length - this.Padding.Length];
			Frm.d( array, 0, array2, 0, array2.Length);
            byte[] result = array2;
			return result;
		}

		public byte[] Encode () {
			QsO qsO = new QsO();
			this.Encode( qsO);
			byte[] result = qsO.cO();
			return result;
		}

		public void Encode( QsO writer) {
			base.EncodeHeader( writer);
			if (!base.Prop.C()) {
				writer.hM( this.Confounder);
				writer.yy( this.Data, this.dataOffset, this.dataLength);
				writer.hM( this.Padding);
			} else {
				this.cipherHelper.I( this, this.Confounder, this.Data, this.dataOffset, this.dataLength, this.Padding, writer);
			}
		}

		protected override int GetDataSize () {
			int result = this.dataSize;
			return result;
		}

		/// <summary>
		/// Q() of 23 always gets 1 byte; otherwise the pad length is 8 - length % 8, always 1 to 8.
		/// For example, 13 gives 3 and 16 gives 8.
		/// </summary>
		private byte[] GetPadding( int length) {
			int num = 0;
			if (base.Context.Q() == 23) {
				num = 1;
			} else {
				num = length % 8;
				num = 8 - num;
			}
            byte[] result = WrapToken.Pads[num];
			return result;
		}

		/// <summary>
		/// Entry n holds n bytes of value n, so the last byte of any pad states its own length;
		/// index 0 is left null.
		/// </summary>
		static WrapToken () {
			byte[][] array = new byte[9][];
			array[1] = new byte[]{ 1 };
			array[2] = new byte[]{ 2,2 };
			array[3] = new byte[]{ 3,3,3 };
			array[4] = new byte[]{ 4,4,4,4 };
			array[5] = new byte[]{ 5,5,5,5,5 };
			array[6] = new byte[]{ 6,6,6,6,6,6 };
			array[7] = new byte[]{ 7,7,7,7,7,7,7 };
			array[8] = new byte[]{ 8,8,8,8,8,8,8,8 };
			WrapToken.Pads = array;
		}
	}
}
