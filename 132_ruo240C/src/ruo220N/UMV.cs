using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the DAYOFWEEK scalar function for SQL Server.
	///
	/// The DAYOFWEEK scalar function is converted into a DATEPART function.
	/// </summary>
	sealed class UMV : UHz
	{
		// The DAYOFWEEK function
		private String functionName = "DAYOFWEEK";

		/// <summary>
		/// Creates a new DAYOFWEEK function.
		/// </summary>
		public UMV ()
		{
			m = functionName;
		}

		/// <summary>
		/// Translates the DAYOFWEEK function into the equivalent SQL Server which
		/// is a DATEPART function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// DAYOFWEEK(d) becomes DATEPART(weekday, d); the numbering follows the server's
			// first-day-of-week setting.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (1 == arguments.P())
			{
				RYt<RYH> datePartArguments = new RYt<RYH>(2);
				// Any argument count other than one goes to the base translation.
				datePartArguments.Add(new RkM((Rke)0, "weekday"));
				datePartArguments.Add(arguments.h(0));
				result = new RwX("DATEPART", node.h(), datePartArguments);
			}
			else
			{
				result = base.nS(node);
			}
			return result;
		}
	}
}
