/*
 * A forward-only, read-only stream that serves one multipart/form-data file part. It yields a
 * header with the boundary, file name and content type, then the wrapped body stream, then the
 * closing boundary. The header and footer are built in the constructor and all parts are read in
 * that order, so Length, Position, Seek and writes are unsupported.
 */
namespace dxo220r {
	using ncq220r;
	using pir220r;
	using System;

	internal sealed class Sih : System.IO.Stream {
		private XED header, footer;
		private XGq body;
		private bool bodyMissing;

		/// <summary>
		/// Read moves through 0 = header, 1 = body, 2 = footer and 3 = done. A part that reports -1
		/// hands over to the next part within the same Read call.
		/// </summary>
		private int state = 0;
		public Sih(XGq stream,string boundary,string fileName,string contentType) {
			body = stream;
			bodyMissing = body == null;
			rJ builder = new rJ();
			builder.c("--");
			builder.c(boundary);
			builder.c("\r\n");
			builder.c("Content-Disposition: form-data; name=Xero filename=");
			builder.c(nG.Sd(fileName));
			builder.c("\r\n");
			builder.c("Content-Type: ");
			builder.c(contentType);
			builder.c("\r\n\r\n");
			header = new XED(builder.K());
			// For boundary "b" the footer is "\r\n--b--", which ends the body with a CRLF before
			// the final delimiter.
			footer = new XED(nG.Bd("\r\n--" + boundary + "--"));
		}

		public override int Read(byte[] buffer, int offset, int count) {
			int read;
			// A zero count returns at once and leaves state unchanged.
			if (count == 0)
				return 0;
			if (state == 0) {
				read = header.y(buffer, offset, count);
				if (read != -1) {
					return read;
				}
				state++;
			}
			if (state == 1) {
				read = body.y(buffer, offset, count);
				if (bodyMissing && read != 0) {
					return read;
				}
				if (!bodyMissing && read != -1) {
					return read;
				}
				state++;
			}
			if (state == 2) {
				read = footer.y(buffer, offset, count);
				if (read != -1) {
					return read;
				}
				state++;
			}
			// Once every part is exhausted, Read returns 0, the standard end-of-stream signal for
			// Stream callers.
			return 0;
		}

		public override void Close() {
			header.kY();
			body.kY();
			footer.kY();
			base.Close();
		}

		public override bool CanRead {
			get {
				bool a = true;
				return a;
			}
		}
		public override bool CanSeek {
			get {
				bool a = false;
				return a;
			}
		}
		public override bool CanWrite {
			get {
				bool a = false;
				return a;
			}
		}
		public override long Length {
			get {
				throw new System.NotSupportedException();
			}
		}
		public override long Position {
			get {
				throw new System.NotSupportedException();
			}
			set {
				throw new System.NotSupportedException();
			}
		}
		public override long Seek(long offset,System.IO.SeekOrigin origin) {
			throw new System.NotSupportedException();
		}
		public override void SetLength(long value) {
			throw new System.NotSupportedException();
		}
		public override void Write(byte[] buffer,int offset,int count) {
			throw new System.NotSupportedException();
		}
		public override void Flush() {
		}
	}
}
