/*
 * Builds the body of a delete request from the "_input" record. It scans the rows prepared by
 * Initialize and takes the first row marked "isKey" whose "ColumnName" has a non-null input value.
 * That value is wrapped in an element named after the row's "other:internalname". BuildRequest
 * then wraps the body in the request envelope, and the call ends in rw_transaction.ka with a
 * DeleteCompletion, the connection and this command.
 */
namespace Records
{
  using System;

  internal class DeleteCommand : FreshBooksCommandBase, ICommand, IActivity
  {
    private ConnectorRequest rw_transaction = null;

    public string DescribeCommand()
    {
      string schema =
        "";
      return schema;
    }

    public void Execute(ConnectorRequest rw_transaction)
    {
      this.rw_transaction = rw_transaction;
      Initialize(rw_transaction);

      // populate input and connection
      DataRecord ref_inputObject = languageService.OQ("_input");
      TextBuilder sb_fields = new TextBuilder();

      // make one pass to look for missing required parameters (to add id)
      bool found_missing_required = false;
      foreach (DataRecord de_set in rows)
      {
        // Once the flag is set, every later row is skipped, so at most one key element ever enters
        // the body.
        if (!found_missing_required)
        {
          String ColumnName = de_set.Im("other:internalname"), actual_column_name = de_set.Im("ColumnName");
          bool IsKey = StringSplitter.Y(de_set.Im("isKey"), false);

          bool isPresent = false;
          if (ref_inputObject.Im(actual_column_name) != null)
            isPresent = true;
          if (isPresent && IsKey)
          {
            found_missing_required = true;
            // E.g. internal name "invoiceid" with input value 42 gives
            // "<invoiceid>42</invoiceid>".
            sb_fields.QQ("<" + ColumnName + ">");
            sb_fields.QQ(ref_inputObject.Im(actual_column_name));
            sb_fields.QQ("</" + ColumnName + ">"); // make sure we close the tag here
          }
        }
      }

      BuildRequest("delete", sb_fields.ToString());
      rw_transaction.ka(new DeleteCompletion(), connection, this);
    }
    public void CheckError(DataRecord roRowBuffer)
    {
      // check for error
      if (!StringSplitter.bg(roRowBuffer.Im("error")))
      {
        throw new ActivityException("Delete", roRowBuffer.Im("error"));
      }
    }
  }
}
