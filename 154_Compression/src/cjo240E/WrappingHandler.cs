/*
 * Passes non-null requests to a HandleCore that subclasses define, and keeps the wrapped handler,
 * which subclasses reach through GetInner.
 */
using EvdeFen.ODBCm;

using System;

namespace cjo240E
{
	internal abstract class WrappingHandler<TValue> : dbZ<TValue>
	{
		private dbZ<TValue> inner;

		protected abstract void HandleCore<TKey>(dAH<TKey, TValue> request);

		public WrappingHandler(dbZ<TValue> innerHandler)
		{
			this.inner = innerHandler;
		}

		public void Handle<TKey>(dAH<TKey, TValue> request)
		{
			try
			{
				// A null request is dropped without error, so HandleCore never receives null.
				bool flag = request == null;
				if (!flag)
				{
					this.HandleCore<TKey>(request);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		public dbZ<TValue> GetInner()
		{
			return this.inner;
		}

	}
}
