/*
 * Builds column metadata for SharePoint tables and views from the REST service's entity model,
 * plus fixed column lists for views the model does not describe. iU configures the connection,
 * writes internal columns from .rsd resources, and fills entityTables (entity name to table) for
 * one requested table or for all tables and views before calling x. The overrides then mark Id and
 * Boolean properties, limit filtering or ordering on some columns, and route each entity to its
 * registered table. Users and Groups get hand-written columns at most once per instance.
 */
using System;


namespace obdevan
{
	internal class dIY : dNW, ce
	{
		// Member Variables
		private UTF<string, gaY> entityTables = new UTF<string, gaY>();
		/// <summary>
		/// Guards so the fixed Users and Groups columns are written at most once per instance.
		/// </summary>
		private bool usersColumnsAdded = false;
		private bool groupsColumnsAdded = false;

		// Exposed Methods
		public void iU(Uqm context)
		{
			a(context);
			((dLa)this).M = false;
			deo = false;
			dIv.J(((dLa)this).c, context, day);
			day.oq("url", daz + "_api");
			// Internal columns for these views are written before any entity lookup; a missing or
			// unreadable resource adds nothing.
			AddInternalColumns("Attachments", "AttachmentsInternal.rsd");
			AddInternalColumns("SubSites", "SubSitesInternal.rsd");
			AddInternalColumns("RoleAssignments", "RoleAssignmentsInternal.rsd");
			AddInternalColumns("RoleAssignmentMember", "RoleAssignmentMemberInternal.rsd");
			AddInternalColumns("RoleDefinitionBindings", "RoleDefinitionBindingsInternal.rsd");
			try
			{
				string tableName = context.PY("tablename");
				// With no tablename, every table is registered, and views only when their entity
				// value is non-null.
				if (!Lc.hh(tableName))
				{
					foreach (gaY table in ((dLa)this).c.WV(null, null, null))
					{
						this.entityTables.ik(table.RV("entity"), table);
					}
					foreach (gaY table in ((dLa)this).c.WA(null, null, null))
					{
						if (table.RV("entity") != null)
						{
							this.entityTables.ik(table.RV("entity"), table);
						}
					}
				}
				else
				{
					// For a named table, only that one table is looked up and registered.
					gaY table = vs.v(context, tableName, true);
					this.entityTables.ik(table.RV("entity"), table);
				}
			}
			catch (Exception ex)
			{
				// Any lookup failure is rethrown wrapped in LU.
				throw new LU(ex);
			}
			x(context);
		}

		protected internal override string Eg(string tableName)
		{
			// The name from dvI.t loses its spaces before the base lookup.
			tableName = Lc.aY(dvI.t(tableName), " ", "");
			string result = base.Eg(tableName);
			return result;
		}

		protected internal override void Es(deq column)
		{
			// Files columns whose dhy flag is false are made not orderable, Documents.LinkFilename
			// is made not filterable, and otherwise any LastModified column is made not
			// filterable.
			if (Lc.Mx("Files", column.dhu) && !column.dhy)
			{
				F.TR("other:supportsorderby", "false");
			}
			else if (Lc.Mx("Documents", column.dhu) && Lc.Mx(column.q, "LinkFilename"))
			{
				F.TR("other:supportsfilter", "false");
			}
			else if (Lc.Mx(column.q, "LastModified"))
			{
				F.TR("other:supportsfilter", "false");
			}
			// Base handling is skipped for Attachments, Subsites and the three role views, whose
			// columns AddInternalColumns has already written.
			if (!Lc.Z(new string[] {"Attachments", "Subsites", "RoleAssignments", "RoleAssignmentMember", "RoleDefinitionBindings"}, column.dhu, true))
			{
				base.Es(column);
			}
		}

		protected internal override void s(deY writer, Uqm context, string tableName, deL entity, dsg model, deN info, string extra)
		{
			// Id properties get u = true and Edm.Boolean properties u = false before the entity is
			// matched to a table.
			foreach (dsF property in entity.t)
			{
				if (Lc.Mx(property.Q, "Id"))
				{
					property.u = true;
				}
				else if (Lc.Mx(property.s, "Edm.Boolean"))
				{
					property.u = false;
				}
			}
			// The table registered under tableName comes first, then the one under the entity's
			// own name N; only when neither exists do the fixed Users or Groups columns apply, and
			// otherwise nothing is written.
			if (this.entityTables.ContainsKey(tableName))
			{
				base.s(writer, context, this.entityTables.Nk(tableName).K(), entity, model, info, extra);
			}
			else if (this.entityTables.ContainsKey(entity.N))
			{
				base.s(writer, context, this.entityTables.Nk(entity.N).K(), entity, model, info, extra);
			}
			else if (Lc.Mx(tableName, "Users") && !usersColumnsAdded)
			{
				// Of the Users columns, Id is the only key and GroupId alone has reflectvalue
				// true.
				c(F, "Users", "Id", "Edm.Int", "true", "Id", "The User Id", "false");
				c(F, "Users", "LoginName", "Edm.String", "false", "LoginName", "The login name of the user.", "false");
				c(F, "Users", "Title", "Edm.String", "false", "Title", "The Title of the user.", "false");
				c(F, "Users", "IsHiddenInUI", "Edm.Boolean", "false", "IsHiddenInUI", "A boolean indicating if the user is hidden in UI.", "false");
				c(F, "Users", "GroupId", "Edm.Int", "false", "GroupId", "The group id the user is added to.", "true");
				this.usersColumnsAdded = true;
			}
			else if (Lc.Mx(tableName, "Groups") && !groupsColumnsAdded)
			{
				// Groups gets just an Id column, written with iskey false.
				c(F, "Groups", "Id", "Edm.Int", "false", "Id", "The Group Id", "false");
				this.groupsColumnsAdded = true;
			}
		}

		public string qV()
		{
			string result = "";
			return result;
		}

		// Internal Helper Methods
		private void AddInternalColumns(string table, string resource)
		{
			try
			{
				Kb reader = new Kb(((dLa)this).c, null);
				foreach (UKX row in reader.b(reader.O(resource)))
				{
					string type = row.PP("info:type");
					if (type != null && (UJJ.I(type, "data") || UJJ.I(type, "input")))
					{
						c(F, table, row.PP("info:name"), row.PP("info:datatype"), row.PP("info:iskey"), row.PP("other:internalcolumnname"), row.PP("info:description"), row.PP("other:reflectvalue"));
					}
				}
			}
			catch (Exception)
			{
			}
		}

		// Protected Helper Methods
		protected internal void c(Uqm output, string table, string column, string dataType, string isKey, string internalName, string description, string reflectValue)
		{
			output.TR("columnname", column);
			output.TR("other:datasourcedatatype", dataType);
			output.TR("iskey", isKey);
			output.TR("other:reflectvalue", reflectValue);
			output.TR("other:internalcolumnname", internalName);
			output.TR("TableName", table);
			output.TR("DataTypeName", dLa.G(dNa.K(dataType)));
			output.TR("BaseCatalogName", ((dLa)this).c.sW());
			output.TR("BaseSchemaName", ((dLa)this).c.sY());
			output.TR("Description", description);
			output.FZ();
		}
	}
}
