/*
 * Provides picklist values as rows. If SafeStringUtil.Pd holds for the RecordTypeId taken from the
 * query, Execute runs the inherited ColumnMetadataReader path. In that path ProcessField, an
 * override, expands each field's picklistvalues lists into one row per value. Otherwise Execute
 * calls the ui-api picklist-values endpoint for that object and record type, and MapRow builds one
 * row per returned value. In both paths the id is the column name, a bar and the value.
 */
using System.Data.Common;


using System.Web;

namespace  SalesforceConnector {
	/* * Support object for picklist data.
	 */
		internal class ColumnMapping {
			
		        internal string CatalogName;

		        internal string SchemaName;

		        internal string TableName;

		        internal string ColumnName;

		        internal string DataType;

		    }
  
internal class PicklistValueReader : ColumnMetadataReader, IResponseHandler {
		private string picklistTableName;


		public override void Execute( IExecutionContext  batch) {
			Initialize(batch);
			// picklistTableName is kept in a field because MapRow, not Execute, reads it.
			picklistTableName =  MetadataHelper.XR( query.L().Ph(), "TableName");
			string recordTypeGuid=  MetadataHelper.XR( query.L().Ph(), "RecordTypeId");
	
			if ( SafeStringUtil.Pd( recordTypeGuid)) {
				base.Execute(batch);
				return;
			}
			
			string version=  SafeStringUtil.yi( connection.sG( "ApiVersion"), "56.0");

			// The URL is built from ServerUrl, the pattern /services/.* and a path such as
			// /services/data/v56.0/ui-api/object-info/Account/picklist-values/R for ApiVersion
			// 56.0, table Account and record type R.
			string url=  SafeStringUtil.yi( requestOptions.Gk( "ServerUrl"), "/services/.*",  "/services/data/v"  +  version  +  "/ui-api/object-info/"+  picklistTableName  +  "/picklist-values/"+   recordTypeGuid);
			
			HttpRequest request= new HttpRequest( requestOptions);
			/* * Bearer token is session id.
			 */
			request.XN( url);
			request.II( "Bearer "+   requestOptions.Gk( "SessionId"));
			
			request.Ib( "application/json");
			request.m( "application/json");
			
			JsonReader reader =
					new JsonReader(batch);

			ItemList<string> paths = new ItemList<string>();
    // The wildcard covers every field under picklistFieldValues, and its values array gives one
    // entry per value.
    paths.Add( "/json/picklistFieldValues/*");
    paths.Add( "/json/picklistFieldValues/*/values");
			reader.hl( paths);

			ColumnDictionary ro= new ColumnDictionary();
		    // The % path segment is paired with column_name, which MapRow reads to know which
		    // field a value belongs to.
		    ro.d( (object) "/json/picklistFieldValues/%", (object)"column_name");

			reader.R( ro);
			reader.n(  (IResponseHandler) this);
		
			
			BulkHttpRequest w= new BulkHttpRequest( request, reader, GetDecoderReplacement(batch));
			
			w.Get();


		}

		
			public override void ProcessField( IOptionBag field) {
				
				// The count of values drives the loop. The active, default and label lists are
				// read at the same index, so they are treated as parallel to the values.
				int valueCount=  field.Gw( "picklistvalues_value");
				
				WriteColumnName( field, field.Gk( "name"));
				
				string columnName=  context.IN().Gk( "columnname");
				
				for( int i = 0; i <  valueCount; ++ i) {
						
						context.su( "tablename",   tableName);
						context.su( "columnname",   columnName);
						
						context.su( "picklist_isactive",   field.TM( "picklistvalues_active", i));
						context.su( "picklist_isdefault",   field.TM( "picklistvalues_defaultvalue", i));
						context.su( "picklist_label",   field.TM( "picklistvalues_label", i));
						context.su( "picklist_value",   field.TM( "picklistvalues_value", i));
						// The id joins the column name and the picklist_value read back from
						// context.IN() with a bar, for example Status|Open.
						context.su( "id",  columnName  +  "|"  +   context.IN().Gk( "picklist_value"));
			
						context.IM();
					}
		}

  public void MapRow( IExecutionContext  batch) {

			IOptionBag  batchRow= batch.IN();
			
			// A value is marked default when yA holds between the row's defaultValue.value and its
			// value.
			bool  defaultOne=  SafeStringUtil.yA( batchRow.Gk( "defaultValue.value"), batchRow.Gk( "value"));

			batch.su( "tablename",   picklistTableName);
			batch.su( "columnname",  batchRow.Gk( "column_name"));
			batch.su( "picklist_isactive", "true");
			batch.su( "picklist_isdefault",   defaultOne? "true": "false");
			batch.su( "picklist_label",  batchRow.Gk( "label"));
			batch.su( "picklist_value",  batchRow.Gk( "value"));
			batch.su( "id",  batchRow.Gk( "column_name")  +  "|"  +  batchRow.Gk( "value"));
			
			batch.IM();
		}
	}
}
