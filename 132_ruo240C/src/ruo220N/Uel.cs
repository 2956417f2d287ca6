using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the TIMESTAMPDIFF scalar function for SQL Server.
	///
	/// The TIMESTAMPDIFF scalar function is converted into a DATEDIFF function.
	/// </summary>
	sealed class Uel : UeQ
	{
		// The TIMESTAMPDIFF function
		private String functionName = "TIMESTAMPDIFF";

		/// <summary>
		/// Creates a new TIMESTAMPDIFF function.
		/// </summary>
		public Uel ()
		{
			m = functionName;
		}

		/// <summary>
		/// Translates the TIMESTAMPDIFF function into the equivalent SQL Server which
		/// is a DATEDIFF function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// TIMESTAMPDIFF(interval, start, end) becomes DATEDIFF(part, start, end), keeping the
			// argument order; for example SQL_TSI_HOUR gives DATEDIFF(hour, a, b).
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (3 == arguments.P())
			{
				// The first argument must be an RwO, otherwise the cast throws.
				String datePart = FindInterval((RwO) arguments.h(0));
				RYt<RYH> dateDiffArguments = new RYt<RYH>(3);
				dateDiffArguments.Add(new RkM((Rke)0, datePart));
				dateDiffArguments.Add(arguments.h(1));
				dateDiffArguments.Add(arguments.h(2));
				result = new RwX("DATEDIFF", node.h(), dateDiffArguments);
			}
			else
			{
				result = base.nS(node);
			}
			return result;
		}
	}
}
