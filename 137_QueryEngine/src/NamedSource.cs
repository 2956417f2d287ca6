/*
 * Wraps another aliased source: it builds on that source's input and dialect and copies its state.
 * It then adds an alias and a distinct flag, both fixed at construction and only read afterwards.
 */
using System.Data.Common;


namespace QueryEngine
{
	internal sealed class NamedSource : IAliasedSource
	{
		private string alias;
		private bool distinct;

		public NamedSource(IAliasedSource source, string sourceAlias, bool isDistinct) : base(source.GetInput(), source.GetDialect())
		{
			base.CopyFrom(source);
			alias = sourceAlias;
			distinct = isDistinct;
		}

		public string GetAlias()
		{
			string result = alias;
			return result;
		}

		public bool IsDistinct()
		{
			bool result = distinct;
			return result;
		}
	}
}
