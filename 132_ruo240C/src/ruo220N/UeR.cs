using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the HOUR scalar function for SQL Server.
	///
	/// The HOUR scalar function is converted into a DATEPART function.
	/// </summary>
	sealed class UeR : UHz
	{
		// The HOUR function
		private String functionName = "HOUR";

		/// <summary>
		/// Creates a new HOUR function.
		/// </summary>
		public UeR ()
		{
			m = this.functionName;
		}

		/// <summary>
		/// Translates the HOUR function into the equivalent SQL Server which
		/// is a DATEPART function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// HOUR(d) becomes DATEPART(hour, d), giving 0 to 23; any other argument count falls
			// back to the base translation.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (1 == arguments.P())
			{
				RYt<RYH> datePartArguments = new RYt<RYH>(2);
				datePartArguments.Add(new RkM((Rke)0, "hour"));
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
