using System;

namespace  ruo220N
{
	/// <summary>
	/// This class implements the TRIM scalar function for SQL Server.
	///
	/// The TRIM scalar function is converted into a TRIM, LTRIM or RTRIM function.
	/// </summary>
	sealed class UeH : UHz
	{
		// The Trim function
		private String functionName = "TRIM";

		/// <summary>
		/// Creates a new Trim function.
		/// </summary>
		public UeH ()
		{
			m = functionName;
		}

		/// <summary>
		/// Translates the string TRIM function with a BOTH, LEADING or TRAILING
		/// specification into the equivalent SQL Server TRIM, LTRIM, or RTRIM function.
		/// </summary>
		/// <param name="node">A function parse node defining the function.</param>
		/// <returns>The translated expression.</returns>
		public override RYH nS (RYM node)
		{
			RYH result;
			RYt<RYH> arguments = ((RwX) node).s();
			// The first argument is the BOTH, LEADING or TRAILING specification. With three
			// arguments the second is an optional trim-character expression, which may be null,
			// and the third is the string.
			if (2 == arguments.P() || 3 == arguments.P())
			{
				RkM trimSpecification = (RkM) arguments.h(0);
				// The comparison ignores case; any other word throws rather than falling back.
				String trimType = ((String) trimSpecification.h()).ToUpper();
				String translatedName;
				if (trimType.Equals("BOTH"))
				{
					translatedName = "TRIM";
				}
				
				else if (trimType.Equals("LEADING"))
				{
					translatedName = "LTRIM";
				}
				
				else if (trimType.Equals("TRAILING"))
				{
					translatedName = "RTRIM";
				}
				else
				{
					throw new System.Exception("Unsupported trim type: " + trimType);
				}
				
				// LTRIM and RTRIM here take only the string, so a LEADING or TRAILING call with an
				// explicit trim character is left to the base translation.
				if (!(translatedName.Equals("TRIM")) && (3 == arguments.P()) && !(arguments.h(1) == null))
				{
					result = base.nS(node);
				}
				else
				{
					RYt<RYH> trimArguments = new RYt<RYH>(2);
					if (3 == arguments.P())
					{
						// A null trim character is dropped, so the call becomes TRIM(s) with a
						// single argument.
						if (!(arguments.h(1) == null))
							trimArguments.Add(arguments.h(1));
						trimArguments.Add(arguments.h(2));
					}
					else
					{
						trimArguments.Add(arguments.h(1));
					}
					result = new RwX(translatedName, node.h(), trimArguments);
				}
			}
			else
			{
				result = base.nS(node);
			}
			return result;
		}
	}
}
