/*
 * Serves rows in batches from an iterator kept in the request's StateStore under "ITERATOR", so a
 * later call can reuse it. ExecuteRequest reuses a stored iterator when one is usable. Otherwise
 * it builds the paged query, creates and stores a new iterator and fetches from it. Each fetch
 * calls P.ax(Request) at most batchSize times.
 */
namespace ProviderMetadata {
	internal abstract class IteratorPagedSourceBase : PagedSourceBase {
		protected internal IRecordOperation fallbackSource;
		private int batchSize;
		protected internal IteratorState iteratorState;

		public override void ExecuteRequest() {
			batchSize = StringHelper.hC(Properties.ar("PageSize"), 1000);
			var stateStore = (StateStore) Request.aT("StateStore");

			this.iteratorState = (IteratorState) stateStore.YZ("ITERATOR");

			if (this.iteratorState != null) {
				try {
					// A SessionExpiredException discards the stored iterator, so a new one is
					// built below. Any other JsonStreamException ends the call without fetching
					// when StringHelper.Tm holds for rows@next; otherwise fetching goes on with
					// the stored iterator.
					iteratorState.P.JG();
				} catch (JsonStreamException ex) {
					if (ex is SessionExpiredException) {
						this.iteratorState = null;
					} else if (StringHelper.Tm(Request.ao("rows@next"))) {
						return;
					}
				}
			}

			if (this.iteratorState != null) {
				RunFetch(stateStore);
			} else {
				BuildPagedQuery();

				if (fallbackSource == null) {
					fallbackSource = Registry;
				}

				this.iteratorState = new IteratorState();
				// Settings are placed in the request as OpSettings before Request.FF creates the
				// iterator from fallbackSource, which falls back to Registry.
				Request.Fk("OpSettings", this.Settings);
				this.iteratorState.P = Request.FF(fallbackSource, Properties);
				var connectionTimeout = StringHelper.hC(Properties.ar("Timeout"), 300);
				this.iteratorState.P.Lw(connectionTimeout);
				// Lv gets five times the batch size, for example 5000 for a PageSize of 1000, and
				// Lw gets the Timeout property, with 300 passed to hC.
				this.iteratorState.P.Lv(batchSize * 5);
				this.iteratorState.P.Lo(1);

				// The iterator is stored before the first fetch, so RunFetch can remove it if that
				// fetch fails.
				stateStore.Ha("ITERATOR", this.iteratorState);
				RunFetch(stateStore);
			}
		}

		private void RunFetch(StateStore stateStore) {
			try {
				FetchPage();
			} catch (JsonStreamException) {
				// Removing the stored iterator makes the next ExecuteRequest build a fresh one,
				// and the exception still propagates.
				stateStore.rv("ITERATOR");
				throw;
			}
		}

		public virtual void FetchPage() {
			var i = 0;
			// Stops after batchSize calls to ax or when P.JG() returns false, whichever comes
			// first.
			while (iteratorState.P.JG() && i < batchSize) {
				iteratorState.P.ax(Request);
				i++;
			}
		}
	}
}
