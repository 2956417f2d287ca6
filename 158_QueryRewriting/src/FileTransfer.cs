/*
 * Tracks the state of one file transfer: an in-memory byte buffer, offset and byte counters, and
 * the download or upload CipherStream currently in use. StartDownload checks a local path against
 * the overwrite flag and StartByte, then opens a writer for it. The static OpenForUpload checks
 * and opens a path for reading and seeks to a start offset. UseDownloadStream and UseUploadStream
 * attach streams the caller provides instead. Each of these start paths marks the transfer as not
 * ready, and Close releases the streams and marks it ready again.
 */
using System.IO;
namespace QueryRewriting {
	internal sealed class FileTransfer {
		private byte[] contents=null;
		private long startByte=0;
		private long transferred=0;
		private long totalBytes=0;
		private long progress=0;
		private long uploadedBytes=0;
		private long lastPosition=0;
		private long resumeOffset=0;
		private long contentLength=0;
		/// <summary>
		/// True while no stream is attached; StartDownload and both Use*Stream methods clear it,
		/// and Close sets it back.
		/// </summary>
		private bool ready=true;
		private CipherStream downloadStream=null;
		private CipherStream uploadStream=null;
		/// <summary>
		/// One flag covers both streams, so the most recent StartDownload or Use*Stream call sets
		/// it for both; Close calls VKd on a stream only when it is true.
		/// </summary>
		private bool ownsStreams=true;
		private int statusCode=-1;
		private TimestampFormatter transferInfo=null;
		private string localFile="";
		private string fileName="";
		public IntQueue PendingIds=new IntQueue();
		public long EndByte=0;
		internal FileTransfer(string b, byte[] d) {
			localFile=b;
			contents=d;
		}
		public void SetContents(byte[] b) {
			this.contents=b;
		}
		public byte[] GetContents() {
			byte[] b=this.contents;
			return b;
		}
		public int GetStatusCode() {
			int b=statusCode;
			return b;
		}
		public void SetStatusCode(int b) {
			this.statusCode=b;
		}
		public long GetStartByte() {
			long b=this.startByte;
			return b;
		}
		public void SetStartByte(long b) {
			this.startByte=b;
		}
		public long GetTransferred() {
			long b=this.transferred;
			return b;
		}
		public void SetTransferred(long b) {
			this.transferred=b;
		}
		public long GetTotalBytes() {
			long b=this.totalBytes;
			return b;
		}
		public void SetTotalBytes(long b) {
			this.totalBytes=b;
		}
		public long GetResumeOffset() {
			long b=this.resumeOffset;
			return b;
		}
		public void SetResumeOffset(long b) {
			this.resumeOffset=b;
		}
		public long GetContentLength() {
			long b=this.contentLength;
			return b;
		}
		public void SetContentLength(long b) {
			this.contentLength=b;
		}
		public long GetLastPosition() {
			long b=this.lastPosition;
			return b;
		}
		public void SetLastPosition(long b) {
			this.lastPosition=b;
		}
		public CipherStream GetDownloadStream() {
			CipherStream b=this.downloadStream;
			return b;
		}
		public CipherStream GetUploadStream() {
			CipherStream b=this.uploadStream;
			return b;
		}
		public bool IsReady() {
			bool b=this.ready;
			return b;
		}
		public TimestampFormatter GetTransferInfo() {
			TimestampFormatter b=this.transferInfo;
			return b;
		}
		public void SetTransferInfo(TimestampFormatter b) {
			this.transferInfo=b;
		}
		public long GetProgress() {
			long b=this.progress;
			return b;
		}
		/// <summary>
		/// Adds to the running total; nothing in this class resets progress or uploadedBytes, so a
		/// reused instance keeps counting from its old value.
		/// </summary>
		public void AddProgress(long b) {
			this.progress+=b;
		}
		public long GetUploadedBytes() {
			long b=this.uploadedBytes;
			return b;
		}
		public void AddUploadedBytes(long b) {
			this.uploadedBytes+=b;
		}
		public void SetLocalFile(string b) {
			this.localFile=b;
		}
		public string GetLocalFile() {
			string b=this.localFile;
			return b;
		}
		public void SetFileName(string b) {
			this.fileName=b;
		}
		public string GetFileName() {
			string b=this.fileName;
			return b;
		}
		/// <summary>
		/// IOExceptions are caught into a local and not rethrown, so both streams are always set to
		/// null and ready is always restored, even if a call fails.
		/// </summary>
		public void Close() {
			System.IO.IOException b;
			bool d=this.downloadStream == null;
			if(!d) {
				try {
					// VKO runs on the download stream whether or not it is owned; VKd, below, runs
					// only on owned streams.
					this.downloadStream.VKO();
				}catch(System.IO.IOException k) {
					b=k;
				}
				d=!this.ownsStreams;
				if(!d) {
					try {
						this.downloadStream.VKd();
					}catch(System.IO.IOException l) {
						b=l;
					}
				}
				this.downloadStream=null;
			}
			// The upload stream gets only the ownership-gated VKd call, not VKO.
			d=this.uploadStream == null;
			if(!d) {
				d=!this.ownsStreams;
				if(!d) {
					try {
						this.uploadStream.VKd();
					}catch(System.IO.IOException m) {
						b=m;
					}
				}
				this.uploadStream=null;
			}
			this.ready=true;
		}
		/// <summary>
		/// b is the local path and d the overwrite flag. An empty path skips every check and opens
		/// no stream, but the method still records the name, takes ownership and clears ready.
		/// </summary>
		public void StartDownload(string b, bool d) {
			ExpiryParser k;
			string l;
			bool o=b.Length <= 0;
			if(!o) {
				k=new ExpiryParser(b);
				// Throws 1108 only when d is false, k.G() is true and startByte is 0; a nonzero
				// startByte bypasses this check.
				o=d || !k.G() || this.startByte != 0;
				if(!o) {
					l="Cannot download file: LocalFile exists and Overwrite is set to false.";
					throw new As4Exception(1108, l);
				}
				// Throws 1107 only when startByte is positive and k.G() is false.
				o=this.startByte <= 0 || k.G();
				if(!o) {
					l="Cannot download file: LocalFile does not exist and StartByte > 0";
					throw new As4Exception(1107, l);
				}
				try {
					// The writer's flag is true unless overwriting from offset 0: d=true with
					// startByte=0 gives false, while d=true with startByte=500 gives true.
					this.downloadStream=new ThrottledStream(new CertFileWriter(b, !d || this.startByte > 0));
				}catch(System.IO.IOException m) {
					l="Cannot create file: " + As4Exception.t(m);
					throw new As4Exception(306, l);
				}
			}
			this.fileName=b;
			this.ownsStreams=true;
			this.ready=false;
		}
		/// <summary>
		/// Validates the path b, writes o.q() into d[0], which therefore needs at least one
		/// element, and returns a reader positioned at k. Each failure becomes an As4Exception:
		/// 1107 for a bad path, 303 for open or seek errors.
		/// </summary>
		public static CipherStream OpenForUpload(string b, long[] d, long k) {
			CipherStream l=null;
			string m;
			ExpiryParser o;
			System.IO.IOException x;
			CipherStream y;
			bool ab=!(b.Length == 0);
			if(!ab) {
				m="You must set LocalFile or UploadStream before attempting to upload.";
				throw new As4Exception(1107, m);
			}
			o=new ExpiryParser(b);
			ab=o.G();
			if(!ab) {
				m="Cannot upload file: LocalFile does not exist.";
				throw new As4Exception(1107, m);
			}
			d[0]=o.q();
			try {
				l=new FileReaderStream(b);
			}catch(System.IO.IOException ad) {
				x=ad;
				m="Cannot open LocalFile: " + As4Exception.t(x);
				throw new As4Exception(303, m);
			}
			// A k of zero or less leaves the reader at its starting position without calling VOe.
			ab=k <= 0;
			if(!ab) {
				try {
					l.VOe(k);
				}catch(System.IO.IOException ah) {
					x=ah;
					m="Cannot seek into LocalFile: " + As4Exception.t(x);
					throw new As4Exception(303, m);
				}
			}
			y=l;
			return y;
		}
		/// <summary>
		/// Unlike UseUploadStream, this changes neither fileName nor transferred.
		/// </summary>
		public void UseDownloadStream(CipherStream b, bool d) {
			this.ready=false;
			this.downloadStream=b;
			this.ownsStreams=d;
		}
		public void UseUploadStream(string b, CipherStream d, bool k) {
			this.fileName=b;
			this.ready=false;
			this.uploadStream=d;
			this.ownsStreams=k;
			// Restarts the transferred count for the new upload; progress and uploadedBytes are
			// left unchanged.
			this.transferred=0;
		}
	}
}
