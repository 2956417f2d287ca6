/*
 * Inserts one row. Run accepts only INSERT statements and posts a JSON body built from the
 * statement's values to the table URL, with itself as the record processor. CommitChanges then
 * reports the collected records.
 */
using System;

namespace QueryRewriting
{
  class PostCommand : CommandBase, IRestTask, IRecordProcessor
  {

    public void Run(ImportRequest context)
    {
      Initialize(context);

      if (Query == null)
      {
        throw ServiceNowErrorFactory.Create("500", "The SQL statement must not be empty.", new object[0]);
      }
      if (Query.i() != ImportOption.Insert)
      {
        throw ServiceNowErrorFactory.Create("500", "The SQL statement '{0}' is not supported.", new object[]
                    {
                        Query.j()
                    });
      }
      string tableName = ((ConnectionProperty)Query.lw()).m().ToLower();
      string loc = Request.pq("BaseUrl") + this.ResolveColumnName(tableName, false);
      Request.tY("url", loc);
      Request.tY("jsonPath", "/json/result");
      // BuildSelectJson also refills the column bindings, so it has to run before CommitChanges.
      Request.tY("postdata", BuildSelectJson(tableName));
      Request.tY("requesttype", "POST");
      ServiceNowRequest request = new ServiceNowRequest(Context);
      Context.dY(request, Request, this);
      CommitChanges();
    }

    public string GetTargetName()
    {
      string result = null;
      return result;
    }

    public void CollectRows(ImportRecord record)
    {
      // Each record collected here adds one to the affected-row total.
      Results.Add(record);
    }
  }
}
