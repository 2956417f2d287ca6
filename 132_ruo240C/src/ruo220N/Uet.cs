using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the DAYNAME scalar function for SQL Server.
	///
	/// The DAYNAME scalar function is converted into a DATENAME function.
	/// </summary>
	sealed class Uet : UHz
	{
		// The DAYNAME function
		private String functionName = "DAYNAME";

		/// <summary>
		/// Creates a new DAYNAME function.
		/// </summary>
		public Uet ()
		{
			m = this.functionName;
		}

		/// <summary>
		/// Translates the DAYNAME function into the equivalent SQL Server which
		/// is a DATENAME function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			// DAYNAME(d) becomes DATENAME(weekday, d), which returns the day name in the server's
			// language.
			if (1 == arguments.P())
			{
				RYt<RYH> dateNameArguments = new RYt<RYH>(2);
				dateNameArguments.Add(new RkM((Rke)0, "weekday"));
				dateNameArguments.Add(arguments.h(0));
				result = new RwX("DATENAME", node.h(), dateNameArguments);
			}
			else
			{
				result = base.nS(node);
			}
			return result;
		}
	}
}
