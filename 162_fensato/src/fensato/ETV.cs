/*
 * Table descriptor built from a matched OWC entry. The catalog and table names come from its U()
 * and o(), the source name from ____SOURCE_COLLECTION_NAME, and the layout kind defaults to
 * Relational. n() collects, once and lazily, the values of properties whose key carries the
 * array-path prefix, then returns the first value.
 */
using fensato;
using NVFd;

namespace fensato
{
	internal sealed class ETV : EIA
	{
		readonly OWC schemaInfo = null;
		object[] arrayPaths = null;

		public ETV(OWC aschem, EIz atype) : base(aschem.U(), aschem.o())
		{
			E = atype;
			schemaInfo = aschem;
		}

		public ETV(OWC aschem) : this(aschem, EIz.Relational)
		{
		}

		public override string xE()
		{
			string str = schemaInfo.Bv("____SOURCE_COLLECTION_NAME");
			return str;
		}

		public string n()
		{
			if (arrayPaths == null)
			{
				LoadArrayPaths();
			}

			// When no key has the prefix, arrayPaths is empty and indexing [0] throws
			// IndexOutOfRangeException.
			string str = (string)arrayPaths[0];
			return str;
		}

		private void LoadArrayPaths()
		{
			VJI<string> names = new VJI<string>();
			string[] array = schemaInfo.HR();
			foreach (string text in array)
			{
				if (text.StartsWith("____RELATIONAL_DATAMODEL_PATH_OF_ARRAY__#"))
				{
					names.Add(text);
				}
			}

			arrayPaths = new object[names.dH()];
			for (int j = 0; j < names.dH(); j++)
			{
				arrayPaths[j] = schemaInfo.Bv(names.AR(j));
			}
		}
	}
}
