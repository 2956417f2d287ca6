/*
 * Wraps another producer: Produce hands a non-null reducer to the subclass's DispatchRows and does
 * nothing for null, and Continue returns the wrapped source.
 */
using System;

namespace DataProvider {
	
	internal abstract class WrappedSourceBase<TItem> : IProducer<TItem> {
		
		private IProducer<TItem> inner;
		
		protected abstract void DispatchRows<TKey>(IReducer<TKey, TItem> reducer);
		
		public WrappedSourceBase(IProducer<TItem> source) {
			this.inner = source;
		}
		
		public void Produce<TInput>(IReducer<TInput, TItem> reducer) {
			try {
				if ((reducer != null)) {
					this.DispatchRows<TInput>(reducer);
				}
			}
			catch (Exception) {
				throw;
			}
		}
		
		public IProducer<TItem> Continue() {
			return this.inner;
		}
	}
}
