/*
 * Forwards every writer call to Inner; only Close and FlushPending add work, closing the base
 * before Inner and settling a pending offset before flushing.
 */
namespace App.Events {
	internal sealed class WriterProxy : BufferedWriterBase, IWriter {
		public void SetAutoFlush(bool a) {
			this.Inner.SetAutoFlush(a);
		}
		public void SetLeaveOpen(bool a) {
			this.Inner.SetLeaveOpen(a);
		}
		public override void Close() {
			base.Close();
			this.Inner.Close();
		}
		public void FlushPending(WriteFrame a) {
			bool c = PendingOffset == 0;
			// A nonzero PendingOffset is freed, returned to the pool, set and committed on Inner,
			// then zeroed so the next call skips it; Inner.FlushPending runs either way.
			if (!c) {
				Allocator.Free(PendingOffset);
				ResourcePool.Return(PendingOffset);
				this.Inner.SetOffset(PendingOffset);
				this.Inner.Commit();
				PendingOffset = 0;
			}
			this.Inner.FlushPending(a);
		}
		public void Write(byte[] a, int c, int e) {
			this.Inner.Write(a, c, e);
		}
		public void SetBufferSize(int a) {
			this.Inner.SetBufferSize(a);
		}
		public void SetTimeout(int a) {
			this.Inner.SetTimeout(a);
		}
		public void Reset() {
			this.Inner.Reset();
		}
		public void Release() {
			this.Inner.Release();
		}
		public void SetName(string a) {
			this.Inner.SetName(a);
		}
		public void SetOffset(long a) {
			this.Inner.SetOffset(a);
		}
	}
}
