using System.Data.Common;
using System.Text;

namespace DataProviderSettings
{
	/// <summary>
	/// Writes keyword/value pairs as one connection string, quoting values the way
	/// DbConnectionStringBuilder reads them back.
	/// </summary>
	internal sealed class ConnectionStringBuilder
	{
		private readonly StringBuilder _builder = new StringBuilder();

		public void Add(string key, string value)
		{
			DbConnectionStringBuilder.AppendKeyValuePair(_builder, key, value);
		}

		public string ToConnectionString()
		{
			return _builder.ToString();
		}
	}
}
