using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the CURDATE scalar function for SQL Server.
	///
	/// The CURDATE scalar function is converted into an equivalent GETDATE function
	/// cast as a date.
	/// </summary>
	sealed class UMg : UHz
	{
		// The CURDATE function
		private String functionName = "CURDATE";

		/// <summary>
		/// Creates a new CURDATE function.
		/// </summary>
		public UMg ()
		{
			m = functionName;
		}

		/// <summary>
		/// Translates the CURDATE function into the equivalent SQL Server which
		/// is a GETDATE function cast as a date.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// With no arguments the call becomes CAST(GETDATE() AS date); any other argument count
			// is left to the base translation.
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (0 == arguments.P())
			{
				RYt<RYH> castArguments = new RYt<RYH>(2);
				// The empty argument list is reused as the argument list of GETDATE, which is
				// valid only because this branch is reached when it holds nothing.
				castArguments.Add(new RwX("GETDATE", arguments));
				castArguments.Add(new RkM((Rke)0, "date"));
				result = new RwX("CAST", node.h(), castArguments);
			}
			else
			{
				result = base.nS(node);
			}
			return result;
		}
	}
}
