/*
 * Holds a literal payload with a format code, file name and modification time, and moves it into
 * and out of a packet body. WriteBody emits the format, the name length, the name, the time and
 * the data in that order. ReadBody reads the same order back and takes every remaining byte as
 * data. The default format is 98, and the time comes from CryptoUtil.iD.
 */
namespace QueryRewriting
{
	internal sealed class LiteralDataPacket : EncryptedDataPacket {
		private int nFileFormat;
		private long nLastModDate;
		private TextBuffer strFileName = new TextBuffer();
		private TextBuffer bufData = new TextBuffer();
		
		//Construct
		public LiteralDataPacket() {
			k(11);
            nFileFormat = 98;
            nLastModDate = CryptoUtil.iD();
		}
		
		//Properties
		public int GetFormat() {
			k();
			int nAns = nFileFormat;
			return nAns;
		}
		public void SetFormat(int pnFileFormat) {
			if (this.nFileFormat != pnFileFormat) {
				this.nFileFormat = pnFileFormat;
				((Failure)this).Y();
			}
		}
		public string GetFileName() {
			k();
			string sAns = strFileName.L();
			return sAns;
		}
		public void SetFileName(string pbstrFileName) {
			// A null or empty name is always reassigned and reported, even when the stored name is
			// already empty; any other name only when it differs.
			if (CryptoUtil.iH(pbstrFileName) || !strFileName.z(pbstrFileName)) {
				strFileName.k(pbstrFileName);
				((Failure)this).Y();
			}
		}
		public long GetModificationTime() {
			k();
			long lAns = nLastModDate;
			return lAns;
		}
		public byte[] GetData() {
			k();
			byte[] byteAns = bufData.M();
			return byteAns;
		}
		public int GetDataLength() {
			k();
			int nAns = bufData.q();
			return nAns;
		}
		public void SetData(byte[] pbByteValue, int pnValueLen) {
			bufData.k(pbByteValue, pnValueLen);
			((Failure)this).Y();
		}
		
		//Overrides
		public override int GetHeaderLength()  {
			int nAns = 2;
			return nAns;
		}
		public int GetPacketLength(byte[] buf)  {
			// The second header byte plus 4, so a buf[1] of 0x10 gives 20.
			int nAns = (buf[1] & 0xff) + 4;
			return nAns;
		}
		protected internal override void WriteBody(TextBuffer pBuffer) {
			Failure.v(pBuffer, nFileFormat, 1);

			// An empty name is written as a single zero length byte, followed by no name bytes.
			if (strFileName.q() > 0) {
				byte[] temp = StringHelper.qI(strFileName.L());
				Failure.v(pBuffer, temp.Length, 1);
				Failure.u(pBuffer, strFileName.L());
			} else {
				Failure.v(pBuffer, 0, 1);
			}
			Failure.P(pBuffer, nLastModDate);
			pBuffer.F(bufData.M(), bufData.q());
		}
		protected internal override void ReadBody() {
			nFileFormat = F(1);

			strFileName.v();
			C(strFileName, F(1));

			nLastModDate = fG();
		
			bufData.v();
			s(bufData, -1);//read rest all
		}
		protected internal override void ReadChunk()  {
			base.e = 0;
			this.i = 0;
			int i = 0;
			// At most 131072 bytes are requested. A zero or negative result leaves the pending
			// count at 0, so FlushChunk then passes 0.
			i = j(l, 131072);
			if (i > 0) {
				this.i = i;
			}
		}
		protected internal override void FlushChunk()  {
			x(l, this.i);
			this.i = 0;
		}

		public override string ToString() {
			base.ToString();	
			M.B("\r\n\tFormat: ");
			M.B(CryptoUtil.NQ(GetFormat()));
			M.B("\r\n\tFilename: ");
			M.B(GetFileName());
			M.B("\r\n\tModification Date: ");
			CryptoUtil.iY(GetModificationTime(), "dd-MMM-yyyy HH:mm:ss", M);
			M.B("\r\n\tData: ");
			// Data is not printed when base.W() or v() is true, and the length is added only in
			// the W case.
			if (base.W() || v()) {
				M.B("[Dynamic Data]");
				if (base.W()) {
					M.B(", len = ");
					M.x(o());
				}				
			} else {
				if (GetFormat() == 0x74 || GetFormat() == 0x75) {
					CryptoUtil.N(M, GetData(), 0, GetDataLength());
				} else {
					CryptoUtil.iS(GetData(), GetDataLength(), M);
				}
			}
			string sAns;
			sAns = M.L();
			return sAns;
		}
	}
}
