/*
 * Passes session settings, writes, resets and releases straight through to Inner, adding its own
 * work only in Flush and SetHandle.
 */
namespace DataProvider.Metadata
{
	internal sealed partial class DelegatingSession: SessionBase, ISessionHandler
	{
		public void SetBuffering(bool enabled) {
			this.Inner.SetBuffering(enabled);
		}

		public void SetCompression(bool enabled) {
			this.Inner.SetCompression(enabled);
		}

		public override void Flush() {
			// The base flush runs before the inner flush.
			base.Flush();
			this.Inner.Flush();
		}

		public void SetHandle(SessionKey key) {
			// A nonzero Handle is torn down before the new key goes to Inner: freed by
			// HandleReleaser, removed from ResourceTracker, released and detached in Inner, then
			// set back to zero.
			bool flag = base.Handle != 0L;
			if (flag)
			{
				HandleReleaser.Release(base.Handle);
				ResourceTracker.Remove(base.Handle);
				this.Inner.Release(base.Handle);
				this.Inner.Detach();
				base.Handle = 0L;
			}
			this.Inner.SetHandle(key);
		}

		public void Write(byte[] buffer, int offset, int count) {
			this.Inner.Write(buffer, offset, count);
		}

		public void SetTimeout(int value) {
			this.Inner.SetTimeout(value);
		}

		public void SetLimit(int value) {
			this.Inner.SetLimit(value);
		}

		public void Reset() {
			this.Inner.Reset();
		}

		public void Release() {
			this.Inner.Release();
		}

		public void Reset(string reason) {
			this.Inner.Reset(reason);
		}

		public void Release(long handle) {
			this.Inner.Release(handle);
		}
	}
}
