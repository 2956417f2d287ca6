using EvdeFen.ODBCm;

namespace reo150Q {
	/// <summary>
	/// The enclosing namespace that wraps all the commands added to the email schema.
	/// </summary>
	internal sealed class THR : Hp {

		/// <summary>
		/// Gets the schema connection commands.
		/// </summary>
		/// <returns>The <see cref="bq">Connection Commands</see> object for this schema.</returns>
		public override bq Wj() {
			// A new command set is returned on each call.
			bq cmds = new THp();
			return cmds;
		}
	}
}
