/*
 * Performs OData updates. ExecuteOperation sends a single update request when the operation has no
 * body and writes a batch otherwise. It turns not-found server messages into
 * ODataServiceException. For batches, AddChangeRequest builds each entity's key path and records
 * per-row header values or the Id in Headers2. DispatchRequests then hands Headers2 and the
 * responses to the shared batch writer.
 */
using System;
using System.IO;

namespace Compression
{
	internal class UpdateCommand : BatchOperation
	{
    protected internal string Url = "";
    protected internal string Path = "";
    protected internal string HttpMethod = "";
    protected internal BatchPartList Headers2 = new BatchPartList();
    internal LookupTable<string, ColumnInfo> Parameters2 = new LookupTable<string, ColumnInfo>();

    public string GetEmptyString()
    {
      string result = "";
      return result;
    }

    public override void ExecuteOperation(IRequestContext context)
    {
      this.SetOperation(context, OperationKind.Update);
      // A null operation counts as having a body, so it also takes the batch path.
      this.HasSubmitBody = this.Operation == null || ((UpdateOperation) this.Operation).GetBody() != null;
      bool flag = this.HasSubmitBody;
      if (!flag)
      {
        try
        {
          this.Parameters.SetValue("httpmethod", this.GetHttpVerb());
          this.ExecuteInsert(context, this.Parameters2, new ConnectionRollbackProcedure(), this.Path, "", this.Url, "update", this.Operation.GetNavigationData());
        }
        catch (CodedException ex)
        {
          // Any of the four not-found messages becomes an ODataServiceException; other errors are
          // rethrown unchanged.
          flag = !StringUtil.GetMessage(ex).Contains("Resource not found for the segment") && !StringUtil.GetMessage(ex).Contains("The specified entity does not exist.") && !StringUtil.GetMessage(ex).Contains("Resource could not be discovered.") && !StringUtil.GetMessage(ex).Contains("Id is malformed.");
          if (!flag)
          {
            throw new ODataServiceException(StringUtil.GetMessage(ex));
          }
          throw;
        }
      }
      else
      {
        this.WriteBatch(context);
      }
    }

    /// <summary>
    /// Order of precedence: a request parameter, then the uppercased UpdateHTTPMethod property,
    /// then a default.
    /// </summary>
    protected internal override string GetHttpVerb()
    {
      string verb;
      bool flag = StringUtil.IsEmpty(this.Parameters.GetValue(""));
      if (!flag)
      {
        this.HttpMethod = this.Parameters.GetValue("");
      }
      else
      {
        flag = StringUtil.IsEmpty(this.Connection.GetProperty("UpdateHTTPMethod"));
        if (!flag)
        {
          this.HttpMethod = StringUtil.ToUpper(this.Connection.GetProperty("UpdateHTTPMethod"));
        }
        else
        {
          // The default applies only when HasSubmitBody is true and no method is set yet. It is
          // PATCH for OData version 3 or later and PUT below, e.g. 4.0 gives PATCH and 2.0 gives
          // PUT.
          flag = !this.HasSubmitBody || !StringUtil.IsEmpty(this.HttpMethod);
          if (!flag)
          {
            this.HttpMethod = (this.GetNumericVersion() >= (double) 3 ? "PATCH" : "PUT");
          }
        }
      }
      verb = this.HttpMethod;
      return verb;
    }

    protected internal override void DispatchRequests(BatchSession session, BatchResponse[] responses)
    {
      base.WriteBatchResults(this.Context, session, base.Headers, responses, this.UseIdUrl, this.Headers2);
    }

    protected internal override void AddChangeRequest(int index, string method, BatchRequestBuilder builder, ResultCursor cursor, OperationState state, string path)
    {
      BatchResponse keys = ODataRequestWriter.CreateKeyParameters(this.Context, cursor, state);
      string id = this.BuildKeySegment(this.Handlers, this.BatchRequest, this.GetNumericVersion(), false, keys, "");
      // An explicit path wins; otherwise the path is the key segment followed by the request path.
      base.AddChangeRequest(index, method, builder, cursor, state, StringUtil.Coalesce(path, id + this.GetRequestPath()));
      ColumnSchema entry = new ColumnSchema();
      KeyEnumerator keyEnumerator;
      // Without Id URLs, each mapped column present in the row with a non-null value is recorded.
      // Lookups use the lowercased column name.
      if (!this.UseIdUrl)
      {
        keyEnumerator = base.Headers.GetKeys();
        while (keyEnumerator.MoveNext())
        {
          string key = (string) keyEnumerator.GetCurrent();
          string column = base.Headers.Get(key);
          bool skip = cursor.IndexOfColumn(column.ToLower()) <= -1;
          if (!skip)
          {
            string value = cursor.GetValue(cursor.IndexOfColumn(column.ToLower()));
            skip = value == null;
            if (!skip)
            {
              entry.Add(column, value);
            }
          }
        }
      }
      else
      {
        // With Id URLs, only the key segment is recorded, under Id.
        bool skip = id == null;
        if (!skip)
        {
          entry.Add("Id", id);
        }
      }
      // One entry is appended per change request, even when nothing matched, so Headers2 grows in
      // call order.
      this.Headers2.Add(entry);
    }
	}
}
