/*
 * Builds or parses the 16-byte header used by MessageTokenV2 and copies parsed fields into the
 * owning token. When building, it places the token id at byte 0, the confidential flag as bit 2 of
 * byte 2 and 0xFF at byte 3. Bytes 4 to 7 are zero for id 1284 and 0xFF for 1028, and the sequence
 * number starts at byte 12. When parsing, it requires bit 1 of byte 2. It sets Prop.W from the
 * confidential bit, which counts only for id 1284. For that id it also checks the 0xFF filler and
 * reads Ec and Rrc from bytes 4 and 6.
 */
namespace pelnefen {
	using System;

	internal class WrapTokenHeader {
        public int TokenId;
        public byte[] Bytes;

		public WrapTokenHeader( int tokenId, bool confidential, MessageTokenV2 token) {
			TokenId = tokenId;
			Bytes = new byte[16];
			QsG.B(Bytes, 0, TokenId);
            int n = confidential ? 2 : 0;
            Bytes[2] = (byte)n;
            Bytes[3] = byte.MaxValue;
            if (TokenId == 1284) {
                Bytes[4] = 0;
                Bytes[5] = 0;
                Bytes[6] = 0;
                Bytes[7] = 0;
            } else if (TokenId == 1028) {
                for (int j = 4; j < 8; j++)  {
                    Bytes[j] = byte.MaxValue;
                }
			}
			QsG.l(Bytes, 12, token.SeqNumber);
		}

		public WrapTokenHeader( Qsj reader, MessageTokenV2 token) {
			this.Bytes = reader.th(16);
			this.TokenId = QsW.r(this.Bytes, 0);
            int num = 1;
			if ((Bytes[2] & 1) != num) {
				throw new System.ArgumentException("GSS Wrap Token Acceptor Flag Error!");
			}
			int num2 = Bytes[2] & 2;
			if (num2 == 2 && TokenId == 1284) {
				token.Prop.W(true);
			} else {
				token.Prop.W(false);
			}
			if (this.TokenId == 1284) {
				if ((Bytes[3] & 255) != 255) {
					throw new System.ArgumentException("GSS Wrap Token Defective Token Filler!");
				}
				token.Ec = QsW.r(Bytes, 4);
				token.Rrc = QsW.r(Bytes, 6);
			}
			token.Prop.C(0);
			// The received sequence number overwrites the one on the owning token.
			token.SeqNumber = QsW.l(Bytes, 12);
		}

		public void Encode( QsO writer) {
			writer.hM(this.Bytes);
		}
	}
}
