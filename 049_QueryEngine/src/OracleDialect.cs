/*
 * Oracle dialect of FormulaPrinter, built with an IdentifierFormatter and the metadata of
 * ReplacementTemplate.Oracle; Clone returns a fresh instance.
 */
using System.Web;

namespace QueryEngine
{
	internal sealed class OracleDialect : FormulaPrinter
	{

	#region 'Constructors'
		public OracleDialect() : base(new IdentifierFormatter())
		{

			SetMetadata(ReplacementTemplate.Oracle.GetMetadata());

		}
	#endregion

	#region 'Methods'

		public override string DialectName()
		{
			string name = "Oracle";
			return name;
		}
		public override FormulaPrinter Clone()
		{
			FormulaPrinter dialect = new OracleDialect();
			return dialect;
		}

	#endregion
	}
}
