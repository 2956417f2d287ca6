/*
 * Passes each sink call on to U, adding steps of its own only when closing and when swapping in a
 * new resource.
 */
using System.Data.Common;

namespace Compression {
	internal sealed class ResourceProxy : ResourceBase, IResourceSink {

		public void SetBuffered(bool value) {
			this.U.SetBuffered(value);
		}

		public void SetDirty(bool value) {
			this.U.SetDirty(value);
		}

		public override void Close() {
			// The base class closes before U does.
			base.Close();
			this.U.Close();
		}

		public void SwapResource(IResource resource) {
			// A zero H means no handle is held, so the resource goes straight to U.
			bool hasNoHandle = this.H == 0;
			if (!hasNoHandle) {
				this.w.D(this.H);
				this.d.X(this.H);
				this.U.ReleaseHandle(this.H);
				this.U.B();
				// H is cleared only after w, d and U have each been given the old handle, so later
				// swaps skip the release steps.
				this.H = 0;
			}
			this.U.SwapResource(resource);
		}

		public void Write(byte[] buffer, int offset, int count) {
			this.U.Write(buffer, offset, count);
		}

		public void SetBufferSize(int size) {
			this.U.SetBufferSize(size);
		}

		public void SetPosition(int position) {
			this.U.SetPosition(position);
		}

		public void Commit() {
			this.U.Commit();
		}

		public void Reset() {
			this.U.Reset();
		}

		public void SetName(string name) {
			this.U.SetName(name);
		}

		public void ReleaseHandle(long handle) {
			this.U.ReleaseHandle(handle);
		}
	}
}
