/*
 * Runs one of several named Exchange operations and passes their response fields back as outputs.
 * Execute reads operationname, PrepareInputs fills the request fields that operation needs, and
 * CreateOperation builds the matching operation object, which is run with this object as the
 * result handler. Both the name check and the factory throw for names they do not know.
 */
namespace App.Naming
{
  using System;
  using System.Windows.Forms;
  using System.Data.SqlClient;
  using System.Xml.Schema;
  using Microsoft.VisualBasic;
  /// <summary>
  /// Entry point for the EXCHANGECommand Command.
  /// </summary>
  internal class ExecuteOperation:OperationBase,IOperation,IResultHandler
  {
    
    private DataRecord connection;
    private IOperationContext context;
    private DataRecord query;


    /// <summary>
    /// Creates an instance of the requested Command by name.
    /// </summary>
    /// <param name="a">Name of operation to create.</param>
    /// <returns>Instance of the Command.</returns>
    public static IOperation CreateOperation( string a ) {
      // An exact, case-sensitive name match picks the operation; the chain of checks ends in an
      // error, so a null result is never returned.
      IOperation c = null;
      IOperation d;
      bool i;
      i = !a.Equals( "ewsSendItem" );
      if ( !i ) {
        c = ( IOperation )new SendItemOperation();
      } else {
        i = !a.Equals( "ewsCreateFolder" );
        if ( !i ) {
          c = ( IOperation )new CreateFolderOperation();
        } else {
          i = !a.Equals( "ewsUpdateFolder" );
          if ( !i ) {
            c = ( IOperation )new UpdateFolderOperation();
          } else {
            i = !a.Equals( "ewsDeleteFolder" );
            if ( !i ) {
              c = ( IOperation )new DeleteFolderOperation();
            } else {
              i = !a.Equals( "ewsGetUserOofSettings" );
              if ( !i ) {
                c = ( IOperation )new GetUserOofSettingsOperation();
              } else {
		              i = !a.Equals( "ewsGetAttachment" );
		              if(!i){
			              c = (IOperation)new GetAttachmentOperation();
		              } else {
		                throw (new ExchangeException("operation", "The operation [" + a + "] has not been mapped."));
		              }
              }
            }
          }
        }
      }
      d = ( IOperation )c;
      return d;
    }

    /// <summary>
    /// Executes the Command based on the given state.
    /// </summary>
    /// <param name="a">State for the current operation.</param>
    public void Execute( IOperationContext a ) {
    context = a;
    S( context );
    LanguageService d = ( LanguageService )a.tv( "language.service" );
    connection = d.tJ( "_connection" );
    query = d.tJ( "_query" );
    // The same name drives both the input preparation and the factory, and PrepareInputs runs
    // first, so its validation errors are raised before any request is sent.
    string t = context.tU( "operationname" );
    this.PrepareInputs( t );
    V.Gq( "url" , context.tU( "server" ) );
    g.Clear();
    a.Jt( CreateOperation( t ) , V , ( IResultHandler )this );
    return;
  }

  private void PrepareInputs(string a) {
    string c;
    DataRecord d;
    DataRecord[] i;
    string p;
    string[] q,r;
    int u;
    string v,z;
    bool y;
    // Sending an item needs both ItemId and ItemChangeKey; a missing value throws before any field
    // is set.
    y = !a.Equals("ewsSendItem");
    if (!y){
      y = !StringHelper.ed(context.tU("ItemId"));
      if(!y){
        throw (new ExchangeException("ExchangeError","ItemdId is required to send an item."));
      }
      y = !StringHelper.ed(context.tU("ItemChangeKey"));
      if(!y){
        throw (new ExchangeException("ExchangeError","ItemdChangeKey is required to send an item."));
      }
      V.Gq("itemid",context.tU("ItemId"));
      V.Gq("itemchangekey",context.tU("ItemChangeKey"));
    } else {
      y = !a.Equals("ewsCreateFolder");
      if(!y){
        c = query.tz("table");
        d = context.tR();
        d.Gq("query:table",c);
        d.Gq("connectionobject",connection.tz("connectionobject"));
        i = context.Gt((IOperation)new QueryOperation(),d);
        V.Gq("url",context.tU("server"));
        V.Gq("foldername",query.tz("table"));
        p = query.tz("EXCHANGE_Add");
        y = !StringHelper.ed(p);
        if(!y){
          throw (new ExchangeException("ExchangeError","You must specify column(s) to update"));
        }
        // EXCHANGE_Add has the same "names|values" form as EXCHANGE_Update; only names found in
        // the table's metadata are sent.
        q = StringHelper.C(StringHelper.C(p,false,"|")[0],false,",");
        r = StringHelper.C(StringHelper.C(p,false,"|")[1],false,",");
        foreach(DataRecord t in i){
          u = OperationBase.P(q,t.tz("columnname").ToString());
          y = u <= -1;
          if(!y){
            v = t.tz("other:XPath");
            v = StringHelper.ed(v) ? OperationBase.e(c) + "/" + q[u] : v;
            V.Gq("fieldotherxpath#",v);
            V.Gq("fieldotherindex#",StringHelper.li(t.tz("other:FieldIndex"),""));
            V.Gq("fieldname#",q[u]);
            V.Gq("fieldvalue#",r[u]);
          }
        }
      } else {
        y = !a.Equals("ewsUpdateFolder");
        if(!y){
          c = query.tz("table");
          d = context.tR();
          d.Gq("query:table",c);
          d.Gq("connectionobject",connection.tz("connectionobject"));
          i = context.Gt((IOperation)new QueryOperation(),d);
          V.Gq("url",context.tU("server"));
          V.Gq("foldername",c.ToLower());
          v = context.tU("FolderId");
          V.Gq("folderid",v);
          // When no folder change key is given, M looks it up from the table and FolderId.
          z = query.tz("EXCHANGE_FolderChangeKey");
          y = !StringHelper.ed(z);
          if(!y){
          z = this.M(c,v);
          }
          V.Gq("folderchangekey",z);
          p = query.tz("EXCHANGE_Update");
          y = !StringHelper.ed(p);
          if(!y){
            throw (new ExchangeException("ExchangeError","You must specify column(s) to update"));
          }
          q = StringHelper.C(StringHelper.C(p,false,"|")[0],false,",");
          r = StringHelper.C(StringHelper.C(p,false,"|")[1],false,",");
          foreach(DataRecord t in i){
            u = OperationBase.P(q,t.tz("columnname").ToString());
            y = u <= -1;
            if(!y){
              v = t.tz("other:XPath");
              v = StringHelper.ed(v) ? OperationBase.e(c) + "/" + q[u] : v;
              V.Gq("fieldotherxpath#",v);
              V.Gq("fieldotherindex#",StringHelper.li(t.tz("other:FieldIndex"),""));
              V.Gq("fieldotheruri#",t.tz("other:FieldURI"));
              V.Gq("fieldname#",q[u]);
              V.Gq("fieldvalue#",r[u]);
            }
          }
        } else {
          // Deleting a folder loads no column metadata; it only sets folder ids, the parent name
          // and the change key.
          y = !a.Equals("ewsDeleteFolder");
          if(!y){
            c = query.tz("table");
            V.Gq("url",context.tU("server"));
            V.Gq("foldername",c.ToLower());
            V.Gq("parentfoldername",query.tz("EXCHANGE_ParentFolderName"));
            V.Gq("folderid",context.tU("FolderId"));
            z = query.tz("EXCHANGE_FolderChangeKey");
            y = !StringHelper.ed(z);
            if(!y){
            z = this.M(c,context.tU("FolderId"));
            }
            V.Gq("folderchangekey",z);
          } else {
            // These branches copy their inputs as given, without checking whether they are empty.
            y = !a.Equals("ewsGetUserOofSettings");
            if(!y){
              V.Gq("OofUser",context.tU("User"));
              V.Gq("ImpersonationUser",context.tU("ImpersonationUser"));
            } else {
              y = !a.Equals("ewsGetAttachment");
		          if(!y){
				          V.Gq("AttachmentIds",context.tU("AttachmentIds"));
				          V.Gq("IncludeMimeContent",context.tU("IncludeMimeContent"));
				          V.Gq("BodyType",context.tU("BodyType"));
              } else {
                  throw (new ExchangeException("operation", "The operation [" + a + "] has not been mapped."));
              }
            }
          }
        }
      }
    }  
  }
  /// <summary>
  /// Returns the embedded command information.
  /// </summary>
  /// <returns>String containing the embedded command information.</returns>
  public string GetDescription(){
    InfoBuilder a = new InfoBuilder();
    a.OI("<rsb:info                     desc='Executes on of many operations against an Exchange Server.'>");
    a.OI("<input name='*'               desc='Inputs may vary for various operations.' />");
    a.OI("<output name='*'              desc='Outputs may vary for various operations.' />");
    a.OI("</rsb:info>");
    string c = a.ToString();
    return c;
  }


  /// <summary>
  /// Event handler that is fired when a new event is available.
  /// </summary>
  /// <param name="a">Current row representation.</param>
  public void HandleResult(DataRecord a){
    // Every non-empty ews:* field of the response is emitted under its name passed through
    // TextHelper.e(..., 4).
    string[] d = a.OJ("ews:*");
    foreach (string ci in d) { 
      if(!StringHelper.ed(a.tz(ci)))
      {
        context.GG(TextHelper.e(ci, 4),a.tz(ci));
      }
    }
    // tG is called once per response record, after its fields have been copied.
    context.tG();
  }

  }
}
