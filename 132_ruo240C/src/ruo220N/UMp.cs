using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the CURTIME scalar function for SQL Server.
	///
	/// The CURTIME scalar function is converted into an equivalent GETDATE function
	/// cast as a time.
	/// </summary>
	sealed class UMp : UHz
	{
		// The CURTIME function
		private String functionName = "CURTIME";

		/// <summary>
		/// Creates a new CURTIME function.
		/// </summary>
		public UMp ()
		{
			m = this.functionName;
		}

		/// <summary>
		/// Translates the CURTIME function into the equivalent SQL Server which
		/// is a GETDATE function cast as a time.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// CURTIME is handled exactly like CURRENT_TIME: CAST(GETDATE() AS time) when called
			// with no arguments, otherwise the base translation.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (0 == arguments.P())
			{
				RYt<RYH> castArguments = new RYt<RYH>(2);
				// Reusing the argument list here works only because it has been checked to be
				// empty.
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
