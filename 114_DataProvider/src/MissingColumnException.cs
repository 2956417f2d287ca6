/*
 * Exception whose message names the column that could not be found.
 */
using System;

namespace DataProvider
{
	internal sealed class MissingColumnException : Exception
	{
		public MissingColumnException(string column)
			: base(CacheErrors.T("The column [{0}] does not exist.", new object[1] { column }))
		{
		}
	}
}
