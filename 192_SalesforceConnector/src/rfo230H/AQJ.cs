/*
 * Runs one query through the executor with a row cap, passing it the inverse of the streaming
 * flag. When Ano.g is set, it first hands the query text to Ano.Y. It then passes the thrown
 * exception or the result to Ano.C before returning or rethrowing.
 */
using System;

namespace rfo230H
{
	internal class AQJ
	{
		private AnE query;
		private AnH executor;
		private bool streaming;

		public AQJ(AnH executor, AnE query, bool streaming)
		{
			this.query = query;
			this.executor = executor;
			this.streaming = streaming;
		}

		public sR O(int maxRows)
		{
			sR result = null;
			Exception error = null;
			try
			{
				if (Ano.g)
				{
					Ano.Y("*** Turned into the query ***\n\t" + query.fQ().M().Y());
				}
				result = executor.Ag(query, maxRows, !streaming);
			}
			catch (Exception ex)
			{
				error = ex;
				throw;
			}
			finally
			{
				Ano.C(error, result);
			}
			return result;
		}
	}
}
