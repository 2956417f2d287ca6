namespace SharePointConnector {
	/// <summary>
	/// Nearly every member passes straight to the writer in r; Close and Flush add steps.
	/// </summary>
	internal sealed class ForwardingWriter : BaseWriter, IWriter {
		public void SetAutoFlush(bool c) {
			r.SetAutoFlush(c);
		}
		public void SetLeaveOpen(bool c) {
			r.SetLeaveOpen(c);
		}
		public override void Close() {
			base.Close();
			r.Close();
		}
		/// <summary>
		/// A nonzero q is passed to PositionTracker.H and v.H and written to r as a long before r
		/// flushes; when q is zero only the flush runs.
		/// </summary>
		public void Flush(WriteState c) {
			bool e = q == 0L;
			if (!e) {
				PositionTracker.H(q);
				v.H(q);
				r.WriteLong(q);
				r.H();
				// Clearing q stops a later Flush from writing it again.
				q = 0L;
			}
			r.Flush(c);
		}
		public void Write(byte[] c, int e, int g) {
			r.Write(c, e, g);
		}
		public void WriteCount(int c) {
			r.WriteCount(c);
		}
		public void WriteSize(int c) {
			r.WriteSize(c);
		}
		public void Finish() {
			r.Finish();
		}
		public void Reset() {
			r.Reset();
		}
		public void WriteText(string c) {
			r.WriteText(c);
		}
		public void WriteLong(long c) {
			r.WriteLong(c);
		}
	}
}
