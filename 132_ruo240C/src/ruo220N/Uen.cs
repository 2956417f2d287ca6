using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the MINUTE scalar function for SQL Server.
	///
	/// The MINUTE scalar function is converted into a DATEPART function.
	/// </summary>
	sealed class Uen : UHz
	{
		// The MINUTE function
		private String functionName = "MINUTE";

		/// <summary>
		/// Creates a new MINUTE function.
		/// </summary>
		public Uen ()
		{
			m = functionName;
		}

		/// <summary>
		/// Translates the MINUTE function into the equivalent SQL Server which
		/// is a DATEPART function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// MINUTE(d) becomes DATEPART(minute, d), giving 0 to 59; any other argument count
			// falls back to the base translation.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (1 == arguments.P())
			{
				RYt<RYH> datePartArguments = new RYt<RYH>(2);
				datePartArguments.Add(new RkM((Rke)0, "minute"));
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
