namespace djo160V
{
	/// <summary> Context for command execution environment. </summary>
	sealed class QjH
	{
		public jZF r = null;
		public QTX O = null;
		/// <summary>
		/// The integer counter starts at zero.
		/// </summary>
		public int n = 0;
	}
}
