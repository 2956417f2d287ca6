/*
 * Lists tables as VIEW rows written to cmo. oo returns at once for a TABLE request. Otherwise it
 * adds a table for each listed schema file named with "_internal" and records every listed name in
 * tableNames. When option cpy is on, it also pages a SuiteQL query over active custom record
 * types, and ME turns each returned row into a table.
 */
namespace dno200d
{
	internal class erN : eAA, LF, qj
	{
		public string oJ()
		{
			string ret = "";
			
			return ret;
		}

		public void oo(wvy args)
		{
			base.e(args);

			// Every row produced here is a VIEW, so a request for TABLE types gets none.
			if (Av.Vm("TABLE", args.HN("tabletype")))
			{
				return;
			}

			// Script ids name the tables unless option pL is false and LabelBypass is true.
			if (c.QJ(evh.pL, true) == false && c.QJ("LabelBypass", false) == true)
			{
				this.useScriptIds = false;
			}

			string json = "{\"q\":" + Av.el("SELECT internalid, name, description, scriptid FROM customrecordtype WHERE isinactive = 'F' ORDER BY name ASC") + "}";

			tw fs = new tw(c, null);
			
			string[] files = fs.q().b();
			
			foreach(string str in files)
			{
   		// Drops a four-character extension. For example, "Customer_internal.rsd" becomes
   		// "customer_internal", then "customer" once the nine-character suffix is removed. A name
   		// shorter than four characters makes Substring throw.
   		string tableName = str.ToLower().Substring(0, (str.Length) - 4);

			if (tableName.EndsWith("_internal"))
			{
   			tableName = tableName.Substring(0, tableName.Length - 9);
   			AddTable(c, cmo, false, tableName, "The " + tableName + " table.", null, null, tableNames);
			}
      			// Every listed name is recorded, even ones without the suffix, so label-based
      			// names can be checked against them.
      			tableNames.q(tableName, "");
			}
		
			if (c.QJ(evh.cpy, true))
			{
				erv.T(this.cmp, this.c, json);

				// Pages the custom record types in blocks of 1000, as erA does for custom fields.
				int offset = 1000;
				int repeats = 0;

				bool repeated = true;

				while (repeated == true)
				{
					this.cmp.XP("url", erv.m(c.io(evh.g), offset, repeats));

					erF processor = new erF();

					this.h(processor, args, this.cmp, this);

					if ((processor.p() == true) && (processor.k() > 0))
					{
						repeats += 1000;
					}
					else
					{
						repeated = false;
					}

				}
			}
		}

		public void ME(whK row)
		{
			AddTable(c, cmo, this.useScriptIds, row.HL("name"), row.HL("description"), row.HL("scriptid"), row.HL("internalid"), tableNames);
    	cmo.MK("BaseCatalogName", c.iX());
    	cmo.MK("BaseSchemaName", c.ig());

			if (this.useScriptIds)
			{
      	cmo.MK("TableName", row.HL("scriptid"));
			}
			else
			{
      	cmo.MK("TableName", erv.j(tableNames, row.HL("name")));
				cmo.MK(erN.ScriptIdKey, row.HL("scriptid"));
			}
		
    	cmo.MK("TableType", "VIEW");
    	cmo.MK("Description", row.HL("description"));
			cmo.MK(erN.InternalIdKey, row.HL("internalid"));
			cmo.bt();
		}

		/// <summary>
		/// Writes and commits one VIEW row. The table is named by its script id, or in label mode
		/// by erv.j from the name with the script id kept under other:scriptid. The internal id is
		/// always stored.
		/// </summary>
		private static void AddTable(Bz tdsRequest, wvy currentrecord, bool useScriptId, string name, string description, string scriptid, string internalid, wwF<string, string> h_names)
		{
			currentrecord.MK("BaseCatalogName", tdsRequest.iX());
			currentrecord.MK("BaseSchemaName", tdsRequest.ig());

			if (useScriptId)
			{
				currentrecord.MK("TableName", scriptid);
			}
			else
			{
				currentrecord.MK("TableName", erv.j(h_names, name));
				currentrecord.MK(erN.ScriptIdKey, scriptid);
			}

			currentrecord.MK("TableType", "VIEW");
			currentrecord.MK("Description", description);
			currentrecord.MK(erN.InternalIdKey, internalid);
			currentrecord.bt();
		}
		
		private bool useScriptIds = true;
		
		private wwF<string, string> tableNames = new wwF<string, string>();
		
		public static string ScriptIdKey = "other:scriptid";
		
		public static string InternalIdKey = "other:internalid";
	}
}
