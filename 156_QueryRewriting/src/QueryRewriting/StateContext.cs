/*
 * Holds a ResultKind state plus three collections, each set by its own setter and returned
 * unchanged by a matching getter. Those getters are GetCertificates, GetChains and GetTokens.
 * GetPolicy returns null. SetState keeps the state from moving backwards, while GetKeyInfo reads
 * it.
 */
namespace QueryRewriting
{
	internal class StateContext : IKeyStoreSource {
		private ResultKind state;

		private ResultList<object> results;

		private PropertyDictionary<ContextKey, ResultList<object>> bindings;

		private PropertyDictionary<object, object> callbacks;

		public StateContext(ResultKind initial) {
			state = initial;
		}

		/// <summary>
		/// Complete ignores Partial and Pending, and Partial ignores Pending. Any other kind,
		/// including a change away from Complete to some other value, is applied.
		/// </summary>
		public void SetState(ResultKind kind) {
			// a completed state is never moved back
			if (kind == ResultKind.Partial && state == ResultKind.Complete)
				return;

			if (kind == ResultKind.Pending && (state == ResultKind.Complete || state == ResultKind.Partial))
				return;

			state = kind;
		}

		public void SetResultSet(ResultList<object> list) {
			results = list;
		}

		public void SetBindings(PropertyDictionary<ContextKey, ResultList<object>> map) {
			bindings = map;
		}

		public void SetCallbacks(PropertyDictionary<object, object> map) {
			callbacks = map;
		}

		public ResultKind GetKeyInfo() {
			return state;
		}

		public ConnectionSource GetPolicy() {
			return null;
		}

		public ResultList<object> GetCertificates() {
			return results;
		}

		public PropertyDictionary<ContextKey, ResultList<object>> GetChains() {
			return bindings;
		}

		public PropertyDictionary<object, object> GetTokens() {
			return callbacks;
		}

	} // class
} // namespace
