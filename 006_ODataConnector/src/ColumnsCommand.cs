/*
 * Lists the columns of one entity set. Execute takes the table from the tablename input, or from
 * the current query when that input is empty, and forwards any custom query options. It then runs
 * a ColumnListQuery with this command as the row sink. ReceiveRow turns each returned record into
 * a DataRow in the shared Entries list, and BuildColumns works on those rows. GetColumnsInfo
 * returns the fixed description of the inputs and outputs.
 */
using System;

namespace ODataConnector {
	internal class ColumnsCommand:ODataQueryBuilder, ICommand, IResultSink {
		public ColumnsCommand() {
		}

		public void Execute(ReaderContext context) {
			Initialize(context);
			ServiceHost ls = (ServiceHost)Host.GetObject("language.service");
			EntityRecord qry = ls.Lookup("_query");

			//without a table name, the table of the query is used
			if(!DelimitedListParser.IsNullOrEmpty(Query.Get("tablename"))) {
				Query.Add("entityset", Query.Get("tablename"));
			} else {
				Query.Add("entityset", qry.Get("table"));
			}
			// Custom query options are copied to customurlparams only when present, so an empty
			// value is not copied.
			if(!DelimitedListParser.IsNullOrEmpty(Query.Get("customqueryoptions"))) {
				Query.Add("customurlparams", Query.Get("customqueryoptions"));
			}

			// Entries is inherited state shared by every query of this builder; clearing it keeps
			// rows from an earlier run away from BuildColumns.
			Entries.Clear();
			context.RunQuery(new ColumnListQuery(), Query, this);
			// Runs after RunQuery returns, on the rows gathered into Entries by ReceiveRow.
			this.BuildColumns();
		}

		public string GetColumnsInfo() {
			TextBuilder helpDesc = new TextBuilder();
			helpDesc.Append("<rsb:info                     desc='Returns the columns for a specified table.'>");
			helpDesc.Append("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
			helpDesc.Append("<input name='*'               desc='Various connection string properties, which may change.' />");
			helpDesc.Append("<output name='EntityName'                 desc='The underlying entity name.' />");
			helpDesc.Append("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
			helpDesc.Append("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
			helpDesc.Append("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
			helpDesc.Append("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
			helpDesc.Append("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
			helpDesc.Append("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
			helpDesc.Append("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
			helpDesc.Append("<output name='Description'                desc='The description of the column.' />");
			helpDesc.Append("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
			helpDesc.Append("</rsb:info>");

			return helpDesc.ToString();
		}

		/// <summary>
		/// Called once per result row; the record is cast to EntityRecordAccessor, so a record of
		/// another type throws InvalidCastException.
		/// </summary>
		public void ReceiveRow(EntityRecord record) {
			DataRow row = ((EntityRecordAccessor)record).ToDataRow();
			Entries.Add(row);
		}
	}
}
