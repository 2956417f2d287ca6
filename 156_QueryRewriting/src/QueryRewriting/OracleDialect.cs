/*
 * Printer for Oracle, built on OracleSyntax and with ParameterBuilder.F.O() passed to CR. Clone
 * returns a new OracleDialect instead of copying this one.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class OracleDialect : Printer
	{
		public OracleDialect() : base(new OracleSyntax())
		{
			CR(ParameterBuilder.F.O());
		}
		public override string DialectName()
		{
			string ir = @"Oracle";
			return ir;
		}
		public override Printer Clone()
		{
			Printer ir = new OracleDialect();
			return ir;
		}
	}
}
