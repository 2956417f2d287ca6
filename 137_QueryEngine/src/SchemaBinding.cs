/*
 * Pairs a column with a marker style; both are fixed at construction and only read afterwards.
 */
namespace QueryEngine
{
	internal class SchemaBinding : IParameterBinding
	{
		private IColumnInfo source;

		private MarkerStyle target;

		public SchemaBinding(IColumnInfo column, MarkerStyle marker)
		{
			source = column;
			target = marker;
		}

		public IColumnInfo GetSource()
		{
			IColumnInfo result = source;
			return result;
		}

		public MarkerStyle GetTarget()
		{
			MarkerStyle result = target;
			return result;
		}
	}
}
