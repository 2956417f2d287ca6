/*
 * Produces the column list for one table: two fixed key columns first, then one column for each
 * property name found in a sample of entities. Execute reads the type detection scheme and the row
 * scan depth from the connection attributes. It passes a nested QueryEntitiesOperation, marked as
 * a metadata query limited by $top, to ctx.RV together with this object as the IRowHandler.
 * CollectPropertyNames fills propertyTypes from the rows it is given, and AddPropertyColumns then
 * writes one column row for each entry. Order matters: the key rows are pushed before the nested
 * query runs, and the property rows only after it has filled the map.
 */
using System;
using System.Collections.Generic;
using App.DateFormatting;


namespace App.DateFormatting

{
	internal class ListTableColumnsOperation : AzureConnectorBase, IOperation, IRowHandler
	{
		#region IRSBCustomOperation Members

		public string Describe()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.yO("<rsb:info                     desc='Returns the columns for a specified table.'>");
			sb.yO("<input name='tablename'       desc='The name of the table being searched.' required='true' />");

			sb.yO("<input name='*'               desc='Various connection string properties may change' />");

			sb.yO("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
			sb.yO("<output name='SystemDataType'             desc='The column type used by sqlite. For example: string.' />");
			sb.yO("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
			sb.yO("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read only.' />");

			sb.yO("</rsb:info>");
			String base16 = sb.ToString();
			return base16;
		}

		public void Execute(OperationContext ctx)
		{
			InitializeContext(ctx);
			ConnectionProvider langservice = (ConnectionProvider)ctx.Pd("language.service");
			RowData conn = langservice.PP("_connection");

			// These are the nested query's inputs; the requested table name is stored in them
			// under "table".
			outputAttributes.SetAttr("table", ctx.PB("tablename"));

			// A non-empty scheme replaces the "rowscan" default in lower case. The value "none"
			// later forces every property column to string.
			if (!StringHelper.qT(conn.GetAttr("typedetectionscheme"))) {
				typeDetectionScheme = conn.GetAttr("typedetectionscheme").ToLower();
			}

			int rowscandepth = StringHelper.G(conn.GetAttr("rowscandepth"), 50);
			// Depths below 1 are rejected. A valid depth becomes the $top limit; for example, 50
			// gives "$top=50".
			if (rowscandepth < 1) {
				throw AzureOpsErrors.CreateError("List Table Columns", "RowScanDepth must be greater than 0");
			}

			outputAttributes.SetAttr("querystring", "$top=" + rowscandepth);
			outputAttributes.SetAttr("ismetadataquery", "true");

			// The key rows go out before the nested query, so PartitionKey and RowKey lead the
			// column list.
			this.AddKeyColumns();
			ctx.RV(new QueryEntitiesOperation(), outputAttributes, this);
			this.AddPropertyColumns();
		}

		/// <summary>
		/// Writes PartitionKey and then RowKey, each as a writable, non-nullable Edm.String key
		/// column mapped to string.
		/// </summary>
		private void AddKeyColumns()
		{
			host.XA("columnname", "PartitionKey");
			host.XA("iskey", "true");
			host.XA("isreadonly", "false");
			host.XA("datasourcedatatype", "Edm.String");

			host.XA("systemdatatype", "string");
			host.XA("IsDbGenerated", "false");
			host.XA("IsOwnedByDB", "false");
			host.XA("IsNullable", "false");
			host.XA("description", "The partition key for the record.");

			host.PL();

			host.XA("columnname", "RowKey");
			host.XA("iskey", "true");
			host.XA("isreadonly", "false");
			host.XA("datasourcedatatype", "Edm.String");

			host.XA("systemdatatype", "string");
			host.XA("IsDbGenerated", "false");
			host.XA("IsOwnedByDB", "false");
			host.XA("IsNullable", "false");
			host.XA("description", "The row key for the record.");

			host.PL();
		}

		/// <summary>
		/// Maps each property name to the first Azure type seen for it. CollectPropertyNames fills
		/// it and AddPropertyColumns reads it.
		/// </summary>
		private OrderedMap<String, String> propertyTypes = new OrderedMap<String, String>();

		/// <summary>
		/// Unless the scheme is "none", the SystemDataType is chosen as follows: Boolean gives
		/// boolean, DateTime gives datetime, Double gives double, Int32 gives integer and Int64
		/// gives long; Binary, Guid and any other type give string. Binary and Boolean are compared
		/// with Equals, and the rest through StringUtil.x.
		/// </summary>
		private void AddPropertyColumns()
		{
			RowCursor keyEnumerator = propertyTypes.N();

			while (keyEnumerator.PO()) {
				String key = keyEnumerator.Pu().ToString();
				String azureType = propertyTypes.G(key);

				host.XA("ColumnName", key);
				host.XA("IsKey", "false");
				host.XA("IsReadOnly", "false");
				host.XA("DataSourceDataType", azureType);
				host.XA("IsDbGenerated", "false");
				host.XA("IsNullable", "true");
				host.XA("description", "The " + key + " field.");

				if (!typeDetectionScheme.ToLower().Equals("none")) {
					if (azureType.Equals("Edm.Binary")) {
						host.XA("SystemDataType", "string");
					}
					else if (azureType.Equals("Edm.Boolean")) {
						host.XA("SystemDataType", "boolean");
					}
					else if (StringUtil.x(azureType, "Edm.DateTime")) {
						host.XA("SystemDataType", "datetime");
					}
					else if (StringUtil.x(azureType, "Edm.Double")) {
						host.XA("SystemDataType", "double");
					}
					else if (StringUtil.x(azureType, "Edm.Guid")) {
						host.XA("SystemDataType", "string");
					}
					else if (StringUtil.x(azureType, "Edm.Int32")) {
						host.XA("SystemDataType", "integer");
					}
					else if (StringUtil.x(azureType, "Edm.Int64")) {
						host.XA("SystemDataType", "long");
					}
					else {
						host.XA("SystemDataType", "string");
					}
				}
				else {
					host.XA("SystemDataType", "string");
				}

				host.PL();
			}
		}

		private String typeDetectionScheme = "rowscan";

		/// <summary>
		/// The suffix runs from just past the last underscore to the end of the key, and it pairs
		/// each name with its type attribute. For example, key "az:propertyname_3" holding "Price"
		/// reads "az:propertytype_3". A name already in the map keeps its first type, so later rows
		/// do not change that column.
		/// </summary>
		public void CollectPropertyNames(RowData row)
		{
			String[] propertyNames = row.ListAttrs("az:propertyname_*");
			for (int i = 0; i < propertyNames.Length; i++) {
				String key = propertyNames[i];
				String name = row.GetAttr(key);
				String suffix = StringUtil.r(key, key.LastIndexOf("_") + 1, key.Length);

				if (!propertyTypes.ContainsKey(name)) {
					propertyTypes.x(name, row.GetAttr("az:propertytype_" + suffix));
				}
			}
		}
		#endregion
	}
}
