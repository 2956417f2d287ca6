using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the TIMESTAMPADD scalar function for SQL Server.
	///
	/// The TIMESTAMPADD scalar function is converted into a DATEADD function.
	/// </summary>
	sealed class UeS : UeQ
	{
		// The TIMESTAMPADD function
		private String functionName = "TIMESTAMPADD";

		/// <summary>
		/// Creates a new TIMESTAMPADD function.
		/// </summary>
		public UeS ()
		{
			m = this.functionName;
		}

		/// <summary>
		/// Translates the TIMESTAMPADD function into the equivalent SQL Server which
		/// is a DATEADD function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// TIMESTAMPADD(interval, count, ts) becomes DATEADD(part, count, ts); for example
			// SQL_TSI_DAY, 3, t gives DATEADD(day, 3, t).
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (3 == arguments.P())
			{
				// The first argument must be an RwO, otherwise the cast throws.
				String datePart = FindInterval((RwO) arguments.h(0));
				RYt<RYH> dateAddArguments = new RYt<RYH>(3);
				dateAddArguments.Add(new RkM((Rke)0, datePart));
				dateAddArguments.Add(arguments.h(1));
				dateAddArguments.Add(arguments.h(2));
				result = new RwX("DATEADD", node.h(), dateAddArguments);
			}
			else
			{
				result = base.nS(node);
			}
			return result;
		}
	}
}
