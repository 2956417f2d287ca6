using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the QUARTER scalar function for SQL Server.
	///
	/// The QUARTER scalar function is converted into a DATEPART function.
	/// </summary>
	sealed class UMz : UHz
	{
		// The QUARTER function
		private String functionName = "QUARTER";

		/// <summary>
		/// Creates a new QUARTER function.
		/// </summary>
		public UMz ()
		{
			m = this.functionName;
		}

		/// <summary>
		/// Translates the QUARTER function into the equivalent SQL Server which
		/// is a DATEPART function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// QUARTER(d) becomes DATEPART(quarter, d), giving 1 to 4; any other argument count
			// falls back to the base translation.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (1 == arguments.P())
			{
				RYt<RYH> datePartArguments = new RYt<RYH>(2);
				datePartArguments.Add(new RkM((Rke)0, "quarter"));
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
