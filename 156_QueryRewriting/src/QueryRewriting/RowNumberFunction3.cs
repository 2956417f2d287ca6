/*
 * Registers the scalar function _ROW_NUMBER_, which takes zero or one argument, always returns -1
 * when invoked and reports itself as non-aggregate.
 */
using EvdeFen.Sql;

namespace QueryRewriting
{
	class RowNumberFunction3 : ScalarFunctionBase
	{
		public RowNumberFunction3()
			: base("_ROW_NUMBER_", 11, 0, 1)
		{

		}

		public override object Invoke(ProviderContext context, object[] args)
		{
			object result = -1;
			return result;
		}

		public override bool IsAggregate()
		{
			bool aggregate = false;
			return aggregate;
		}
	}
}
