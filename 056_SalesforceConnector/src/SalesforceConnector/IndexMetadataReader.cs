/*
 * Lists index metadata for one table. It walks the column descriptors that MetadataHelper.W
 * returns for the tablename argument, skips every column whose isindexed flag does not hold, and
 * names each index with MetadataHelper.yW.
 */
using System.Data.Common;


using System.Web;


namespace  SalesforceConnector {
internal class IndexMetadataReader : SalesforceCommand, IOperation {

public    void Run( IExecutionContext  batch) {
		
		Initialize(batch);
		string tableName=  batch.AX( "tablename");
		
		ColumnDescriptor[] c=  MetadataHelper.W( connection, null, null, tableName);
		
		foreach (ColumnDescriptor d in c) {

			bool has=  SafeStringUtil.yH( d.FM( "isindexed"), false);
			if ( !has) {
				continue;
			}
			
			string indexName=  MetadataHelper.yW(d);
			context.su( "CatalogName", d.j());
			context.su( "SchemaName", d.E());
			context.su( "TableName", d.O());
			context.su( "IndexName", indexName);
			context.su( "ColumnName", d.Q());
			// When jr() is true, the same value that feeds IsKey, IsUnique is true. Otherwise
			// IsUnique comes from the isunique flag, defaulting to false.
			context.su( "IsUnique",   d.jr()? "true":""+  SafeStringUtil.yH( d.FM( "isunique"), false));
			context.su( "IsKey", ""+ d.jr());
			context.su( "IndexType", 3+"");
			context.su( "IndexSortOrder", "A");
			
			context.IM();
		}
	}

public    string GetName() {
		return null;
	}
}
}
