/*
 * Turns the service metadata into column rows for the tables the connection lists. at indexes
 * those tables by entity name and records their reference keys, then hands off to p. Py matches
 * each remaining table against the entity types in every schema. g passes each matched table to
 * the base column builder and drops it from remainingTables. AddChildReferences adds parent id
 * columns either directly or through V, and S writes those columns once all tables are done, while
 * L and yk adjust each column before it is written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;
using System.Xml.XPath;

namespace caldeRa
{
	/// <summary>
	/// Builds the column schema of the Outlook tables from the service metadata.
	/// </summary>
	internal class NLa : NCh, dE {
		/// <summary>
		/// Only g assigns this, from the first model it handles, and Py's loop reads it.
		/// </summary>
		private NTd metadata = null;
		/// <summary>
		/// Maps an entity name to the positions of its tables in tables; two tables with entity
		/// event at positions 3 and 8 give event → [3, 8].
		/// </summary>
		private RGT<string, kTY<int>> entityIndexes = new RGT<string, kTY<int>>();
		/// <summary>
		/// Holds base type names queued by G; g builds columns for each one once and then removes
		/// it.
		/// </summary>
		private kTY<string> pendingEntities = new kTY<string>();
		private khj[] tables;
		/// <summary>
		/// Holds the tables not yet matched to an entity type; g removes each one it matches.
		/// </summary>
		private kTY<khj> remainingTables = new kTY<khj>();
		/// <summary>
		/// Maps an entity to [parent entity, key column], so mailFolder-&gt;parentFolderId gives
		/// message → [mailFolder, parentFolderId].
		/// </summary>
		private RGT<string, string[]> referenceKeys = new RGT<string, string[]>();
		/// <summary>
		/// Maps a table name to the parent entities whose id column S adds to that table.
		/// </summary>
		private RGT<string, kTY<string>> parentReferences = new RGT<string, kTY<string>>();
		public void at(RjO rows) {
			J(rows);
			NLR.X(((NCR)this).v);
			try {
				tables = cof.u(null, null, null, false).J();
				for (int index = 0; index < tables.Length; index++) {
					remainingTables.Add(tables[index]);
					// Reuses the list already stored for this entity, or starts a new one.
					kTY<int> indexes = entityIndexes.b(tables[index].QD("entity")) == null ? new kTY<int>() : entityIndexes.b(tables[index].QD("entity"));
					indexes.Add(index);
					entityIndexes.N(tables[index].QD("entity"), indexes);
					if (!MF.OO(tables[index].QD("other:containsReferenceKey"))) {
						string[] parts = MF.MT(tables[index].QD("other:containsReferenceKey"), "->");
						referenceKeys.N(tables[index].QD("entity"), new string[] { parts[0], parts[1] });
					}
				}
			} catch (Exception ex) {
				// Any failure while reading the tables is rethrown wrapped in MW.
				throw new MW(ex);
			}
			coc = false;
			base.U = false;
			Q = false;
			n = false;
			cqa = true;
			cod = false;
			p(rows);
		}
		protected internal override void Py(NTd model, RjO rows) {
			base.Py(model, rows);
			kTY<khj> pending = new kTY<khj>();
			// Iterates a copy because g removes entries from remainingTables while this loop runs.
			pending.e((System.Collections.Generic.ICollection<khj>)remainingTables);
			for (int index = 0; index < pending.xy(); index++) {
				foreach (NPM schema in metadata.Y) {
					string entity = pending.PM(index).QD("entity");
					// Entity types are keyed with the microsoft.graph. prefix, so entity calendar
					// is looked up as microsoft.graph.calendar.
					if (schema.O.ContainsKey("microsoft.graph." + entity)) {
						NTL entityType = schema.O.b("microsoft.graph." + entity);
						g(metadata, rows, pending.PM(index).b(), entityType, schema, null, entity);
						cpw.Clear();
					}
					if (MF.OW(entity, "Attachment")) {
						c(coa, pending.PM(index).b(), "userId", "Edm.String", "false", "EvdeFen.UserId", true, "");
					}
				}
			}
			// Runs after every table has been handled, so all parents recorded by V are present.
			foreach (khj table in tables) {
				S(table.b());
			}
		}
		protected internal override void g(NTd model, RjO rows, string tableName, NTL entityType, NPM schema, NTE entitySet, string entity) {
			// An entity type that has its own tables is built for each remaining table of that
			// entity, under that table's name rather than tableName.
			if (entityIndexes.ContainsKey(entityType.E)) {
				for (int index = 0; index < remainingTables.xy(); index++) {
					// A base type named in F is queued so that g accepts it when it is reached.
					if (!MF.OO(entityType.F)) {
						G(model, entityType.F);
					}
					if (entityType.E.Equals(remainingTables.PM(index).QD("entity"))) {
						base.g(model, rows, remainingTables.PM(index).b(), entityType, schema, entitySet, entity);
						if (MF.OH(remainingTables.PM(index).QD("other:hasChildTables"), false)) {
							AddChildReferences(entityType);
						}
						cpw.Clear();
						// Decrementing the index keeps the loop from skipping the entry that moves
						// into the freed slot.
						remainingTables.RemoveAt(index--);
					}
				}
			} else if (pendingEntities.Contains(entityType.E)) {
				if (!MF.OO(entityType.F)) {
					G(model, entityType.F);
				}
				base.g(model, rows, tableName, entityType, schema, entitySet, entity);
				pendingEntities.Remove(entityType.E);
			} else {
				// Unrelated entity types build nothing and leave metadata unset.
				return;
			}
			if (this.metadata == null) {
				this.metadata = model;
			}
		}
		private void AddChildReferences(NTL entityType) {
			foreach (NTU property in entityType.p) {
				// The target is the last dot-separated segment of the property type, so
				// microsoft.graph.event gives event.
				string target = MF.MH(property.Y, '.')[MF.MH(property.Y, '.').Length - 1];
				// Skips a target whose reference key already names this entity as its parent; for
				// example, the messages of a mailFolder are linked through parentFolderId, which L
				// sets up.
				if (referenceKeys.ContainsKey(target) && MF.OW(referenceKeys.b(target)[0], entityType.E)) {
					continue;
				}
				// Qualifying targets are other entities with two or more tables, since an indexed
				// entity always has at least one.
				if (this.entityIndexes.ContainsKey(target) && !ROR.o(target, entityType.E) && this.entityIndexes.b(target).xy() != 1 && property.o) {
					// For group and user, parents are only recorded here, and S adds the groupId
					// or userId column later.
					if (MF.OW(entityType.E, "group") || MF.OW(entityType.E, "user")) {
						foreach (int index in this.entityIndexes.b(target).d()) {
							if (MF.OW(tables[index].b(), property.L) || MF.OW(tables[index].b(), string.Concat(entityType.E, property.L))) {
								this.V(tables[index].b(), entityType.E);
							}
						}
					} else {
						// NLR.c picks one of the target's tables. The column added is named after
						// this entity plus Id, for example calendarId; it references the Id of the
						// entity's first table and is not valid in where.
						string tableName = NLR.c(property.L, entityType.E, tables, this.entityIndexes.b(target));
						if (MF.OW(tableName, property.L) || MF.OW(tableName, string.Concat(entityType.E, property.L))) {
							this.U(coa, tableName, string.Concat(entityType.E, "Id"), "Edm.String", "false", string.Concat(entityType.E, "Id"), true, string.Concat(tables[this.entityIndexes.b(entityType.E).PM(0)].b(), ".Id"));
						}
					}
				}
			}
		}
		protected internal override NTO L(NTd model, string tableName, NTL entityType, NPY property, string part1, string part2, string part3, string part4) {
			NTO column = base.L(model, tableName, entityType, property, part1, part2, part3, part4);
			// For message, the key column parentFolderId gets t set to the Id of the first
			// mailFolder table and is marked includeinselect, which NLI.kO checks so the column
			// stays in the select list.
			if (referenceKeys.ContainsKey(entityType.E) && MF.OW(referenceKeys.b(entityType.E)[1], property.c)) {
				column.t = tables[this.entityIndexes.b(referenceKeys.b(entityType.E)[0]).PM(0)].b() + ".Id";
				property.G.N("includeinselect", "true");
			}
			return column;
		}
		protected internal override void yk(NTO column) {
			// Copies each extra property of the column as a value prefixed with other:.
			if (column.B != null) {
				RFa keys = column.B.e();
				while (keys.yM()) {
					string key = (string)keys.yj();
					coa.hQ("other:" + key, column.B.b(key));
				}
			}
			// Marks the column as not filterable unless MF.d finds a dot in column.W,
			// DisableServerSideFiltering is true, the column is Id, or it is parentFolderId or
			// displayName on Mailfolders.
			if (!MF.d(column.W, ".", true) && !MF.OH(cof.OC("DisableServerSideFiltering"), false) && !MF.OW(column.l, "Id") && (!MF.OW(column.a, "Mailfolders") || (!MF.OW(column.l, "parentFolderId") && !MF.OW(column.l, "displayName")))) {
				coa.hQ("other:supportsfilter", "" + false);
			}
			if (!column.crt) {
				column.p = true;
			}
			base.yk(column);
		}
		protected internal void c(RjO rows, string tableName, string columnName, string dataType, string isKey, string internalName, bool reflectValue, string references) {
			D(rows, tableName, columnName, dataType, isKey, internalName, reflectValue, null, true, references, false);
		}
		/// <summary>
		/// Works like c, except the column is not marked valid in where.
		/// </summary>
		protected internal void U(RjO rows, string tableName, string columnName, string dataType, string isKey, string internalName, bool reflectValue, string references) {
			D(rows, tableName, columnName, dataType, isKey, internalName, reflectValue, null, false, references, false);
		}
		protected internal void D(RjO rows, string tableName, string columnName, string dataType, string isKey, string internalName, bool reflectValue, string includeInPostData, bool validInWhere, string references, bool isPseudoColumn) {
			rows.hQ("ColumnName", columnName);
			rows.hQ("other:datasourcedatatype", dataType);
			rows.hQ("DataTypeName", NCR.u(NGR.Y(dataType)));
			if (validInWhere) {
				rows.hQ("other:isvalidinwhere", "true");
			}
			rows.hQ("IsKey", isKey);
			rows.hQ("other:internalcolumnname", internalName);
			// Both c and U pass null here, so neither writes other:includeinpostdata.
			if (!MF.OO(includeInPostData)) {
				rows.hQ("other:includeinpostdata", includeInPostData);
			}
			if (reflectValue) {
				rows.hQ("other:reflectvalue", "true");
			}
			if (!MF.OO(references)) {
				rows.hQ("References", references);
			}
			rows.hQ("IsPseudoColumn", "" + isPseudoColumn);
			rows.hQ("TableName", tableName);
			rows.hQ("BaseCatalogName", cof.gv());
			rows.hQ("BaseSchemaName", cof.gk());
			rows.Ez();
		}
		protected internal void G(NTd model, string entityName) {
			NTL entityType = NCR.X(model.Y, entityName);
			// A name with no matching entity type queues nothing.
			if (entityType != null) {
				pendingEntities.Add(entityType.E);
			}
		}
		protected internal void V(string tableName, string parentEntity) {
			if (parentReferences.ContainsKey(tableName)) {
				parentReferences.b(tableName).Add(parentEntity);
			} else {
				kTY<string> parents = new kTY<string>();
				parents.Add(parentEntity);
				parentReferences.N(tableName, parents);
			}
		}
		protected internal void S(string tableName) {
			if (parentReferences.ContainsKey(tableName)) {
				foreach (string parent in parentReferences.b(tableName).d()) {
					// Each recorded parent becomes a column such as groupId, valid in where, with
					// internal name EvdeFen.groupId.
					c(coa, tableName, string.Concat(parent, "Id"), "Edm.String", "false", string.Concat("EvdeFen.", parent, "Id"), true, "");
				}
			}
		}
	}
}
