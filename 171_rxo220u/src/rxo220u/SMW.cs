/*
 * Wraps a readable stream and keeps its own count J of bytes consumed. The moves FN, Fe and Fo and
 * the remaining count Bu all work from J. The path constructors use FileMode.Open, read access and
 * FileShare.Read, so a missing file throws and other readers can still open it. Fy and Ik add each
 * Read count to J, Nt seeks only on a seekable stream, and the write and flush members do nothing.
 */
using System.IO;								
using CKpl;
using Microsoft.VisualBasic.CompilerServices;
using CSBC;
using CXy;
using CSGQ;

namespace rxo220u {						 
	internal class SMW:SMS, IX {					

		protected internal Stream V;
		protected internal int t;
		/// <summary>
		/// Must track V.Position, since FN and Fe set Position from it rather than from the stream.
		/// </summary>
		protected internal long J=0L;

		public SMW(string path) {   
			FileAccess access=FileAccess.Read;
			FileShare share=FileShare.Read;
			FileMode mode=FileMode.Open;
			Stream stream=File.Open(path, mode, access, share);
			Init(stream, int.MaxValue);
		}

		public SMW(string path, int limit) {	
			FileAccess access=FileAccess.Read;
			FileShare share=FileShare.Read;
			FileMode mode=FileMode.Open;
			Stream stream=File.Open(path, mode, access, share);
			Init(stream, limit);
		}							   

		public SMW(Stream stream) {							  
			Init(stream, int.MaxValue);
		}

		private void Init(Stream stream, int limit) {									   
			this.V=stream;
			this.t=limit;			
			this.CheckSeekable();				
		}

		private void CheckSeekable() {								 
			if(By()) {
			}
		}

		public bool By() {
			bool result=V.CanSeek;
			return result;
		}

		public bool Ba() {
			bool result=true;
			return result;
		}

		public bool BN() {
			bool result=false;
			return result;
		}

		public bool Be() {
			bool result=true;
			return result;
		}

		public bool Bo() {
			bool result=true;
			return result;
		}

		public void Nt(long offset, SMB origin) {
			if(By()) {
				SMB value=origin;
				switch(value) {
					case SMB.CURRENT:
						V.Seek(offset, SeekOrigin.Current);
						break;
					case SMB.FIRST:
						V.Seek(offset, SeekOrigin.Begin);
						break;
					case SMB.LAST:
						V.Seek(offset, SeekOrigin.End);
						break;
				}
				// Reading Position back keeps J right for every origin, including End, where the
				// offset alone does not give the new position.
				this.J = V.Position;
			} else {
				throw new IOException("Seek/reset is not supported.");
			}
		}

		public int Fy(byte[] buffer) {
			int read=V.Read(buffer, 0, buffer.Length);
			this.J+= read==-1 ? 0 : read;
			int result=read;
			return result;
		}

		public int Ik(byte[] buffer, int offset, int count) {										 
			int read=V.Read(buffer, offset, count);			
			this.J+= read==-1 ? 0 : read;
			int result=read;
			return result;
		}

		public void Fa(byte[] buffer) {
		}

		public void IM(byte[] buffer, int offset, int count) {
		}

		public void FN(long count) {
			this.J+=count;
			V.Position=this.J;	
		}

		public void Fe(long count) {
			this.J-=count;
			V.Position=this.J;
		}

		/// <summary>
		/// Uses the relative moves, e.g. with J 100, Fo(40) calls Fe(60) and Fo(150) calls FN(50).
		/// An equal value calls Fe(0), which still writes Position.
		/// </summary>
		public void Fo(int position) {
			if(position > this.J) {
				FN(position-this.J);
			} else {
				Fe(this.J-position);
			}
		}

		public void Br() {
			Fo(0);
		}

		public void yI() {
			V.Close();
		}

		public void Bv() {
		}

		/// <summary>
		/// Bytes left after J, e.g. Length 1000 and J 250 give 750. Length throws
		/// NotSupportedException on a stream that cannot seek.
		/// </summary>
		public long Bu() {
			long result=V.Length-this.J;
			return result;
		}
	}

}
