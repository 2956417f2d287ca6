using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the DAYOFYEAR scalar function for SQL Server.
	///
	/// The DAYOFYEAR scalar function is converted into a DATEPART function.
	/// </summary>
	sealed class UMD : UHz
	{
		// The DAYOFYEAR function
		private String functionName = "DAYOFYEAR";

		/// <summary>
		/// Creates a new DAYOFYEAR function.
		/// </summary>
		public UMD ()
		{
			m = functionName;
		}

		/// <summary>
		/// Translates the DAYOFYEAR function into the equivalent SQL Server which
		/// is a DATEPART function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// DAYOFYEAR(d) becomes DATEPART(dayofyear, d), which gives 1 for January 1.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (1 == arguments.P())
			{
				RYt<RYH> datePartArguments = new RYt<RYH>(2);
				// Any argument count other than one is left to the base translation.
				datePartArguments.Add(new RkM((Rke)0, "dayofyear"));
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
