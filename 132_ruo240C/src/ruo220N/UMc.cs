using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the CURRENT_TIME scalar function for SQL Server.
	///
	/// The CURRENT_TIME scalar function is converted into an equivalent GETDATE function
	/// cast as a time.
	/// </summary>
	sealed class UMc : UHz
	{
		// The CURRENT_TIME function
		private String functionName = "CURRENT_TIME";

		/// <summary>
		/// Creates a new CURRENT_TIME function.
		/// </summary>
		public UMc ()
		{
			m = this.functionName;
		}

		/// <summary>
		/// Translates the CURRENT_TIME function into the equivalent SQL Server which
		/// is a GETDATE function cast as a time.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// With no arguments the call becomes CAST(GETDATE() AS time), dropping the date part;
			// any argument count falls back to the base translation.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (0 == arguments.P())
			{
				RYt<RYH> castArguments = new RYt<RYH>(2);
				// The empty argument list is reused for GETDATE, since this branch runs only when
				// it is empty.
				castArguments.Add(new RwX("GETDATE", arguments));
				castArguments.Add(new RkM((Rke)0, "time"));
				result = new RwX("CAST", node.h(), castArguments);
			}
			else
			{
				result = base.nS(node);
			}
			return result;
		}
	}
}
