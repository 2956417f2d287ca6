/*
 * MySQL dialect of FormulaPrinter, built with a DefaultValueConverter and the metadata of
 * ReplacementTemplate.MySql; Clone returns a fresh instance.
 */
using System.Web;

namespace QueryEngine
{
	internal sealed class MySqlDialect : FormulaPrinter
	{

	#region 'Constructors'
		public MySqlDialect() : base(new DefaultValueConverter())
		{

			SetMetadata(ReplacementTemplate.MySql.GetMetadata());

		}
	#endregion

	#region 'Methods'

		public override string DialectName()
		{
			string name = "MySQL";
			return name;
		}
		public override FormulaPrinter Clone()
		{
			FormulaPrinter dialect = new MySqlDialect();
			return dialect;
		}

	#endregion
	}
}
