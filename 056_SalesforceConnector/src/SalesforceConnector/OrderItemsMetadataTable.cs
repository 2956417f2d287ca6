/*
 * Produces column metadata for a table, with a special path for OrderItemsREST. For that table it
 * runs FieldDescribeReader twice, first against the OrderItem describe URL and then against the
 * Order one, merges both column sets through setColumns, and adds a synthetic OrderExternalId
 * column. Any other table goes to ColumnMetadataReader. When the SortColumns connection option is
 * set, rows are held in sortColumns and copied out afterwards in ColumnNameComparer order.
 * sortColumns must be created before setColumns runs, because setColumns checks it for null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;


using System.Web;


namespace  SalesforceConnector {
/* * Service to back predefined table OrderItemsRest.
 */
internal class OrderItemsMetadataTable : SalesforceCommand, IOperation  {
	
	    /* * Populated only when columns are to be sorted.
         */
        private ItemList<IOptionBag> sortColumns;

        /* * Retrieve metadata about the table specified in the batch.
         */
 public    void Run( IExecutionContext  batch) {
		
		Initialize( batch);

		
        /* * Identify if columns are to be sorted.
         */
        bool  sortOrderColumnsYes =  SafeStringUtil.yH( connection.sG( "SortColumns"), false);

        // sortColumns stays null unless SortColumns holds; that null is what setColumns and the
        // branches below test to write rows at once instead of holding them.
        if( sortOrderColumnsYes) {
            this.sortColumns= new ItemList<IOptionBag>();
        }

		string t =  batch.AX( "tableName");
		if ( SafeStringUtil.yA( t, "OrderItemsREST")) {

			string  versionOrder =  SafeStringUtil.yi( connection.sG( "ApiVersion"), "56.0");
			// DescribeUrl is built by yi from ServerUrl, the pattern /services/.* and a path such
			// as /services/data/v56.0/sobjects/OrderItem/describe when ApiVersion is 56.0.
			requestOptions.Ts( "DescribeUrl",  SafeStringUtil.yi( requestOptions.Gk( "ServerUrl"), "/services/.*",  "/services/data/v"  +  versionOrder  +  "/sobjects/OrderItem/describe"));
			// OrderItem columns go first with isOrder false. The Order columns follow with isOrder
			// true, so they get the Order prefix.
			setColumns( batch,  batch.sF(  new FieldDescribeReader(),  requestOptions),  false);

			requestOptions.Ts( "DescribeUrl",  SafeStringUtil.yi( requestOptions.Gk( "ServerUrl"), "/services/.*",  "/services/data/v"  +  versionOrder  +  "/sobjects/Order/describe"));
			setColumns( batch,  batch.sF(  new FieldDescribeReader(),  requestOptions),  true);

			// OrderExternalId is set directly on batch and never added to sortColumns.
			batch.su( "ColumnName", "OrderExternalId");
			batch.su( "CatalogName", connection.TY());
			batch.su( "SchemaName", connection.TN());
			batch.su( "TableName", "OrderItemsREST");

			batch.IM();

		} else  if(  sortColumns==null) {
            /* * Nothing special for any table but OrderItemsREST.
             */
			batch.sC(  new ColumnMetadataReader(),  batch.IY());
		} else {
			// With sorting on, the generic columns are fetched with sF and handed to kG together
			// with sortColumns, so the sort below covers them.
			IOptionBag[]  columns=  batch.sF(  new ColumnMetadataReader(),  batch.IY());
			SafeStringUtil.kG( sortColumns,  columns);
		}


		/* * Sort columns by name.
		     */
		if ( sortColumns!= null) {
			// The cursor is disposed in finally, so it is released even if copying a row throws.
			SafeStringUtil.kV<IOptionBag>(  sortColumns, new ColumnNameComparer());
			ItemCursor<IOptionBag> qe=  sortColumns.S();
			try {
				while( qe.MoveNext()) {
					IOptionBag item = qe.Current;
					SafeStringUtil.yz( item,  batch.IN(), false);
					batch.IM();
				}
			} finally {
				if ( qe!= null) {
					((IDisposable) qe).Dispose();
				}
			}
		}
	}


public    string GetName() {
		return null;
	}



        /// <summary>
        /// Copies each describe row into parseRow and adds the catalog, schema and OrderItemsREST
        /// table name. For OrderItem columns, any name starting with Order is not kept. For Order
        /// columns, a name without the prefix gets Order in front, and the bare name is stored in
        /// other:internalName. For example, the Order column Status becomes OrderStatus with
        /// internal name Status, while the OrderItem column OrderId is not kept.
        /// </summary>
        private void setColumns( IExecutionContext  batch,  IOptionBag[]  columns,  bool  isOrder) {
        	
            foreach( IOptionBag column in  columns) {
            	
                IOptionBag parseRow =  sortColumns==null?  batch.IN():  batch.Ih();

                foreach(  string key in  column.IX() ) {
                    // Each index below column.Gw(key) is copied with TT, so repeated values of a
                    // key are kept.
                    for( int m = 0;  m <  column.Gw( key); ++ m) {
                        parseRow.TT( key,  column.TM( key, m));
                    }
                }

                parseRow.Ts( "CatalogName", connection.TY());
                parseRow.Ts( "SchemaName", connection.TN());
                parseRow.Ts( "TableName", "OrderItemsREST");
                // The name is read from the parseRow just filled.
                string columnName=  parseRow.Gk( "ColumnName");

                bool  aliasesDefinedAlreadyToCaller= columnName.StartsWith( "Order");

                bool  shouldAddRow =  isOrder||!  aliasesDefinedAlreadyToCaller;

                if( isOrder) {
                    if( !aliasesDefinedAlreadyToCaller) {
                        parseRow.Ts( "ColumnName", "Order"  +  columnName);
                    }
                    parseRow.Ts( "isOrderColumn", "true");
                    parseRow.Ts( "other:internalName",  columnName);
                }

                if( shouldAddRow) {
                    if( sortColumns!= null) {
                        /* * Store it ; we sort columns later.
                         */
                        sortColumns.Add( parseRow);
                    } else {
                        batch.IM();
                    }
                }
                batch.IN().Ge( null);
            }
        }
	}


    /* * Comparator to sort columns by name.
     */
internal sealed class ColumnNameComparer : System.Collections.Generic.IComparer<IOptionBag>  {
    
            /// <summary>
            /// Any exception while comparing makes the pair count as equal instead of aborting the
            /// sort.
            /// </summary>
            public int Compare(  IOptionBag  left,  IOptionBag  right) {
                try {
                    return SafeStringUtil.kt( left.Gk( "ColumnName"), right.Gk( "ColumnName"));
                } catch(  Exception) {
                    return 0;
                }
            }
        }
}
