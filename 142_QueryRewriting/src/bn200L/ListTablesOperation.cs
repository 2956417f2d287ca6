/*
 * Lists tables from sys_db_object, or from the configured TableList, filtered by the optional
 * QueryParameter. It requests label as well as name when table labels or display names are wanted.
 * aq writes one TABLE row for each record whose internal name is not excluded, and every row
 * advertises SupportGetDeleted.
 */
using BT;
using Hg;
using System;
namespace bn200L {
	internal class ListTablesOperation : OperationBase, OU, wF {
		
		private System.String schemaName;
		
		private System.String catalogName;
		
		private bMp<System.String> usedNames = new bMp<System.String>();
		
		public ListTablesOperation() {
		}
		
		public void NN(iTG operationContext) {
			// Nothing at all is requested unless JG.la is true for the context.
			if (JG.la(operationContext)) {
				Initialize(operationContext);
				schemaName = connection.HB();
				catalogName = connection.Hc();
				bool showLabels = Ha.yg(new System.String[] {
								"TableLabels",
								"TableAndColumnLabels"}, settings.YW("ShowDescriptions"), true);
				System.String tableList = (Ha.om(connection.HN("TableList")) 
							? "sys_db_object" : connection.HN("TableList"));
				System.String queryParameter = connection.HN("QueryParameter");
				System.String fields = ((showLabels 
										|| useDisplayTableNames)
						? "label,name" : "name");
				System.String url = ((((settings.YW("BaseUrl") + tableList) 
									+ ("?sysparm_fields=" + fields))));
				if ((Ha.om(queryParameter) == false)) {
					url = (url + ("&sysparm_query=" + queryParameter));
				}
				settings.ck("jsonPath", "/json/result");
				settings.ck("url", url);
				settings.ck("requesttype", "GET");
				settings.ck("metadatacall", "true");
				context.Hv(new KGw(), settings, this);
			}
		}
		
		public void aq(ieJ row) {
			System.String label = row.YW("label");
			System.String internalName = MapSystemPrefix(row.YW("name"), true);
			// With display names on, TableName is the value Ha.o gives for the label and
			// usedNames; otherwise it is the internal name with sys_ mapped to system_. A null
			// TableName skips the row.
			System.String tableName = (useDisplayTableNames
						? Ha.o(usedNames, label, true) : internalName);
			if ((tableName != null)) {
				bool excluded;
				// Exclusion checks the internal name even when a display name is written.
				excluded = IsExcludedTable(internalName);
				if ((excluded == false)) {
					context.GL().YY("*");
					context.aP("TableName", tableName);
					context.aP("TableType", "TABLE");
					context.aP("BaseSchemaName", schemaName);
					context.aP("BaseCatalogName", catalogName);
					context.aP("SupportGetDeleted", "true");
					context.aP("Description", label);
					// Keeps the driver-side internal name, which ResolveTableName later uses to
					// map a display name back.
					context.aP("other:internalname", internalName);
					context.Gc();
				}
			}
		}
		
		public System.String ND() {
			System.String result = null;
			return result;
		}
	}
}
