/*
 * MySQL dialect context built on a Tv and ConnectionScope.F.A(); CreateInstance returns a newly
 * configured copy.
 */
using System.Data.Common;

namespace QueryRewriting
{
	internal sealed class MySqlDialect : CodeContext
	{
		public MySqlDialect() : base(new Tv())
		{
			bw(ConnectionScope.F.A());
		}

		public override string DialectName()
		{
			return "MySQL";
		}

		public override CodeContext CreateInstance()
		{
			return new MySqlDialect();
		}
	}
}
