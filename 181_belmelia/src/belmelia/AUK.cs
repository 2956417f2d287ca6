/*
 * Builds one follow-up SELECT per key value found in a statement's criteria. IO stores the
 * connection in h and, unless statement.h().c() is true, calls BuildKeyQueries. BuildKeyQueries
 * refills the key-column map through M, reads the key columns for the lower-cased table name
 * through L, and builds each query from the select list that n produces. Both h and the schema in
 * J are fields, so IO must set h before the builder reads it.
 */
using System;
using ceo;
using cs;

namespace belmelia
{
	internal class AUK : HQU
	{
		protected internal SA h;

		protected internal pd J;

		/// <summary>
		/// Maps a table name to a comma-separated list of key columns. M fills it and L reads it.
		/// </summary>
		protected internal vJd<string, string> i = new vJd<string, string>();

		public vQN[] IO(er connection, vQN statement)
		{
			vQN[] queries = null;
			h = connection;
			bool skip = statement.h().c();
			if (! skip)
			{
				queries = BuildKeyQueries(statement);
			}
			vQN[] result = queries;
			return result;
		}

		private vQN[] BuildKeyQueries(vQN statement)
		{
			// M re-adds every entry on each call, so the map is filled before L is used below.
			M();
			vQN[] result = null;
			Hzr parsed = statement.h();
			string table = parsed.s().Y();
			J = ez.ss(h, table);
			vUl statementType = parsed.o();
			Hzl select = statement.h().i();
			// Only vUl.ayg statements that have criteria get queries. In every other case, or when
			// no key column yields values, the result is null.
			if (statementType == vUl.ayg)
			{
				bool noCriteria = select.PS() == null;
				if (! noCriteria)
				{
					HBv<string> keyValues = new HBv<string>();
					// Example: table "Inbox" is looked up as "inbox", which splits into
					// parentfolderid and then itemid, tried in that order.
					string[] keyColumns = rH.Aq(L(table.ToLower()), ",");
					if (keyColumns != null)
					{
						string[] columns = keyColumns;
						for (int index = 0; index < columns.Length; index++)
						{
							string keyColumn = columns[index];
							HYF criteria = select.PS();
							ez.A(criteria, keyValues, keyColumn);
							string remainingCriteria = ez.sG(criteria, J);
							// The first key column that yields values decides the result, and the
							// break below stops the later columns from being tried.
							if (keyValues.SW() > 0)
							{
								result = new vQN[keyValues.SW()];
								int valueIndex = 0;
								while (valueIndex < keyValues.SW())
								{
									string where = " WHERE ";
									string conjunction = "";
									if (! rH.Le(remainingCriteria))
									{
										conjunction = " " + ez.XX((Hpl)criteria) + " ";
									}
									// With no remaining criteria this gives, for example, SELECT
									// a,b FROM Inbox WHERE itemid='O''Brien'. Single quotes in a
									// value are doubled, and a null value becomes ''.
									result[valueIndex] = new vQN(Hzr.i(string.Concat(new string[]
									{
										"SELECT ",
										n(select),
										" FROM ",
										table,
										where,
										remainingCriteria,
										conjunction,
										keyColumn,
										"='",
										(keyValues.gm(valueIndex) ?? "").Replace("'", "''"),
										"'"
									})), 1);
									valueIndex++;
								}
								break;
							}
						}
					}
				}
			}
			vQN[] queries = result;
			return queries;
		}

		private string n(Hzl select)
		{
			QTT builder = new QTT();
			HpO<HYY> columns = select.Pg().M();
			try
			{
				while (columns.MoveNext())
				{
					HYY column = columns.Current;
					// A comma is added only once the builder already holds text, so columns a, b
					// and c give "a,b,c".
					builder.BK((builder.i() == 0) ? column.c() : ("," + column.c()), true);
				}
			}
			finally
			{
				if (columns != null)
				{
					((IDisposable)columns).Dispose();
				}
			}
			return builder.ToString();
		}

		public string L(string a)
		{
			string text = i.b(a);
			return text;
		}

		public void M()
		{
			i.k("folders", "ParentFolderId,parentfoldername");
			// The keys are matched against the lower-cased table name, so mixed-case keys such as
			// "SentItems" also have a lower-cased entry.
			i.k("calendar", "ItemId");
			i.k("inbox", "parentfolderid,itemid");
			i.k("outbox", "itemid");
			i.k("SentItems", "parentfolderid,itemid");
			i.k("DeletedItems", "parentfolderid,itemid");
			i.k("Drafts", "parentfolderid,itemid");
			i.k("JunkEmail", "parentfolderid,itemid");
			i.k("sentitems", "parentfolderid,itemid");
			i.k("deleteditems", "parentfolderid,itemid");
			i.k("drafts", "parentfolderid,itemid");
			i.k("junkemail", "parentfolderid,itemid");
			i.k("contacts", "itemid");
			i.k("tasks", "itemid");
		}
	}

}
