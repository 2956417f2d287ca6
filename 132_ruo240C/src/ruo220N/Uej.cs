using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the WEEK scalar function for SQL Server.
	///
	/// The WEEK scalar function is converted into a DATEPART function.
	/// </summary>
	sealed class Uej : UHz
	{
		// The WEEK function
		private String functionName = "WEEK";

		/// <summary>
		/// Creates a new WEEK function.
		/// </summary>
		public Uej ()
		{
			m = functionName;
		}

		/// <summary>
		/// Translates the WEEK function into the equivalent SQL Server which
		/// is a DATEPART function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// WEEK(d) becomes DATEPART(week, d); week numbering follows the server's
			// first-day-of-week setting.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (1 == arguments.P())
			{
				RYt<RYH> datePartArguments = new RYt<RYH>(2);
				// Any argument count other than one goes to the base translation.
				datePartArguments.Add(new RkM((Rke)0, "week"));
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
