using System;
using MelmeTro;

namespace dwo230R {
  /// <summary>
  /// Operation that updates a column; jt works in three phases: it searches the lists, then the
  /// columns, then reads the update result.
  /// </summary>
  class QNy : RSBOperation, Qv {

    /// <summary>
    ///Exec method accepts the list and the column to update, with the column properties to change.
    /// </summary>
    public void Exec(RSBContext context) {
      listProcessor = new Qja((Object)this); //Declare an instance of the list processor.
      Qjl.Y(context, listProcessor);
      listProcessor.Xt(this);
      listName = context.GetInput("list");
      columnName = context.GetInput("ColumnName");
      // This call streams every list to jt, which sets listFound when a title matches, ignoring
      // case.
      listProcessor.T();
      // - have to go through the entire list of data collection lists to find a list matching the requested list.
      if (!listFound) {
        throw QNQ.E("500", "The list {0} was not found.", new object[] { listName });
      }
      searchingLists = false;
      //Determine if the column is in the list.
      searchingColumns = true;
      // This call streams the list's columns to jt; a column matches on colname, or on displayname
      // when colname is empty.
      listProcessor.I(listName);
      if (!columnFound) {
        throw QNQ.E("500", "The {0} column is not found.", new object[] { columnName });
      }
      searchingColumns = false;

      //
      //Set the available update parameters.
      //
      // - Set the display name if present.
      if (!KK.aG(context.GetInput("DisplayName"))) {
        listProcessor.p(0, context.GetInput("DisplayName"));
      }
      // -- Default, max length, column type, primary key, read only, required.
      // - Set the default value parameter, if present.
      if (!KK.aG(context.GetInput("DefaultValue"))) {
        listProcessor.Q(0, context.GetInput("DefaultValue"));
      }
      // - Set the column type.
      if (!KK.aG(context.GetInput("ColumnType"))) {
        listProcessor.A(0, Qjl.A(context.GetInput("ColumnType")));
      }
      // - Set the length if present.
      if(!KK.aG(context.GetInput("MaxLength"))) {
        // An unparsable MaxLength falls back to 2000.
        int val = KK.Rs(context.GetInput("MaxLength"), 2000);
        listProcessor.Y(0, val);
      }
      // - Set the is primary key column flag if present.
      if (!KK.aG(context.GetInput("PrimaryKey"))) {
        bool val = KK.Rk(context.GetInput("PrimaryKey"), false);
        listProcessor.H(0, val);
      }
      // - Set the read only flag if present.
      if (!KK.aG(context.GetInput("ReadOnly"))) {
        bool val = KK.Rk(context.GetInput("ReadOnly"), false);
        listProcessor.U(0, val);
      }
      //Set the required flag if requested.
      if (!KK.aG(context.GetInput("Required"))) {
        bool val = KK.Rk(context.GetInput("Required"), false);
        listProcessor.W(0, val);
      }

      //  - Specify the data operation.
      //  
      listProcessor.N(0, 2);
      listProcessor.XE("/Envelope/Body/UpdateListResponse/UpdateListResult/Results/UpdateFields");

      //
      //Invoke the operation.
      //
      try {
        listProcessor.W(listName);
      }
      catch (QNs e) {
        Qjl.X(context, listProcessor, e);
        Qjl.T(context, e);
      }
      catch (RSBException e) {
        Qjl.X(context, listProcessor, e);
        throw;
      }

      //
      //Identify the output population operation status.
      //Indicate success.
      //
      if (!resultPushed) {
        context.SetOutput("Success", "true");
        //Data is ready to send to output. Pushes to the client as a result row.
        context.PushItem();
      }
    }
    /// <summary>
    /// Provide any useful information about the class and Exec method when returning errors.
    /// </summary>
    public String Info() {
      return null;
    }

    ///<summary>
    /// Update the Item based on processing output
    ///</summary>
    public void jt(RSBContext context) {
        RSBItem item = context.GetOutputItem();
        if (searchingLists) {
          if (listFound || !KK.Rd(listName, item.GetAttr("title"))) {
            // -- No-op.
          }
          else {
            listFound = true;
          }
        }
        else {
          if (searchingColumns) {
            if (columnFound || !KK.mY(KK.Rx(item.GetAttr("colname"), item.GetAttr("displayname")), columnName, true)) {
              // -- No-op.
            }
            else {
              columnFound = true;
            }
          }
          else {
            // Once both searches have finished, columnFound is reused to mean that the error text
            // contains "failed".
            columnFound = KK.mY(item.GetAttr("method.errortext"), "failed", true);

            // The attributes and key index of the response row are cleared so that only Success is
            // pushed.
            item.ClearAttrs("*");
            item.SetKeyIndex(new jNy());
            // -- Failed / success output.
            if (columnFound) {
              context.SetOutput("Success", "false");
            }
            else {
              context.SetOutput("Success", "true");
            }
            context.PushItem();
            resultPushed = true;
          }
        }
    }
    internal Qja listProcessor = null;
    private bool columnFound = false;
    private bool listFound = false;
    private string columnName = "";
    private string listName = "";
    private bool searchingLists = true;
    private bool searchingColumns = false;
    private bool resultPushed = false;
  }
}
