using System.Data.Common;

namespace QueryRewriting
{
	/// <summary>
	/// Oracle dialect context built on a QeH and ConnectionScope.cgy.A(); CreateInstance returns a
	/// newly configured copy.
	/// </summary>
	internal sealed class OracleDialect : CodeContext
	{
		public OracleDialect() : base(new QeH())
		{
			bw(ConnectionScope.cgy.A());
		}

		public override string DialectName()
		{
			return "Oracle";
		}

		public override CodeContext CreateInstance()
		{
			return new OracleDialect();
		}
	}
}
