/*
 * Abstract base whose subclasses supply ResolveOrdinal and CreateNode. Each instance also builds a
 * private ParsingConfig that starts disabled, with element name PERIOD, delimiter "." and no
 * mappings.
 */
namespace QueryEngine
{
	internal abstract class ExpressionBuilder
	{
		public ExpressionBuilder()
		{
			this.config = new ExpressionBuilder.ParsingConfig();
		}

		protected internal abstract int ResolveOrdinal(TableInfo function);

		protected internal abstract ExpressionNode3 CreateNode(TableInfo expression, int beginRow);

		private ExpressionBuilder.ParsingConfig config;

		private sealed class ParsingConfig
		{
			public ParsingConfig()
			{
				this.IsEnabled = false;
				this.ElementName = "PERIOD";
				this.Delimiter = ".";
				this.Mappings = null;
			}

			public bool IsEnabled;

			public string ElementName;

			public string Delimiter;

			public SyncHashtable<string, int> Mappings;
		}
	}
}
