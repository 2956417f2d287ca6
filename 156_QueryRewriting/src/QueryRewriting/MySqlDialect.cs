/*
 * Printer for MySQL, built on BaseSyntax and with ParameterBuilder.w.O() passed to CR. Clone
 * builds a new MySqlDialect instead of copying this one.
 */
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Security.Cryptography.X509Certificates;

namespace QueryRewriting
{
	sealed class MySqlDialect : Printer
	{
		public MySqlDialect() : base(new BaseSyntax())
		{
			CR(ParameterBuilder.w.O());
		}
		public override string DialectName()
		{
			string ir = @"MySQL";
			return ir;
		}
		public override Printer Clone()
		{
			Printer ir = new MySqlDialect();
			return ir;
		}
	}
}
