/*
 * Printer for Sqlite, which passes null as the syntax to the base constructor and
 * ParameterBuilder.cde.O() to CR. Clone returns a new SqliteDialect.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class SqliteDialect : Printer
	{
		public SqliteDialect() : base(null )
		{
			CR(ParameterBuilder.cde.O());
		}
		public override string DialectName()
		{
			string ir = @"Sqlite";
			return ir;
		}
		public override Printer Clone()
		{
			Printer ir = new SqliteDialect();
			return ir;
		}
	}
}
