/*
 * Sqlite dialect of FormulaPrinter, built by passing null to the base constructor and using the
 * metadata of ReplacementTemplate.Sqlite; Clone returns a fresh instance.
 */
using System.Web;

namespace QueryEngine
{
	internal sealed class SqliteDialect : FormulaPrinter
	{

	#region 'Constructors'
		public SqliteDialect() : base(null)
		{

			SetMetadata(ReplacementTemplate.Sqlite.GetMetadata());

		}
	#endregion

	#region 'Methods'

		public override string DialectName()
		{
			string name = "Sqlite";
			return name;
		}
		public override FormulaPrinter Clone()
		{
			FormulaPrinter dialect = new SqliteDialect();
			return dialect;
		}

	#endregion
	}
}
