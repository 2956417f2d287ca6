/*
 * Resolves columns for parent-to-child queries by walking the relationship's entries to build
 * paths such as relationship.field or relationship.link.field. An empty result means the column is
 * dropped. If no entry matches, it throws 300 unless ignoreMissing is set.
 */
namespace rfo230H {
	internal class xgL : xgJ {
		private readonly xJo relationship;
		private readonly bool ignoreMissing;
		private readonly IcB<string> childNames;

		public xgL(xJo relationship, ft connection, Ifk query, bool ignoreMissing) : base(connection, query) {
			this.relationship = relationship;
			this.ignoreMissing = ignoreMissing;
			this.childNames = relationship.j();
		}

		public override xgV Qc(IQt column) {
			xgV mapping, result;

			// Any formula column throws when the relationship's Y() is positive, in every mode.
			if (column is IWo && this.relationship.Y() > 0) {
				throw new os("", "Aggregations in Parent to Child queries are not supported by Salesforce.");
			}

			if (column is IkP) {
				mapping = new xgV();
				mapping.N = "Id";
				mapping.B = base.C.W();
				mapping.I = "Id";
				result = mapping;
			} else {
				result = this.t(column);
			}

			return result;
		}

		public xgV t(IQt column) {
			xgV mapping = new xgV();
			mapping.B = column.V();

			if (mapping.B == null) {
				mapping.B = this.relationship.C();
			}

			VQ metadata = null;

			// Metadata is loaded only in display-name mode, after the table name is mapped through
			// the query when the query knows that name.
			if (this.X) {
				string tableName = mapping.B;

				if (base.C != null && base.C.Xo(tableName) != null) {
					tableName = base.C.M(tableName);
				}

				metadata = gI.Uf(this.i, tableName);
			}

			mapping.N = xWV.W(this.X, metadata, column.B());
			mapping.w = this.relationship.C();
			// The kind comes from the first relationship entry only.
			mapping.I = this.B(mapping.w, this.relationship.I().lZ(0).O(), column);
			xgV result = mapping;
			return result;
		}

		public string B(string parentName, Ino kind, IQt column) {
			string tableName = Ec.IV(column.V(), base.C.W());
			IfZ table = column.bf() != null ? column.bf() : new IfZ(tableName);
			string relationshipName = xWV.V(this.X, this.i, parentName);
			string fieldName = xWV.n(this.X, (Po)this.i, table.p(), column.B());

			// The first rule that matches across the entries wins, so the order of the checks
			// decides the path.
			if (kind == (Ino)3) {
				using (xxt<xgu> enumerator = this.relationship.I().a()) {
					while (enumerator.MoveNext()) {
						xgu child = enumerator.get_Current();

						if (xgf.a(child, table, this.childNames)) {
							// E.g. relationship Contacts and field LastName give
							// Contacts.LastName; a match through djy Owner gives
							// Contacts.Owner.LastName.
							return relationshipName + "." + fieldName;
						}

						if (xgf.p(child, table, this.childNames) && child.j()) {
							return relationshipName + "." + child.djy + "." + fieldName;
						}

						if (xgf.p(child, table, this.childNames) && child.M()) {
							return relationshipName + "." + child.djz + "." + fieldName;
						}
					}
				}
			} else {
				using (xxt<xgu> enumerator = this.relationship.I().a()) {
					while (enumerator.MoveNext()) {
						xgu child = enumerator.get_Current();

						if (xgf.a(child, table, this.childNames)) {
							return relationshipName + "." + fieldName;
						}

						if (xgf.p(child, table, this.childNames) && child.M()) {
							return relationshipName + "." + child.djy + "." + fieldName;
						}

						if (xgf.n(child, table, this.childNames) && child.D()) {
							// A match with D() returns empty, so the column is left out of the
							// query instead of failing.
							return "";
						}

						if (xgf.n(child, table, this.childNames) && child.k()) {
							return relationshipName + "." + child.djy + "." + fieldName;
						}

						if (xgf.p(child, table, this.childNames) && child.k()) {
							return relationshipName + "." + child.djz + "." + fieldName;
						}

						// An entry without k() that matches on the column's table, or on its own
						// bf() table, also yields empty.
						if (!child.k() && (xgf.p(child, table, this.childNames) || xgf.p(child, column.bf(), this.childNames))) {
							return "";
						}
					}
				}
			}

			// Reached when no entry matched.
			if (!this.ignoreMissing) {
				throw new os("300", "Salesforce field name could not be found for column [" + table.p() + "].[" + column.B() + "]");
			}

			return "";
		}
	}
}
