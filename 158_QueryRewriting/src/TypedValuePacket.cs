/*
 * Base for packets that carry a single value of one declared kind, stored through the base class
 * byte accessors. Initialize or InitializeWithFlag sets the packet tag and the value kind. Every
 * typed getter and setter first checks that kind and throws 111 on a mismatch, so a subclass can
 * use only the accessor pair it declared. Setters encode the value into bytes, pass them to B and
 * then call N.
 */
using System;

namespace QueryRewriting
{
	internal class TypedValuePacket : Failure {
		internal const int VALUE_STRING = 1;
		internal const int VALUE_TIME = 2;
		internal const int VALUE_KEY_ID = 3;
		internal const int VALUE_BYTES = 4;
		internal const int VALUE_BOOLEAN = 5;
		internal const int VALUE_TIME_IN_SECONDS = 6;

		/// <summary>
		/// Stays zero until an Initialize call. Zero matches none of the VALUE_ constants, so every
		/// typed accessor throws and ToString reports an unknown value type.
		/// </summary>
		private int nPosValueType;
		/// <summary>
		/// Number of tabs ToString writes before the value line.
		/// </summary>
		protected internal int indentLevel;
		private TextBuffer tmp = new TextBuffer();
	
		public TypedValuePacket() {
			nPosValueType = 0;
			indentLevel = 1;
		}
	    //Properties
		public void Initialize(int pnTag, int pnValueType) {
			k(pnTag);
			nPosValueType = pnValueType;
		}
		public void InitializeWithFlag(int pnTag, int pnValueType, bool pbBufCrypt) {
			h(pnTag, pbBufCrypt);
			nPosValueType = pnValueType;
		}
		public string GetString() {
			checkValueType(VALUE_STRING);
			tmp.v();
			CryptoUtil.N(tmp, r(), 0, u());
			string sAns;
			sAns = tmp.L();
			return sAns;
		}
		public void SetString(string pbstrValue) {
			ByteBuffer bufValue = new ByteBuffer();
			checkValueType(VALUE_STRING);
			CryptoUtil.iD(bufValue, pbstrValue);
			B(bufValue.u(), bufValue.D());
			//resetting handler
			N();
		}
		public long GetTime() {
			checkValueType(VALUE_TIME);
			fu();
			// Falls back to CryptoUtil.iD() when fC() is false, instead of reading the stored
			// time.
			long lAns = (fC()) ? fG() : CryptoUtil.iD();
			return lAns;
		}
		public void SetTime(long plValue) {
			TextBuffer buf = new TextBuffer();
			checkValueType(VALUE_TIME);
			Failure.P(buf, plValue);
			B(buf.M(), buf.q());
			//resetting handler
			N();
		}
		public uint GetTimeSeconds() {
			uint uRtn;
			checkValueType(VALUE_TIME_IN_SECONDS);
			fu();
			// Reads exactly 4 bytes, matching the width that SetTimeSeconds writes.
			uRtn = (uint)base.F(4);
			return uRtn;
		}
		public void SetTimeSeconds(uint puValue) {
			TextBuffer buf = new TextBuffer();
			checkValueType(VALUE_TIME_IN_SECONDS);
			//long value in unsigned integer
			Failure.v(buf, (int)puValue, 4);
			B(buf.M(), buf.q());
			//resetting handler
			N();
		}
		public byte[] GetKeyId() {
			byte[] byteAns;
			checkValueType(VALUE_KEY_ID);
			byteAns = r();
			return byteAns;
		}
		public void SetKeyId(byte[] pbByteStream, int pnValueLen) {
			checkValueType(VALUE_KEY_ID);
			B(pbByteStream, pnValueLen);
			//resetting handler
			N();
		}
		public byte[] GetBytes() {
			byte[] byteAns;
			checkValueType(VALUE_BYTES);
			byteAns = r();
			return byteAns;
		}
		public int GetBytesLength() {
			int nAns;
			checkValueType(VALUE_BYTES);
			nAns = u();
			return nAns;
		}
		public void SetBytes(byte[] pbByteStream, int pnValueLen) {
			checkValueType(VALUE_BYTES);
			B(pbByteStream, pnValueLen);
			//resetting handler
			N();
		}
		public bool GetBool() {
			bool bAns;
			checkValueType(VALUE_BOOLEAN);
			// An empty value reads as false. Otherwise only the first byte counts, so 0x00 is
			// false and 0x02 is true.
			bAns = (u() >= 1 && r()[0] > 0);
			return bAns;
		}
		public void SetBool(bool pnValue) {
			TextBuffer buf = new TextBuffer();
			buf.M((byte)((pnValue) ? 0x01 : 0x00));
			checkValueType(VALUE_BOOLEAN);
			B(buf.M(), 1);
			//resetting handler
			N();
		}
		
		private void checkValueType(int pnValueType) {
			if (pnValueType != nPosValueType) {
                throw new As4Exception(111, "The value type is not match.");
			}
		}

		public override string ToString()
		{
			string sAns;
			base.ToString();
			M.B("\r\n");
			int idx = indentLevel;
		    // With the default indentLevel of 1 this writes one tab, and a level of 0 or less
		    // writes none.
		    while (idx-- > 0) {
				M.D('\t');
			}
			switch (nPosValueType) {
				case VALUE_STRING: {
					M.B("String: ");
					M.B(GetString());
					break;
				}
				case VALUE_TIME: {
					M.B("Time: ");
					CryptoUtil.iY(GetTime(), "dd-MMM-yyyy HH:mm:ss", M); 
					break;
				}
				case VALUE_TIME_IN_SECONDS: {
					M.B("Time(seconds): ");
					M.x(GetTimeSeconds()); 
					break;
				}
				case VALUE_KEY_ID: {
					M.B("KeyId: ");
					// Prints 8 key ID bytes, whatever length was stored.
					CryptoUtil.iS(GetKeyId(), 8, M);
					break;
				}
				case VALUE_BYTES: {
					M.B("Bytes: ");
					CryptoUtil.iS(GetBytes(), GetBytesLength(), M);
					break;
				}
				case VALUE_BOOLEAN: {
					M.B("Bool: ");
					M.B((GetBool()) ? "True" : "False");
					break;
				}
				default: {
					M.B("Unknown value type");
					break;
				}
			} // end switch
			sAns = M.L();
			return sAns;
		}
	}
}
