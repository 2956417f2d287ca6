/*
 * Descriptor for plain tables, whose source name is simply the table name.
 */
using fensato;

namespace fensato
{
	internal sealed class ETW : EIA
	{
		public ETW(string strCatalog, string strTable) : base(strCatalog, strTable)
		{
		}

		public override string xE()
		{
			string n = dhk;
			return n;
		}
	}
}
