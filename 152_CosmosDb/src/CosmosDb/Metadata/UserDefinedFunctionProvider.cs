/*
 * Recognises user-defined functions by the udf. prefix. FindFunction returns a new
 * UserDefinedFunction for such a name whatever the argument count or schema, and IsFunctionColumn
 * flags columns whose name has that prefix. GetFunction returns null and AddFunction stores
 * nothing.
 */
using System;
using System.Runtime.CompilerServices;

namespace CosmosDb.Metadata
{
	internal class UserDefinedFunctionProvider : FunctionProviderBase
	{
		internal static byte[] cachedBytes;

		public override ProviderFunction GetFunction(ColumnKey key)
		{
			ProviderFunction function = null;
			return function;
		}

		public override ProviderFunction FindFunction(string name, int argumentCount, string schema)
		{
			ProviderFunction function;
			bool flag = !ConnectionStringUtil.StartsWith(name, "udf.", true);
			if (!flag)
			{
				function = new UserDefinedFunction(name);
			}
			else
			{
				function = null;
			}
			return function;
		}

		public override void AddFunction(ProviderFunction function)
		{
		}

		public override bool IsFunctionColumn(PartitionKeyRef table, ColumnKey column)
		{
			bool isFunction = ConnectionStringUtil.StartsWith(((ColumnNode)column).GetName(), "udf.", true);
			return isFunction;
		}

		public UserDefinedFunctionProvider() : base()
		{
		}
	}
}
