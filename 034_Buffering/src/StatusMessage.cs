namespace Buffering {
	internal sealed class StatusMessage : Qm {
		/// <summary>
		/// Passes code and message unchanged to the base constructor and adds no state of its own.
		/// </summary>
		public StatusMessage(int code, string message) : base(code, message) {
		}
	}
}
