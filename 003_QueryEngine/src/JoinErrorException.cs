/*
 * Exception for a list of errors: each error is described by MetadataHelper.DescribeError, and the
 * descriptions are joined one per line into the detail text passed to MetadataException.
 */
using System;
using System.Collections.Generic;

namespace QueryEngine
{
	internal sealed class JoinErrorException : MetadataException
	{

		private static string FormatErrors(IList<Exception> errors)
		{
			SqlBuilder sb = new SqlBuilder();
			IEnumerator<Exception> enumerator = errors.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Exception ex = enumerator.Current;
					// The separator goes only between entries, so an empty list yields an empty
					// detail string.
					if (sb.Length() > 0)
					{
						sb.Append(MetadataHelper.NewLine);
					}
					sb.Append(MetadataHelper.DescribeError(ex));
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return sb.ToString();
		}

		public JoinErrorException(string message, IList<Exception> errors) : base(message, FormatErrors(errors))
		{
		}
	}
}
