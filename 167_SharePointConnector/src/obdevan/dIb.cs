/*
 * Lists metadata for the REST schema: when vs.DQ holds it reads every SharePoint list through the
 * /_api/lists feed and writes one TABLE row per list, and when vs.DC holds it hands view listing
 * to dIW. Feed entries arrive through qP and are buffered in listEntries, so rows are written only
 * after the whole feed has been read.
 */
namespace obdevan
{
	internal class dIb : dNc, ce
	{
		// Member Variables
		private geN<UKX> listEntries;

		// Exposed Methods
		public void iU(Uqm context)
		{
			if (vs.DQ(context))
			{
				AddLists(context);
			}
			if (vs.DC(context))
			{
				this.AddViews(context);
			}
		}

		private void AddLists(Uqm context)
		{
			a(context);
			dbi = false;
			dIv.J(((dLa)this).c, context, day);
			day.oq("url", daz + "_api");
			day.oq("url", daz + "_api/lists");
			// listEntries has to exist before F.sY, because qP appends each parsed /feed/entry/
			// element to it.
			day.oq("repeatElementXPath", "/feed/entry/");
			listEntries = new geN<UKX>();
			F.sY(new dYN(), day, this);
			foreach (UKX entry in listEntries)
			{
				string title = entry.PP("content_properties_title");
				string entity = entry.PP("content_properties_ListItemEntityTypeFullName");
				// An entity such as SP.Data.TasksListItem is stored as TasksListItem.
				if (Lc.l(entity, "SP.Data.", true))
				{
					entity = Lc.ac(entity, "SP.Data.", "");
				}
				// The href joins daz, _api/, the entry's link and /Items, so reading the table
				// reads the list's items.
				string href = daz + "_api/" + entry.PP("link@href") + "/Items";
				AddTable(context, title, href, "EntitySet", entity, entry.PP("content_properties_EntityTypeName"), entry.PP("content_properties_ItemCount"));
			}
		}

		private void AddViews(Uqm context)
		{
			((Uqc)context).TN(new dIW(), context.FU());
		}

		// Exposed Overriden Methods
		public override void qP(UKX row)
		{
			listEntries.Add(row);
		}

		// Internal Helper Methods
		private void AddTable(Uqm context, string name, string href, string kind, string entity, string entityTypeName, string itemCount)
		{
			context.TR("BaseCatalogName", ((dLa)this).c.sW());
			context.TR("BaseSchemaName", ((dLa)this).c.sY());
			context.TR("TableName", name);
			context.TR("TableType", "TABLE");
			context.TR("other:TableRealName", name);
			context.TR("other:TableHref", href);
			context.TR("other:TableKind", kind);
			context.TR("entity", entity);
			context.TR("other:entitytypename", entityTypeName);
			context.TR("other:itemcount", itemCount);
			context.TR("other:islist", "true");
			context.FZ();
		}

		public string qV()
		{
			string result = "";
			return result;
		}
	}
}
