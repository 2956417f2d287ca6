using System;
using System.Linq;

namespace bn230O {
	//--------------------------------------------
	//
	//    hVr (Tables)
	//
	//       Use the given Connection to return table
	//       metadata from the TABLES_ specific in the request.
	//
	// --------------------------------------------

	internal class hVr : hVn, tE, SGV {   

		// Initializes the object with the given connection and request. Executes
		// a Table request.
		public void aV(CtZ connection) {
			
			s(connection);
			
			//Assign schema and catalog to the module for
			//case where we can't determine it from results.
			schemaName = ehd.gt();
			catalogName = ehd.gu();

			//Set flag to get rid of system tables
			hideSystemTables = !lk.NP(u.KB("IncludeSystemTables"), true);

			bool showLabels = lk.kn(new string[] { "TableLabels", "TableAndColumnLabels" }, u.KB("ShowDescriptions"), true);
			
			// Build our request, asking for just those columns that we're starting with.
			string query = ehd.gd("QueryParameter");
			string fields = "sys_id,name,super_class";

			//Include the label when it is shown or used as the table name
			if (showLabels || I) {
				fields = fields + ",label";
			}

			// Set some metadata for later
			u.fh("jsonPath", "/json/result");
			u.fh("requesttype", "GET");
			u.fh("metadatacall", "true");

			if (oj.Rg(connection)) {

				// An empty TableList setting falls back to sys_db_object, and an empty ViewList
				// setting falls back to sys_db_view.
				String tableList = lk.fC(ehd.gd("TableList")) ? "sys_db_object" : ehd.gd("TableList");
				
				u.fh("TableType", "TABLE");

				RequestTables(tableList, fields, query);

			}

			if (oj.RU(connection) && lk.Nt(u.KB("IncludeDatabaseViews"), false)) {

				String viewList = lk.fC(ehd.gd("ViewList")) ? "sys_db_view" : ehd.gd("ViewList");

				u.fh("TableType", "VIEW");

				RequestTables(viewList, fields, query);

			}

		}

		private void RequestTables(string tableList, string fields, string query) {

			string url = u.KB("BaseUrl") + tableList + "?sysparm_fields=" + fields;

			u.fh("url", lk.fC(query) ? url : url + "&sysparm_query=" + query);

			a.gt(new han(a), u, this);

		}

		//Processes each row in the TABLE request. This holds a list of all
		//tables in a given instance of ServiceNow.
		public void dj(hGk row) {

			string label = row.KB("label");
			string baseObjectName = hVn.T(row.KB("name"), true);

			// When labels are used as table names, usedNames keeps them unique; an empty label
			// falls back to the internal name.
			string token = I ? lk.X(usedNames, lk.NR(label, baseObjectName), true) : baseObjectName;

			// Rows with no resulting name, or that G rejects, are not output.
			if (lk.fC(token) || G(baseObjectName)) {				
				return;
			}

			var type = u.KB("TableType");

			a.nf().KM("*");
			a.Mq("TableName", token);
			a.Mq("TableType", type);
			a.Mq("BaseSchemaName", schemaName);
			a.Mq("BaseCatalogName", catalogName);
			// Only tables, not views, report support for deleted rows.
			a.Mq("SupportGetDeleted", lk.Ns("TABLE", type) ? "true" : "false");
			a.Mq("Description", label);
			a.Mq("other:internalname", baseObjectName);
			a.Mq("other:parenttableid", row.KB("super_class_value"));
			a.Mq("other:parentsysid", row.KB("sys_id"));

			// Tables are hidden only when IncludeSystemTables is off and the internal name starts
			// with "system_".
			bool isHidden = (hideSystemTables && lk.z(baseObjectName, "system_", true));
			a.Mq("IsHidden", isHidden ? "true" : "false");
			a.nl();
		}

		public string dt() {
			string flag = null;
			return flag;
		}

		//Names already given to tables when labels are used as names.
		private SEr<string> usedNames = new SEr<string>();

		// Variables for determining the table's catalog and schema
		private string schemaName;
		private string catalogName;

		//Whether to hide system tables in the set of
		//all tables.
		private bool hideSystemTables;
	}
}
