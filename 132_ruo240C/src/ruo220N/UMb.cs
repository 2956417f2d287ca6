using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the DAYOFMONTH scalar function for SQL Server.
	///
	/// The DAYOFMONTH scalar function is converted into a DATEPART function.
	/// </summary>
	sealed class UMb : UHz
	{
		// The DAYOFMONTH function
		private String functionName = "DAYOFMONTH";

		/// <summary>
		/// Creates a new DAYOFMONTH function.
		/// </summary>
		public UMb ()
		{
			m = this.functionName;
		}

		/// <summary>
		/// Translates the DAYOFMONTH function into the equivalent SQL Server which
		/// is a DATEPART function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// Only one argument is accepted; DAYOFMONTH(d) becomes DATEPART(day, d), and any other
			// count falls back to the base translation.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (1 == arguments.P())
			{
				RYt<RYH> datePartArguments = new RYt<RYH>(2);
				datePartArguments.Add(new RkM((Rke)0, "day"));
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
