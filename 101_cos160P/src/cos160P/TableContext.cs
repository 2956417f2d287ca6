/*
 * Holds a connection string, provider name, properties and options together.
 */
namespace cos160P {
	internal class TableContext {
		public string ConnectionString;
		public string ProviderName;
		public AttributeMap Properties;
		public ML Options;
	}
}
