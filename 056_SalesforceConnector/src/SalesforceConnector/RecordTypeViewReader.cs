/*
 * Publishes every record type as a conceptual VIEW, but only when MetadataHelper.yQ holds and the
 * ExposeConceptualEntities option is set. Run queries RecordType with QueryOperation2, and then
 * with QueryMoreStep while nextLocator is not empty, passing this object as the progress target.
 * The first row of each page sets nextLocator from rows@next, guarded by done. Each view is named
 * SObjectType_DeveloperName and keeps the record type id under other:recordTypeId.
 */
using System.Data.Common;


using System.Web;


namespace  SalesforceConnector {
internal class RecordTypeViewReader : SalesforceCommand, IOperation, IQueryProgress {
    public static readonly string  RecordTypeIdColumn = "other:recordTypeId";
    private bool done= false;
    private string nextLocator;
    private string type;
    private string developerName;
    /* * Retrieve all record types, create a view for each, to be used
     * as a conceptual entity.
     */

   public  void Run( IExecutionContext  batch) {
        connection = (IConnection)  batch.Ar( "connection");
        // connection is read before Initialize because this check needs it and may end Run early.
        bool y= MetadataHelper.yQ( batch) && SafeStringUtil.yH( connection.sG( "ExposeConceptualEntities"), false);
        if ( ! y) {
            return;
        }
        Initialize( batch);

        requestOptions.Ts( "query", "SELECT Id, Name, DeveloperName, SObjectType FROM RecordType");
        requestOptions.Ts( "pushRowsNextInItem", "true");

        do {
            if ( SafeStringUtil.Pd( this.nextLocator)) {
                ((IQueryRunner) batch).NM(  new QueryOperation2(),  requestOptions,  this);
            } else {
                // done is reset before each follow-up page, so that page's first row can replace
                // nextLocator.
                this.done = false;
                requestOptions.Ts( "query", "SELECT Id, Name, DeveloperName, SObjectType FROM RecordType");
                requestOptions.Ts( "pushRowsNextInItem", "true");
                requestOptions.Ts( "querylocator",  this.nextLocator);
                ((IQueryRunner) batch).NM(  new QueryMoreStep(),  requestOptions,  this);
            }
        } while(  !  SafeStringUtil.Pd( this.nextLocator));
    }

  public  string  GetName() {
        return null;
    }
    /* * Each record type is a remote 'table', so create a view for each.
     */

   public  void ProcessRow( IOptionBag  row) {

        if ( !  done) {
            done = true;
            nextLocator =  row.Gk( "rows@next");
        }

        type =  row.Gk( "sobjecttype");
        developerName =  row.Gk( "developername");

        context.su( "BaseCatalogName",   connection.TY());
        context.su( "BaseSchemaName",   connection.TN());
        context.su( "TableType", "VIEW");
        // For example, SObjectType Account with DeveloperName Partner gives the view
        // Account_Partner.
        context.su( "TableName",  type +  "_"+   developerName);
        context.su( "Description", "This is a conceptual entity representing "+  type +  " records of "
                +  "type "+   developerName);
        context.su( "internal",  type);
        context.su( "queryable", "true");
        context.su(  RecordTypeIdColumn,  row.Gk( "id"));
        context.IM();
    }
}
}
