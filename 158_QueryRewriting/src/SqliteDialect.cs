using System.Data.Common;

namespace QueryRewriting
{
	/// <summary>
	/// Sqlite dialect context built with a null base argument and ConnectionScope.cgu.A();
	/// CreateInstance returns a new copy.
	/// </summary>
	internal sealed class SqliteDialect : CodeContext
	{
		public SqliteDialect() : base(null)
		{
			bw(ConnectionScope.cgu.A());
		}

		public override string DialectName()
		{
			return "Sqlite";
		}

		public override CodeContext CreateInstance()
		{
			return new SqliteDialect();
		}
	}
}
