using System;

namespace SapHanaConnector {
	public class StatusEventArgs : EventArgs {
		private int code;
		private string message;

		/// <summary>
		/// Stores both arguments unchanged, with no checks, so a null message is kept as null.
		/// </summary>
		public StatusEventArgs(int code, string message) {
			this.code = code;
			this.message = message;
		}
	}
}
