/*
 * Carries one typed payload through an event and returns the object the constructor received.
 */
using System;

namespace ConnectionProperties {
	
	internal class ResultArgs<T> : EventArgs {
		public ResultArgs(T payload) {
			this.payload = payload;
		}
		public T GetPayload() {
			return this.payload;
		}
		private T payload;
	}
}
