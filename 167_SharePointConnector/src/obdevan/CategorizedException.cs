/*
 * Exception that carries an error category next to its message, and each constructor also builds a
 * combined text of the two.
 */
using System;

namespace obdevan
{
	internal class CategorizedException : Exception
	{
		private string category;

		private string fullMessage;

		public CategorizedException(string errorCategory, string message)
			: base(message)
		{
			category = errorCategory;
			// A null category becomes empty, so category "Cluster" with message "x" gives "Cluster
			// -- x", and a null category gives " -- x".
			fullMessage = ((errorCategory == null) ? "" : errorCategory) + " -- " + message;
		}

		public CategorizedException(string errorCategory, string message, Exception inner)
			: base(message, inner)
		{
			category = errorCategory;
			fullMessage = ((errorCategory == null) ? "" : errorCategory) + " -- " + message;
		}
	}
}
