using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the SECOND scalar function for SQL Server.
	///
	/// The SECOND scalar function is converted into a DATEPART function.
	/// </summary>
	sealed class UeU : UHz
	{
		// The SECOND function
		private String functionName = "SECOND";

		/// <summary>
		/// Creates a new SECOND function.
		/// </summary>
		public UeU ()
		{
			m = this.functionName;
		}

		/// <summary>
		/// Translates the SECOND function into the equivalent SQL Server which
		/// is a DATEPART function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// SECOND(d) becomes DATEPART(second, d), giving 0 to 59; any other argument count
			// falls back to the base translation.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (1 == arguments.P())
			{
				RYt<RYH> datePartArguments = new RYt<RYH>(2);
				datePartArguments.Add(new RkM((Rke)0, "second"));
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
