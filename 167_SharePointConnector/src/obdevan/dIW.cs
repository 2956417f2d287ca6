/*
 * Writes one VIEW metadata row for each of the fixed SharePoint REST views (groups, users, roles,
 * files, lists, attachments, subsites and the three role-assignment views), each pointing at the
 * endpoint that serves it.
 */
namespace obdevan
{
	internal class dIW : dNK, ce
	{
		// Exposed Methods
		public void iU(Uqm context)
		{
			a(context);
			dIv.J(c, context, day);
			day.oq("url", daz + "_api");
			AddView(context, "Groups", daz + "_api/web/SiteGroups", "EntitySet", "Groups1");
			// Users and the three role views carry several semicolon-separated hrefs without the
			// daz prefix; placeholders such as {GroupId}, {List}, {ItemId} and {PrincipalId} are
			// left in the href as written.
			AddView(context, "Users", "_api/web/SiteUsers;_api/web/SiteGroups/GetById({GroupId})/Users", "EntitySet", "Users1");
			AddView(context, "Roles", daz + "_api/web/RoleDefinitions", "EntitySet", "RoleDefinitions");
			AddView(context, "Files", daz + "_api/files", "EntitySet", "Files");
			AddView(context, "Lists", daz + "_api/web/Lists", "EntitySet", "Lists");
			// The Attachments href keeps its {List} and {ItemID} placeholders and, like the
			// single-URL views, is prefixed with daz.
			AddView(context, "Attachments", daz + "_api/web/lists/getbytitle('{List}')/items({ItemID})/AttachmentFiles", "EntitySet", "AttachmentFiles");
			AddView(context, "SubSites", daz + "_api/web/webs", "EntitySet", "Webs");
			AddView(context, "RoleAssignments", "_api/web/RoleAssignments?$expand=Member,RoleDefinitionBindings;_api/web/lists/getbytitle('{List}')/RoleAssignments?$expand=Member,RoleDefinitionBindings;_api/web/lists/getbytitle('{List}')/items('{ItemId}')/RoleAssignments?$expand=Member,RoleDefinitionBindings", "EntitySet", "RoleAssignments");
			AddView(context, "RoleAssignmentMember", "_api/Web/RoleAssignments/GetByPrincipalId('{PrincipalId}')/Member?$expand=Member,RoleDefinitionBindings;_api/Web/lists/getbytitle('{List}')/RoleAssignments/GetByPrincipalId('{PrincipalId}')/Member?$expand=Member,RoleDefinitionBindings;_api/Web/lists/getbytitle('{List}')/items('{ItemId}')/RoleAssignments/GetByPrincipalId('{PrincipalId}')/Member?$expand=Member,RoleDefinitionBindings", "EntitySet", "Member");
			AddView(context, "RoleDefinitionBindings", "_api/Web/RoleAssignments/GetByPrincipalId('{PrincipalId}')/RoleDefinitionBindings?$expand=Member,RoleDefinitionBindings;_api/Web/Lists/getbytitle('{List}')/RoleAssignments/GetByPrincipalId('{PrincipalId}')/RoleDefinitionBindings?$expand=Member,RoleDefinitionBindings;_api/Web/Lists/getbytitle('{List}')/items('{ItemId}')/RoleAssignments/GetByPrincipalId('{PrincipalId}')/RoleDefinitionBindings?$expand=Member,RoleDefinitionBindings", "EntitySet", "RoleDefinitionBindings");
		}

		/// <summary>
		/// Writes one VIEW row: catalog and schema come from connection c, TableRealName repeats
		/// the name, and entity holds the entity set name that dIY reads back with RV("entity").
		/// </summary>
		private void AddView(Uqm context, string name, string href, string kind, string entity)
		{
			context.TR("BaseCatalogName", ((dLa)this).c.sW());
			context.TR("BaseSchemaName", ((dLa)this).c.sY());
			context.TR("TableName", name);
			context.TR("TableType", "VIEW");
			context.TR("other:TableRealName", name);
			context.TR("other:TableHref", href);
			context.TR("other:TableKind", kind);
			context.TR("entity", entity);
			context.FZ();
		}

		public string qV()
		{
			string result = null;
			return result;
		}
	}
}
