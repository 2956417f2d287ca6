/*
 * Wraps a stream for writing only: Fa and IM pass bytes to the stream, Bv flushes it and yI closes
 * it. The reading and positioning members do nothing or return -1, and the flag methods return
 * false except BN. The path constructors open the file with FileMode.Append unless append is
 * false; then FileMode.Create truncates an existing file. SMp builds this class for its writing
 * paths and for local input streams.
 */
using System.IO;							  
using CUpd;
using CSBC;
using CKpl;
using CXy;
using CSGQ;

namespace rxo220u {
	internal class SMA:SMS, IX {								

		public SMA(string path) : this(path, true) {						
		}

		public SMA(string path, bool append) {							
			if(append) {
				this.stream=new FileStream(path, FileMode.Append);
			} else {
				this.stream=new FileStream(path, FileMode.Create);
			}
		}

		private System.IO.Stream stream;

		/// <summary>
		/// yI closes whatever stream is passed here.
		/// </summary>
		public SMA(Stream target) {							 
	this.stream=target;
}

		public bool By() {
			bool result=false;
			return result;
		}

		public bool Ba() {
			bool result=false;
			return result;
		}

		public bool BN() {
			bool result=true;
			return result;
		}

		public bool Be() {
			bool result=false;
			return result;
		}

		public bool Bo() {
			bool result=false;
			return result;
		}

		public void Nt(long offset, SMB origin) {
		}

		public int Fy(byte[] buffer) {
			int result=-1;
			return result;
		}

		public int Ik(byte[] buffer, int offset, int count) {
			int result=-1;
			return result;
		}

		public void Fa(byte[] buffer) {
			// A null buffer throws at buffer.Length before the stream is touched.
			this.IM(buffer, 0, buffer.Length);
		}

		public void IM(byte[] buffer, int offset, int count) {
			this.stream.Write(buffer, offset, count);
		}

		public void FN(long count) {
		}

		public void Fe(long count) {
		}

		public void Fo(int position) {
		}

		public void Br() {
		}

		public void yI() {
			this.stream.Close();
		}

		public void Bv() {
			this.stream.Flush();
		}

		public long Bu() {
			long result=-1;
			return result;
		}
	}

}
