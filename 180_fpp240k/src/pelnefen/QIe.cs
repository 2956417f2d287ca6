/*
 * Amx variant named "PgSQL_Int", built on a new Qmc and seeded from QIy.dcr; XN returns a fresh
 * instance.
 */
using pelnefen;

namespace pelnefen
{
	internal sealed class QIe : Amx
	{
		public QIe() : base(new Qmc())
		{
			LO(QIy.dcr.l());
		}

		public override string Xg()
		{
			string name = "PgSQL_Int";
			return name;
		}

		public override Amx XN()
		{
			Amx copy = new QIe();
			return copy;
		}
	}
}
