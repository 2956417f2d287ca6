/*
 * Holds a flag that Cancel sets; volatile makes the write visible across threads.
 */
namespace QueryRewriting {
	internal class CancelToken {
		public void Cancel() {
			cancelled = true;
		}

		private volatile bool cancelled = false;
	}
}
