/*
 * Picks parent-table relations for a small set of attachment and note child tables. GetRelations
 * matches the table name and passes that pair's column, table and schema names to AddRelation.
 * AddRelation reads the inherited dfn map. If neither parent key column has an entry there, it
 * adds a plain column-pairing relation. Otherwise it builds a WHERE ... IN (SELECT ...) clause
 * from the entry's EQUAL value or IN list.
 */
namespace App.Buffers {
	internal class RelationBase : nCD {
		public RelationBase(IRequestBase connection, @in info) : base(connection, info) {
		}
	}

	internal class AttachmentRelations : RelationBase {
		public AttachmentRelations(IRequestBase connection, @in info) : base(connection, info) {
		}

		/// <summary>
		/// Names are tested with StringHelper.si in a fixed order, and the first match returns at
		/// once. The invoice notes table reuses the invoice parent columns. Any other name gets an
		/// empty list.
		/// </summary>
		public override ResultList<nCD.hI> GetRelations(string table) {
			ResultList<nCD.hI> relations = new ResultList<nCD.hI>();
			if (StringHelper.si(table, "standardreceiptsattachments")) {
				return AddRelation(relations, "standardreceiptsstandardreceiptid", "standardreceiptsuniqid", "standardreceiptid", "standardreceiptuniqid", "standardreceipts", "standardreceiptsattachments", "Financials");
			}
			if (StringHelper.si(table, "receivablesinvoicesattachments")) {
				return AddRelation(relations, "receivablesinvoicescustomertransactionid", "receivablesinvoicesuniqid", "customertransactionid", "customertransactionuniqid", "receivablesinvoices", "receivablesinvoicesattachments", "Financials");
			}
			if (StringHelper.si(table, "receivablescreditmemosattachments")) {
				return AddRelation(relations, "receivablescreditmemoscustomertransactionid", "receivablescreditmemosuniqid", "customertransactionid", "customertransactionuniqid", "receivablescreditmemos", "receivablescreditmemosattachments", "Financials");
			}
			if (StringHelper.si(table, "receivablesinvoicesnotes")) {
				return AddRelation(relations, "receivablesinvoicescustomertransactionid", "receivablesinvoicesuniqid", "customertransactionid", "customertransactionuniqid", "receivablesinvoices", "receivablesinvoicesnotes", "Financials");
			}
			return relations;
		}

		private ResultList<nCD.hI> AddRelation(ResultList<nCD.hI> relations, string parentIdColumn, string parentUniqIdColumn, string idColumn, string uniqIdColumn, string parentTable, string childTable, string schema) {
			// With no entry for either parent key column, the relation pairs the child's uniqid
			// and id columns with the parent's, so no subquery text is built.
			if (!dfn.ContainsKey(parentUniqIdColumn) && !dfn.ContainsKey(parentIdColumn)) {
				relations.Add(new nCD.hI(new string[] { parentUniqIdColumn, parentIdColumn }, parentTable, new string[] { uniqIdColumn, idColumn }, new string[] { idColumn, uniqIdColumn }));
				return relations;
			}

			// The clause is left open after "where ". Each branch below appends one condition and
			// the ")" that closes the IN. For example, EQUAL 7 on the id column ends it with
			// "standardreceiptid=7)".
			string subquery = "WHERE ([Evdefen].[" + schema + "].[" + childTable + "].[" + parentUniqIdColumn + "], [Evdefen].[" + schema + "].[" + childTable + "].[" + parentIdColumn
				+ "]) IN (SELECT [Evdefen].[" + schema + "].[" + parentTable + "].[" + uniqIdColumn + "], [Evdefen].[" + schema + "].[" + parentTable + "].[" + idColumn
				+ "] FROM [Evdefen].[" + schema + "].[" + parentTable + "] where ";
			// The id column is checked first, so the uniqid entry is used only when there is no id
			// entry.
			if (dfn.ContainsKey(parentIdColumn)) {
				if (dfn.K(parentIdColumn).U() == YvX.EQUAL) {
					relations.Add(new nCD.hI("", "", "", subquery + idColumn + "=" + dfn.K(parentIdColumn).D() + ")"));
				} else if (dfn.K(parentIdColumn).U() == YvX.IN && dfn.K(parentIdColumn).m() != null) {
					relations.Add(new nCD.hI("", "", "", subquery + idColumn + " IN (" + JoinValues(dfn.K(parentIdColumn).m()) + "))"));
				}
			} else if (dfn.ContainsKey(parentUniqIdColumn)) {
				if (dfn.K(parentUniqIdColumn).U() == YvX.EQUAL) {
					relations.Add(new nCD.hI("", "", "", subquery + uniqIdColumn + "=" + dfn.K(parentUniqIdColumn).D() + ")"));
				} else if (dfn.K(parentUniqIdColumn).U() == YvX.IN && dfn.K(parentUniqIdColumn).m() != null) {
					relations.Add(new nCD.hI("", "", "", subquery + uniqIdColumn + " IN (" + JoinValues(dfn.K(parentUniqIdColumn).m()) + "))"));
				}
			}
			return relations;
		}

		/// <summary>
		/// Each value is appended with a trailing comma, and then the length is cut by one. The
		/// list "1","2" becomes "1,2". Values are inserted as they are, with no quoting.
		/// </summary>
		private string JoinValues(ResultList<string> values) {
			StringBuilderWrapper joined = new StringBuilderWrapper();
			using (ItemEnumerator<string> items = values.L()) {
				while (items.MoveNext()) {
					joined.sT(items.get_Current()).sT(",");
				}
			}
			joined.v(joined.S() - 1);
			return joined.ToString();
		}
	}
}
