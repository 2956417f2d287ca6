using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the EXTRACT scalar function for SQL Server.
	///
	/// The EXTRACT scalar function is converted into a DATEPART function.
	/// </summary>
	sealed class UMa : UHz
	{
		// The EXTRACT function
		private String functionName = "EXTRACT";

		/// <summary>
		/// Creates a new EXTRACT function.
		/// </summary>
		public UMa ()
		{
			m = functionName;
		}

		/// <summary>
		/// Translates the EXTRACT function into the equivalent SQL Server which
		/// is a DATEPART function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			// EXTRACT takes two arguments, the field and the value; for example EXTRACT(YEAR, d)
			// becomes DATEPART(YEAR, d).
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			if (2 == arguments.P())
			{
				RYt<RYH> datePartArguments = new RYt<RYH>(2);
				// The first argument must be an RkM; its text is copied as the date part, so the
				// field name has to match a SQL Server date part.
				String field = ((RkM) arguments.h(0)).L();
				datePartArguments.Add(new RkM((Rke)0, field));
				datePartArguments.Add(arguments.h(1));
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
