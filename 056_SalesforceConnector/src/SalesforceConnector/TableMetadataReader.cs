/*
 * Builds the table list for the connection. Run gets objects through DescribeGlobalCommand with
 * this object as the IQueryProgress. ProcessRow keeps queryable objects, or all of them when
 * ExposeNonqueryable is set, renames them and buffers them in tableRows, with their remote names
 * in internalNames. After the describe, Run may fetch descriptions for those names with
 * BulkBatchSubmitter. It then copies each buffered row's keys out, adding Description when
 * IncludeMetadataDescription is Tables or TablesAndColumns. With EnableOrderAPI it also adds the
 * synthetic OrderItemsRest table.
 */
using System;
using System.Data.Common;


using System.Web;


namespace  SalesforceConnector {
internal class TableMetadataReader : SalesforceCommand, IOperation, IQueryProgress {

			private bool exposeNonQueryableTables= false;
		private readonly ItemList<string> uniqueTableNames= new ItemList<string>();
		private readonly ItemList<IOptionBag> tableRows= new ItemList<IOptionBag>();
		private readonly ItemList<string> internalNames= new ItemList<string>();

		public void Run(IExecutionContext batch) {

			bool supportsDescription=MetadataHelper.yD(batch);
			
			if(!supportsDescription) {
				return;
			}
			ConfigProvider  jdbc=  (ConfigProvider) batch.Ar( "connection");
			// The option is parsed only when Pd does not hold for it; otherwise
			// exposeNonQueryableTables keeps false.
			string exposeNonQueryableData=  SafeStringUtil.Pd(  jdbc.sG( "ExposeNonqueryable"))?null:  jdbc.sG( "ExposeNonqueryable");
			if ( exposeNonQueryableData!=null) {
				exposeNonQueryableTables=  SafeStringUtil.yH( jdbc.sG( "ExposeNonqueryable"), false);
			}

			Initialize( batch);
			requestOptions.Ts( "connectionobject",  connectionObject);

			resultRows.Clear();
			((IQueryRunner) batch).NM(  new DescribeGlobalCommand(),  requestOptions,  this);

			string inclSchemaColumnMetadataDescription = requestOptions.Gk("IncludeMetadataDescription");
			bool wantDescriptionMetadata = (SafeStringUtil.yA(inclSchemaColumnMetadataDescription, "Tables") || SafeStringUtil.yA(inclSchemaColumnMetadataDescription, "TablesAndColumns"));

			BulkBatchSubmitter colDescriptionGetter = null;
			// internalNames must already be filled by the describe above, because
			// BulkBatchSubmitter is built from it.
			if(wantDescriptionMetadata) {
				colDescriptionGetter = new BulkBatchSubmitter(internalNames);
				((IQueryRunner) batch).sC(colDescriptionGetter, requestOptions);
			}
			
			ItemCursor<IOptionBag> rows = tableRows.S();
			try {
				while (rows.MoveNext()) {
					IOptionBag remoteOb = rows.Current;

					string[] ksKey=  remoteOb.IX();
					for( int iIx = 0; iIx <  ksKey.Length; ++ iIx) {
						string key=ksKey[iIx];
						context.su( key, ( remoteOb).Gk( key));
					}
					if ( wantDescriptionMetadata) {
						context.su( "Description", colDescriptionGetter.GetObjectDescription( remoteOb.Gk( "internal")));
					}
					context.IM();
				}
			} finally {
				if ( rows != null) {
					((IDisposable) rows).Dispose();
				}
			}

			bool includeOrderTable=  jdbc.Yh( "EnableOrderAPI", false);
			
			if ( includeOrderTable) {
			
				context.IN().Ge( null);
				context.su( "TableName", "OrderItemsRest");
				context.su( "BaseCatalogName",   jdbc.TY());
				context.su( "BaseSchemaName",   jdbc.TN());
				context.su( "TableType", "TABLE");
				context.su( "SupportGetDeleted", "false");
				context.IM();
			}
		}

		public    string GetName() {
			return null;
		}

	public	void ProcessRow( IOptionBag tableName) {
		
		// ToLower makes the queryable check ignore case.
		if( exposeNonQueryableTables || tableName.Gk( "queryable").ToLower().Equals( "true")) {

			/** Set the original remote name for use in metadata description.
         		*
         		*/
			tableName.Ts("internal", tableName.Gk("tablename"));
			// internal is set before any renaming, so it and internalNames keep the remote name.
			internalNames.Add(tableName.Gk("tablename"));

			// With display names, the label made unique becomes the table name. Otherwise, with
			// stripCustomSuffix, a name ending in __c loses the suffix: Invoice__c is passed on as
			// Invoice together with its full name. Every chosen name is recorded in lowercase in
			// uniqueTableNames, including names without the suffix, so later checks see them.
			if( useDisplayNames) {
				string standardTableName2=  MakeUniqueName( uniqueTableNames,  tableName.Gk( "label"));

				tableName.Ts( "tablename",  standardTableName2);
				uniqueTableNames.Add(  standardTableName2.ToLower());
			} else if (stripCustomSuffix) {
				string tableNameValue2= tableName.Gk("tablename");
				if (tableNameValue2.EndsWith("__c")) {
		
					string  standardOne2=  MakeUniqueNameWithSuffix( uniqueTableNames,  ColumnPathHelper.d( tableNameValue2, 0, tableNameValue2.Length  - 3), tableNameValue2);

					tableName.Ts( "tablename",  standardOne2);
					uniqueTableNames.Add(  standardOne2.ToLower());
				} else {
					uniqueTableNames.Add(tableNameValue2.ToLower());
				}
			}
			
			tableName.Ts( "BaseCatalogName",   connection.TY());
			tableName.Ts( "BaseSchemaName",   connection.TN());
			tableName.Ts( "TableType", "TABLE");

			tableRows.Add(tableName);
		}
	}
}
}
