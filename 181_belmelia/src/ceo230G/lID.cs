/*
 * Builds one single-row SELECT per key value for a statement whose command kind is JcI.G. It takes
 * the target table's key columns from a fixed table-to-columns map, pulls that column's values out
 * of the statement's criteria, and emits one query per value. rF is the entry point: it stores the
 * context in g before BuildKeyQueries uses it to resolve the schema r. It returns null when the
 * command's X() flag is set or no query applies.
 */
using System;using System.Collections.Generic;
using System.Data.Common;

using EvdeFen.ODBCm.Core;

namespace ceo230G {
internal class lId : Jwf {
	protected internal fO g;
	protected internal SO r;
	protected internal dbw<string,string> k = new dbw<string,string>();

	public lId() : base() {
	}
	public override dJd[] rF(vS context, dJd statement) {
		dJd[] queries = null;
		this.g = context;
		bool skip = statement.K().X();
		if(!skip)
			queries = BuildKeyQueries(statement);
		return queries;
	}
	private dJd[] BuildKeyQueries(dJd statement) {
		// D refills the key-column map on every call, so k is populated before u looks up the
		// table below.
		D();
		dJd[] queries = null;
		JvG command = statement.K();
		string table = command.l().VL();
		this.r = OY.e(this.g, table);// current connection schema.
		JcI kind = command.f();
		JvI properties = statement.K().u(); // query properties.
		
		if(kind == JcI.G) {
			if(properties.dq() != null) {
				Jbq<string> keyValues = new Jbq<string>();
				// Looks up the key columns by the lowercased table name. Entries stored with mixed
				// case, such as "SentItems", also have a lowercased entry in D.
				string[] keyColumns = lle.Fv(u(table.ToLower()), ",");
				if(keyColumns != null) {
					foreach(string keyColumn in keyColumns) {
						JGb criteria = properties.dq();
						OY.Z(criteria, keyValues, keyColumn);
						string condition = OY.jV(criteria, this.r);
						// Only the first key column for which the criteria yield values is used;
						// the break below ends the scan.
						if(keyValues.dW() > 0) {
							queries = new dJd[keyValues.dW()];
							for(int index = 0; index < keyValues.dW(); index++) {
								string conjunction = "";
								// The conjunction from OY.jf is added only when a remaining
								// condition exists. With condition a=1 the WHERE reads "a=1
								// <conjunction> itemid='x'"; with an empty condition it is just
								// "itemid='x'". Quotes are doubled, so O'Brien becomes 'O''Brien',
								// and a null value becomes ''.
								if(!lle.Ft(condition))
									conjunction = " " + OY.jf((JGI)criteria) + " ";
								queries[index] = new dJd(JvG.T("SELECT " + JoinColumnNames(properties) + " FROM " + table + " WHERE " + condition + conjunction + keyColumn + "='" + (keyValues.gY(index) ?? "").Replace("'", "''") + "'"), 1);
							}
							break;
						}
					}
				}
			}
		}
		return queries;
	}
	private string JoinColumnNames(JvI properties) {
		lYJ builder = new lYJ();
		foreach(JGf column in properties.dY()) {
			builder.Fm((builder.X() == 0 ? column.K() : ("," + column.K())));
		}
		return builder.ToString();
	}

	public string u(string table) {
		string s = this.k.y(table);
		return s;
	}
	public void D() {
		this.k.y("folders","ParentFolderId,parentfoldername");
		this.k.y("calendar","ItemId");
		this.k.y("inbox","parentfolderid,itemid");
		this.k.y("outbox","itemid");
		this.k.y("SentItems","parentfolderid,itemid");
		this.k.y("DeletedItems","parentfolderid,itemid");
		this.k.y("Drafts","parentfolderid,itemid");
		this.k.y("JunkEmail","parentfolderid,itemid");
		this.k.y("sentitems","parentfolderid,itemid");
		this.k.y("deleteditems","parentfolderid,itemid");
		this.k.y("drafts","parentfolderid,itemid");
		this.k.y("junkemail","parentfolderid,itemid");
		this.k.y("contacts","itemid");
		this.k.y("tasks","itemid");
	}
}
} // end
