/*
 * Sends the query, with its timeout, parameters and flags, to the native connection's CreateWriter
 * and returns the resulting rows.
 */
using System.Runtime.CompilerServices;

namespace QueryEngine
{
	internal sealed class SysTablesAltStep : QueryStatement
	{
		protected internal override IRowSet Execute()
		{
			ExpressionContext expressionContext = new ExpressionContext(this.query, this.timeout);
			return this.context.GetNativeConnection().CreateWriter(expressionContext, this.parameters, this.flags);
		}
	}
}
