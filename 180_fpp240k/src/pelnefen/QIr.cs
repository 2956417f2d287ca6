/*
 * Amx variant named "PgSQL", built with no base argument and seeded from QIy.dcq; XN makes a fresh
 * instance.
 */
using pelnefen;

namespace pelnefen
{
	internal sealed class QIr : Amx
	{
		public QIr() : base(null)
		{
			LO(QIy.dcq.l());
		}

		public override string Xg()
		{
			string name = "PgSQL";
			return name;
		}

		public override Amx XN()
		{
			Amx copy = new QIr();
			return copy;
		}
	}
}
