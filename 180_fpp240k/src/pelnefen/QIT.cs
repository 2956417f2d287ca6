/*
 * Amx variant named "PgSQLSys_Int", built with no base argument and seeded through LO from
 * QIy.dcs; XN returns a fresh instance.
 */
using pelnefen;

namespace pelnefen
{
	internal sealed class QIT : Amx
	{
		public QIT() : base(null)
		{
			LO(QIy.dcs.l());
		}

		public override string Xg()
		{
			string name = "PgSQLSys_Int";
			return name;
		}

		public override Amx XN()
		{
			Amx copy = new QIT();
			return copy;
		}
	}
}
