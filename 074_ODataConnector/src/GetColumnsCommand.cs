/*
 * Looks up the columns of one table. LoadColumns takes the entity set name from the "tablename"
 * parameter, or else from the "table" value of the `ConnectionInfo` that the connection service
 * returns. It then clears `EntityRecords`, hands a new `DescribeEntityCommand` to `px.nA` with
 * this instance as the third argument, and finally calls `BuildColumnMetadata`. `AddRecord` casts
 * each `ConnectionInfo` it receives to `EntityWrapper` and appends its `t()` result to
 * `EntityRecords`. `Describe` returns fixed input and output description text.
 */
using System;

namespace ODataConnector{ 
	internal class GetColumnsCommand:ODataQueryBuilder, IAction, IConfigurable {
		public void Execute(ActionContext px) {
			Initialize(px);
			this.LoadColumns(px);
		}

		public void LoadColumns(ActionContext px)
		{
			ConnectionService fn = (ConnectionService)Engine.Wn("language.service");
			ConnectionInfo pt = fn.TL("_query");

			// When `PayloadUtil.IB` is false for the tablename value, that value becomes
			// "entityset". Otherwise `pt`'s "table" value is used, so an explicit table name wins
			// over the connection's table.
			if(!PayloadUtil.IB(QueryParams.WZ("tablename")))
				QueryParams.kg("entityset", QueryParams.WZ("tablename"));
			else
				QueryParams.kg("entityset", pt.WZ("table"));
		
			// This is cleared before the describe call so records from an earlier call on this
			// instance are not mixed into the metadata built below.
			EntityRecords.Clear();
			px.nA(new DescribeEntityCommand(), QueryParams, this);
			// This runs only after `px.nA` returns, so it works from whatever `EntityRecords`
			// holds at that point.
			BuildColumnMetadata();
		}

		public string Describe() {
			DescriptionBuilder lh = new DescriptionBuilder();
			lh.gL("<rsb:info                     desc='Returns the columns for a specified table.'>");
			lh.gL("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
			lh.gL("<input name='*'               desc='Various connection string properties, which may change.' />");
			lh.gL("<output name='EntityName'                 desc='The underlying entity name.' />");
			lh.gL("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
			lh.gL("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
			lh.gL("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
			lh.gL("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
			lh.gL("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
			lh.gL("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
			lh.gL("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
			lh.gL("<output name='Description'                desc='The description of the column.' />");
			lh.gL("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
			lh.gL("</rsb:info>");

			return lh.ToString();
		}

		public void AddRecord(ConnectionInfo l) {
			// The cast throws `InvalidCastException` for any `ConnectionInfo` that is not an
			// `EntityWrapper`.
			DataRecord attrs = ((EntityWrapper)l).t();
			EntityRecords.Add(attrs);
		}
	}
}
