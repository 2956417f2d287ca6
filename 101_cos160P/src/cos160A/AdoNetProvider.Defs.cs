/*
 * Lists the columns of one table. SW calls Q and then Columns, which chooses the entity set name,
 * clears cfh and runs cmd.KC with a new MXR. Columns passes this object to KC, so the data source
 * can call SN for each column row. SN converts each row through MTz.w and appends it to cfh. VX
 * returns the fixed rsb:info text describing the tablename input and the column metadata outputs.
 */
using System;

namespace cos160A {
	internal class MGU : MGO /* UpdateAction */, Ca, Qz
	{
		  public void SW(MKX cmd) {
				Q(cmd);
				Columns(cmd);
		  }

		  /// <summary>
		  /// Columns method.
		  /// </summary>
		  /// <remarks>
		  /// Retrieves a list of columns for the specified table.
		  /// </remarks>
		  /// <param name="cmd">The object defining the Columns method.</param>
		  public void Columns(MKX cmd) {
				// The language service comes from cfi, and its _query object supplies the table
				// name when no tablename input was given.
				MWs oClientBase = (MWs) cfi.hK("language.service");
				MTl oQuery = oClientBase.Wt("_query");

				bool b_tableNameEmpty = MEO.Ms(this.H.GetAttr("tablename"));

				// An explicit tablename input takes precedence over the current query's table.
				// Either way the name ends up under entityset, which is the key the MXR run
				// receives through H.
				if (!b_tableNameEmpty)
				{
					this.H.SetAttr("entityset", this.H.GetAttr("tablename"));
				}
				else
				{
					this.H.SetAttr("entityset", oQuery.GetAttr("table"));
				}

				// cfh is cleared before KC, so SN appends only this run's column rows and none
				// left by earlier work.
				cfh.Clear();
				cmd.KC(new MXR(), this.H, this);
				w();
		  }

		  public string VX() {
				MUM sb = new MUM();
				sb.hC("<rsb:info                     desc='Returns the columns for a specified table.'>");
				sb.hC("<input name='tablename'       desc='The name of the table being searched.' required='true' />");
				sb.hC("<input name='*'               desc='Various connection string properties, which may change.' />");
				sb.hC("<output name='EntityName'                 desc='The underlying entity name.' />");
				sb.hC("<output name='SchemaNamespace'            desc='The underlying schema namespace associated with the entity.' />");
				sb.hC("<output name='int_ColumnName'             desc='The internal column name. For example: Address.Country.' />");
				sb.hC("<output name='ColumnName'                 desc='The column name the user sees. For example: Address_Country.' />");
				sb.hC("<output name='SystemDataType'             desc='The column type used by SQLite. For example: string.' />");
				sb.hC("<output name='DataSourceDataType'         desc='The internal column type. For example: Schema.Address.Edm.String.' />");
				sb.hC("<output name='IsKey'                      desc='Boolean indicating if the column is a key.' />");
				sb.hC("<output name='IsReadOnly'                 desc='Boolean indicating if the column is read-only.' />");
				sb.hC("<output name='Description'                desc='The description of the column.' />");
				sb.hC("<output name='Required'                   desc='Boolean indicating if the column is required on inserts -- these map to the actual keys in the OData structure and not just the Id URL. There can be several of these, but they will always be included in the Id URL.' />");
				sb.hC("</rsb:info>");

				var results = sb.ToString();
			 	return results;
		  }

		  /// <summary>
		  /// Collects a column row returned by the data source.
		  /// </summary>
		  /// <param name="row">The returned row.</param>
		  public void SN(MTl row) {
				// The cast through object makes the compiler accept the conversion to MTz. If the
				// row is not an MTz at run time, an InvalidCastException is thrown here.
				var messageData = ((MTz) (object) row).w();

				cfh.Add(messageData);
		  }
	}
}
