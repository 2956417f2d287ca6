using EvdeFen.ODBCm;

namespace reo150Q {
	/// <summary>
	/// The Connection Commands object for commands added to "reo150Q".
	/// </summary>
	class THp : bq {

		/// <summary>
		/// The variable that holds the commands added to this schema.
		/// </summary>
		private THk commandSet = new THk();

		/// <summary>
		/// Gets the commands defined in this schema.
		/// </summary>
		/// <returns>An array of command strings.</returns>
		public override TkO<string> Wq() {
			// Commands come from THk, which adds the email-specific ones to the base set.
			TkO<string> commands = commandSet.Wq();
			return commands;
		}

		/// <summary>
		/// Gets the value of properties added to this schema.
		/// </summary>
		/// <param name="commandProperty">The property whose value will be returned.</param>
		/// <param name="contProps">Information about the selected command property.</param>
		/// <returns>The value of the requested command property.</returns>
		public override string gV(string commandProperty, yL contProps) {
			// The lookup is passed straight to THk, which falls back to the base value for
			// commands it does not handle.
			string value = commandSet.gV(commandProperty, contProps);
			return value;
		}
	}
}
