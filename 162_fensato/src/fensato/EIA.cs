/*
 * Abstract base for table descriptors that hold a catalog name in O and a table name in dhk,
 * exposed by V() and g(). The static factory r lists the tables of a schema through ro.WJ and
 * takes the first one whose o() matches the requested name under PP.xc. Its ____INTERNAL_TYPE
 * property then picks the concrete subclass: each of the four relational data-model markers gives
 * an ETV with its own layout kind, and any other value gives an ETW.
 */
using fensato;
using System;

namespace fensato
{
	internal abstract class EIA
	{
		protected internal string dhk = null;
		protected internal string O = null;
		public abstract string xE();

		// enum
		protected internal EIz E = default(EIz);

		protected internal EIA(string strCatalog, string strTable)
		{
			O = strCatalog;
			dhk = strTable;
		}

		public string g()
		{
			string n = dhk;
			return n;
		}

		public string V()
		{
			string n = O;
			return n;
		}

		public EIz L()
		{
			EIz n = this.E;
			return n;
		}

		/// <summary>
		/// Throws when no listed table matches. The ETV branches take their names from the matched
		/// OWC, while the ETW fallback keeps the caller's schema and table strings as given.
		/// </summary>
		public static EIA r(IO ro, string schema, string table)
		{
			OWC[] tables = new OWC[0];
			try
			{
				tables = ro.WJ(null, schema, null);
			}
			catch (Exception)
			{
				throw;
			}

			OWC match = null;
			foreach (OWC candidate in tables)
			{
				if (PP.xc(candidate.o(), table))
				{
					match = candidate;
					break;
				}
			}

			if (match == null)
			{
				throw new Exception(EUU.K("The table '{0}' with schema '{1}' doesn't exist.", table, schema));
			}

			if ("____RELATIONAL_DATAMODEL_ARRAY".Equals(match.Bv("____INTERNAL_TYPE")))
			{
				EIA n = new ETV(match);
				return n;
			}
			else
			if ("____RELATIONAL_DATAMODEL_ARRAY_OF_PRIMITIVE_ARRAY".Equals(match.Bv("____INTERNAL_TYPE")))
			{
				EIA n = new ETV(match, EIz.Two_Dimensional);
				return n;
			}
			else
			if ("____RELATIONAL_DATAMODEL_MAP".Equals(match.Bv("____INTERNAL_TYPE")))
			{
				EIA n = new ETV(match, EIz.Key_Value);
				return n;
			}
			else
			if ("____RELATIONAL_DATAMODEL_TUPLE".Equals(match.Bv("____INTERNAL_TYPE")))
			{
				EIA n = new ETV(match, EIz.Tuple);
				return n;
			}
			else
			{
				EIA n = new ETW(schema, table);
				return n;
			}
		}
	}
}
