/*
 * Context whose base receives null and the given object, and whose child handlers are MimePart
 * instances.
 */
using System.Transactions;
using System.Data.Common;

using System.Data.Odbc;

namespace NetSuiteConnector
{
	internal sealed class ChildContext : ContextBase {

		
		public ChildContext(object c) : base(null, c) { }
		protected internal override ContextHandler CreateChildHandler()
		{
			// Each call builds a new handler that references this context.
			ContextHandler c = new MimePart(false, (ContextBase)this);
			return c;
		}


	}
}
