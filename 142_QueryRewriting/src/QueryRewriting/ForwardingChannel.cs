namespace QueryRewriting {
	internal sealed class ForwardingChannel : ChannelBase, IChannel {

		public void SetEnabled(bool enabled) {
			L.SetEnabled(enabled);
		}

		public void SetActive(bool active) {
			L.SetActive(active);
		}

		public override void Shutdown() {
			// The base shutdown runs before L is shut down.
			base.Shutdown();
			L.Shutdown();
		}

		public void ResetState(ResetRequest request) {
			// Zero in lke means no id is held. A nonzero id goes to lkc, lkp and L's ReleaseId,
			// then lke is zeroed so that a repeat reset skips this block.
			var persistentLobIdValue = lke;
			if (persistentLobIdValue != 0) {
				lkc.T(persistentLobIdValue);
				lkp.L(persistentLobIdValue);
				L.ReleaseId(persistentLobIdValue);
				L.n();
				lke = 0;
			}

			// L's reset runs whether or not an id was held.
			L.ResetState(request);
		}

		/// <summary>
		/// The arguments are passed to L unchanged.
		/// </summary>
		public void Write(byte[] buffer, int offset, int count) {
			L.Write(buffer, offset, count);
		}

		public void SetPriority(int priority) {
			L.SetPriority(priority);
		}

		public void SetLimit(int limit) {
			L.SetLimit(limit);
		}

		public void Start() {
			L.Start();
		}

		public void Stop() {
			L.Stop();
		}

		public void SetName(string name) {
			L.SetName(name);
		}

		public void ReleaseId(long id) {
			L.ReleaseId(id);
		}
	}
}
