using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the MONTHNAME scalar function for SQL Server.
	///
	/// The MONTHNAME scalar function is converted into a DATENAME function.
	/// </summary>
	sealed class UeX : UHz
	{
		// The MONTHNAME function
		private String functionName = "MONTHNAME";

		/// <summary>
		/// Creates a new MONTHNAME function.
		/// </summary>
		public UeX ()
		{
			m = functionName;
		}

		/// <summary>
		/// Translates the MONTHNAME function into the equivalent SQL Server which
		/// is a DATENAME function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// MONTHNAME(d) becomes DATENAME(month, d), which returns text in the server's language
			// and not a number.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (1 == arguments.P())
			{
				RYt<RYH> dateNameArguments = new RYt<RYH>(2);
				dateNameArguments.Add(new RkM((Rke)0, "month"));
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
