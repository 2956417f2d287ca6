/*
 * Emits one schema row for each table name on a connection. It merges the clone and connection
 * bags and applies conformance. When no spreadsheet is set, it looks up a spreadsheet's feedlink
 * and stores it on the _connection object as _defaultSpreadsheet. Names come from TableName if
 * that attribute exists, otherwise from each Tables value, otherwise from listing the worksheets.
 */
using System;

namespace App.Messaging {
	internal class TableNameProvider : IOperation {
		#region IDataSchemaCommand Members
		public OperationContext context;
		/// <summary>
		/// Returns a fixed XML description that does not depend on any state.
		/// </summary>
		public string GetMetadataDescription() {
			XmlBuilder builder = new XmlBuilder();
			builder.Append("<rsb:info                     desc='Gets table names by listing sheets available for each spreadsheet, after first setting up the connection.'>");
			builder.Append("<input name='*'               desc='Inputs may vary for various operations.' />");
			builder.Append("<output name='id'             desc='Id of the returned entity.' />");
			builder.Append("<output name='*'              desc='Entities may be returned with many values.' />");
			builder.Append("</rsb:info>");

			return builder.ToString();
		}

		public void ListTableNames(OperationContext properties) {
			context = properties;
			AttributeBag CP = context.CloneDataBag();
			CP.CopyFrom(context.ConnectionDataBag());
			ConnectionProperties.ApplyConformance(context, CP);
			if (FormatHelpers.IsNullOrEmpty(CP.GetAttr("spreadsheet"))) {
				AttributeBag[] results = ((QueryEngine)context).ExecuteQuery(new ListSpreadsheetsOperation(), CP); ;
				AttributeBag result = results[0];
				LanguageService ls = (LanguageService)properties.GetService("language.service");
				AttributeBag conObj = ls.GetObject("_connection");
				// An empty feedlink on the first listed spreadsheet stops the listing with an
				// error.
				if (FormatHelpers.IsNullOrEmpty(result.GetAttr("ggl:feedlink")))
					throw ErrorFactory2.Create("Google Exception", "The specified spreadsheet or worksheet cannot be found.");
				CP.SetAttr("feedlink", result.GetAttr("ggl:feedlink"));
				conObj.SetAttr("_defaultSpreadsheet", result.GetAttr("ggl:feedlink"));
			}
			//are we init'ing single table service or the general one?
			if (CP.GetAttrCount("TableName") > 0) {
				context.SetSchemaAttr("TableName", CP.GetAttr("TableName"));
				context.AcceptSchemaRow();
			} else {
				if (CP.GetAttrCount("Tables") > 0) {
					for (int i = 0; i < CP.GetAttrCount("Tables"); i++) {
						context.SetSchemaAttr("TableName", CP.GetAttr("Tables", i));
						context.AcceptSchemaRow();
					}
				}
				else { 
					AttributeBag[] results = ((QueryEngine)context).ExecuteQuery(new ListWorksheetsOperation(), CP);
					// Each worksheet's ggl:sheetname becomes one schema row, in the order the
					// listing returns them.
					foreach (AttributeBag bag in results) {
						context.SetSchemaAttr("TableName", bag.GetAttr("ggl:sheetname"));
						context.AcceptSchemaRow();
					}
				}
			}
		}
		#endregion
	}
}
