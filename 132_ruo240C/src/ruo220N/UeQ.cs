using System;

namespace  ruo220N
{
	/// <summary>
	/// Base class for the TIMESTAMPADD and TIMESTAMPDIFF scalar functions for
	/// SQL Server, which maps SQL_TSI_XXX interval names to SQL Server date parts.
	/// </summary>
	class UeQ : UHz
	{
		// A map of SQL_TSI_XXX interval names to SQL Server date parts
		protected internal static nHt<String, String> intervalNames;

		/// <summary>
		/// Extracts the date part name from the SQLTSIXXX string
		/// expression.
		///
		/// It will translate the SQLTSIXXX into a name that MSSQL understands.
		/// </summary>
		/// <param name="interval">The SQLTSIXXX string expression.</param>
		/// <returns>The translated name, or the original text when it is not known.</returns>
		protected internal string FindInterval(RwO interval)
		{
			// The lookup tries every key in turn using Sc.Cf. When nothing matches, the input text
			// is passed through unchanged, so a name that is already a date part, such as "day",
			// still works.
			String text = interval.E();
			String datePart = null;
			nVH keys = UeQ.intervalNames.o();
			while (keys.Fr())
			{
				String name = (String) keys.FF();
				if (Sc.Cf(text, name))
				{
					datePart = UeQ.intervalNames.E(name);
					break;
				}
			}
			String result;
			// A blank mapped value counts the same as no match.
			if (Sc.Cu(datePart))
			{
				result = text;
			}
			else
			{
				result = datePart;
			}
			return result;
		}

		/// <summary>
		/// The map is filled once, before any translator uses it, and is shared by the TIMESTAMPADD
		/// and TIMESTAMPDIFF subclasses.
		/// </summary>
		static UeQ ()
		{
			// Initialize the interval mapping
			intervalNames = new nHt<String, String>();
			intervalNames.E("SQL_TSI_SECOND", "second");
			intervalNames.E("SQL_TSI_MINUTE", "minute");
			intervalNames.E("SQL_TSI_HOUR", "hour");
			intervalNames.E("SQL_TSI_DAY", "day");
			intervalNames.E("SQL_TSI_WEEK", "week");
			intervalNames.E("SQL_TSI_MONTH", "month");
			intervalNames.E("SQL_TSI_QUARTER", "quarter");
			intervalNames.E("SQL_TSI_YEAR", "year");
		}
	}
}
