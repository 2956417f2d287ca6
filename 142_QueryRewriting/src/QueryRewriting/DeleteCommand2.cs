/*
 * Sends a DELETE for a single row. Run initializes and rejects an empty or non-DELETE statement.
 * It builds the URL from the base URL, the resolved lowercase table name and an ID taken from the
 * statement's condition. CommitChanges then reports one affected row.
 */
namespace QueryRewriting
{
  class DeleteCommand2 : CommandBase, IRestTask
  {
    public void Run(ImportRequest context)
    {
      Initialize(context);

      if (this.Query == null)
      {
        throw ServiceNowErrorFactory.Create("500", "The SQL statement must not be empty.", new object[0]);
      }
      if (this.Query.i() != ImportOption.Delete)
      {
        throw ServiceNowErrorFactory.Create("500", "The SQL statement '{0}' is not supported.", new object[]
                    {
                        this.Query.j()
                    });
      }
      string tableName = base.ResolveColumnName(this.Query.ll().m().ToLower(), false);
      // With UseDisplayColumnNames on, the ID column is found by its display label rather than its
      // internal name.
      string idColumn = this.UseDisplayColumnNames ? "Sys ID" : "sys_id";
      string loc = this.Request.pq("BaseUrl") + tableName + '/' + DbTypeConverter.re((Condition)this.Query.ll().VV(), idColumn);
      this.Request.tY("url", loc);
      this.Request.tY("jsonPath", "/json/result");
      this.Request.tY("requesttype", "DELETE");
      this.Context.tq(new ServiceNowRequest(this.Context), this.Request);
      base.CommitChanges();
    }

    public string GetTargetName()
    {
      string result = null;
      return result;
    }
  }
}
