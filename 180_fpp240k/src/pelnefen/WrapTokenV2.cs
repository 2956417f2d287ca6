/*
 * Sends and receives MessageTokenV2 data. When sending, the constructor takes a 16-byte confounder
 * from hu.P and forces non-confidential mode when context.C() is false. It then signs and forms
 * TokenData, either as the data followed by the checksum or as CipherHelper.E output over the
 * confounder, header and data. When receiving, the base constructor parses the token; GetData then
 * copies or decrypts the data and returns only the message bytes. Encode writes the header and
 * then TokenData.
 */
namespace pelnefen {
	using System;

	internal class WrapTokenV2 : MessageTokenV2 {
		private byte[] confounder = null;

		public WrapTokenV2 ( int tokenId, byte[] data, int offset, int length, QKn context, QKc prop)
			: base( tokenId, context, prop) {
			this.confounder = hu.P(16);
			if (!context.C()) {
				prop.W( false);
			}
			this.GenSignAndSeqNumber( data, offset, length, prop);
			if (!prop.C()) {
				base.TokenData = new byte[length + base.Checksum.Length];
				Frm.d( data, offset, base.TokenData, 0, length);
				Frm.d( base.Checksum, 0, base.TokenData, length, base.Checksum.Length);
			} else {
				base.TokenData = base.CipherHelper.E(this.confounder, base.header.Bytes, data, offset, length, base.KeyUsage);
			}
		}

		public WrapTokenV2 ( byte[] tokenBytes, QKn context, QKc prop)
            : base( tokenBytes, context, prop) {
		}

		public byte[] GetData () {
			byte[] array = new byte[base.TokenDataLength];
			int num = this.GetData( array, 0);
			// The buffer is sized to the whole data block, and the result is trimmed to the
			// message length returned by the helper.
			byte[] array2 = new byte[num];
			Frm.d( array, 0, array2, 0, num);
			byte[] result = array2;
			return result;
		}

        public byte[] Encode () {
			QsO qsO = new QsO();
			this.Encode( qsO);
            byte[] result = qsO.cO();
            return result;
        }

		private int GetData (byte[] buffer, int offset) {
			int num;
			if (base.Prop.C()) {
				// For confidential data, the message length is TokenDataLength minus 16, minus
				// another 16, minus the checksum length; for example, 100 bytes with a 12-byte
				// checksum leave 56.
				num = base.TokenDataLength - 16 - 16 - QKj.J( base.Context.Q());
				if (num < 0) {
					throw new System.ArgumentException("Defective Wrap token length");
				}
				base.CipherHelper.b( this, base.TokenData, 0, base.TokenData.Length, buffer, offset, base.KeyUsage);
			} else {
				// For plain data, the message is everything before the trailing checksum and is
				// verified from the copy placed in buffer.
				num = base.TokenDataLength - QKj.J( base.Context.Q());
				if (num < 0) {
					throw new System.ArgumentException("Defective Wrap token length");
				}
				Frm.d( base.TokenData, 0, buffer, offset, num);
				if (!base.VerifySign( buffer, offset, num)) {
					throw new System.ArgumentException("Corrupt checksum in Wrap token");
				}
			}
			int result = num;
			return result;
		}

		public void Encode( QsO writer) {
			base.header.Encode( writer);
			writer.hM( base.TokenData);
		}
	}
}
