using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the NOW scalar function for SQL Server.
	///
	/// The NOW scalar function is converted into a CURRENT_TIMESTAMP keyword.
	/// </summary>
	sealed class UMi : UHz
	{
		// The NOW function
		private String functionName = "NOW";

		/// <summary>
		/// Creates a new NOW function.
		/// </summary>
		public UMi ()
		{
			m = this.functionName;
		}

		/// <summary>
		/// Translates the NOW function into the equivalent SQL Server CURRENT_TIMESTAMP
		/// keyword.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// Only the no-argument form is rewritten; the result is the bare keyword
			// CURRENT_TIMESTAMP, with no parentheses and no function call.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (0 == arguments.P())
			{
				// Any argument count other than zero goes to the base translation unchanged.
				result = new RYa(node.h(), new RkM((Rke)0, "CURRENT_TIMESTAMP"));
			}
			else
			{
				result = base.nS(node);
			}
			return result;
		}
	}
}
