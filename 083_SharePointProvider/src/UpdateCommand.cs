/*
 * ExecuteUpdate first calls ExecuteBatch with spsUpdate and this; a true result sends the
 * collected Rows to ProcessResponse. Otherwise it finds the list's internal name with a
 * ListTableVisitor. It then walks the ColumnListQuery results, putting a name#, value# and format#
 * triple into Request for each writable column that has an input, and takes the item id from a key
 * column. Finally it sends Request with an UpdateItemCall.
 */
using System;

namespace SharePointProvider {
  /// <summary>
  /// <p>Execute command allow for the execution of Sharepoint lists.</p>
  /// </summary>
  internal class UpdateCommand : SharePointOperation, ActivityBase, IMetadataProvider {


    public void ExecuteUpdate(ActivityContext trans) {
      Initialize(trans);
      string oName = "spsUpdate";
      ILanguageService lService= (ILanguageService) trans.sq("language.service");
      IRequestParams cachedProps = lService.qu("_query");
      IRequestParams connectionProps = lService.qu("_connection");
      string itemid = "";
      string tablename = trans.sL("table");

      // table name must be specified
      if (tablename == null) {
        throw ExceptionFactory.x("Update", "The list must be specified.") ;
      }

      // determine operation type
      bool b_oic = false;
      b_oic = ExecuteBatch(oName, this);
      if (!b_oic) {
        // obtain internal fields names
        IRequestParams infoProps = trans.qL();
        // infoProps carries the connection and table name for both metadata lookups and is kept
        // apart from Request.
        infoProps.ik("connectionobject", connectionProps.Vi("connectionobject"));
        infoProps.ik("tablename", tablename);
        infoProps.ik("query:table", tablename);
        IRequestParams[] tablesInfo = ((ICommandHost) trans).LT(new ListTableVisitor(), infoProps);
        string listName = null;
        // Table names are compared ignoring case and the first match wins; if none matches,
        // listName stays null and is still written as list.
        for (int i = 0; i < tablesInfo.Length; i++) {
          IRequestParams tableInfo = tablesInfo[i];
          if (!tableInfo.Vi("tablename").ToLower().Equals(tablename.ToLower()))
            continue;
          listName = tableInfo.Vi("internaltablename");
          break;
        }
        Request.ik("list", listName);

        IRequestParams[] fieldsInfo = ((ICommandHost) trans).LT(new ColumnListQuery(), infoProps);
        for (int i = 0; i < fieldsInfo.Length; i++) {
          IRequestParams fieldInfo = fieldsInfo[i];
          string CN = fieldInfo.Vi("ColumnName");
          string siCN = PlatformHelper.xL(CN);
          // writable columns with a value are updated, key columns identify the item
          if (!BoolConverter.c(fieldInfo.Vi("IsReadOnly"))
          && (trans.sL(siCN) != null)) {
            // The internal column name, not the display name, goes into name#, and the input is
            // read under the name PlatformHelper.xL returns.
            Request.ik("name#", fieldInfo.Vi("internalcolumnname"));
            Request.ik("value#", trans.sL(siCN));
            Request.ik("format#", fieldInfo.Vi("systemdatatype"));
          }
          else if (PlatformHelper.Mk(fieldInfo.Vi("iskey"), false) && !CN.Equals("FileRef")) {
            // assign the itemid var if set
            if (trans.sL(siCN) != null) {
              // A key column is reached only when the first branch failed, that is, when the
              // column is read-only or has no input; FileRef is never used as the key, and a key
              // without an input stops the update with an error naming the column and table.
              itemid = trans.sL(siCN);
            } else {
              throw ExceptionFactory.x("Update", "Specify the {0} column  to update data in the {1} table.", CN, tablename) ;
            }
          }
          }
        // If several key columns have inputs, the last one read sets itemid; if none do, itemid
        // stays empty.
        Request.ik("itemid", itemid);
        ((ICommandHost) trans).LY(new UpdateItemCall(), Request);
        }
      else {
        ProcessResponse(Rows);
      }
      }
    /// <summary>
    /// Returns fixed text describing an Id input and inputs for other columns.
    /// </summary>
    public string GetDescription() {
      CamlBuilder sb = new CamlBuilder();
      sb.Vu("<rsb:info                     desc='Updates a SharePoint list.'>");
      sb.Vu("<input name='Id'              desc='The Id of the list item to be updated.' />");
      sb.Vu("<input name='*'               desc='Other columns that need to be updated.' />");
      sb.Vu("<output name='*'              desc='The Id and other results from the update.' />");
      sb.Vu("</rsb:info>");
      string description = sb.ToString();
      return description;
    }

    public void CollectRow(IRequestParams r ) {
      IRow row = ((IRowFactory) r).m();
      Rows.Add(row);
      return;
    }
  }
}
