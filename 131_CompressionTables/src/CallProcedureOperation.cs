/*
 * Calls a stored procedure. Execute builds the request row through the base Initialize, copies
 * query details from the _query row onto it, and passes the row with a new CallService to ctxt.Yw.
 */
namespace Compression.Tables {
    internal class CallProcedureOperation : ConnectionOperationBase, IClusterOperation
    {
        public string Description()
        {
          string info_spec_md5 = "<rsb:info desc='Call Store Procedure'><input name='query' desc='The query we want to execute.' required='true'/><output name=* desc='The query Procedure result.'/></rsb:info>";
          return info_spec_md5;
        }

        public void Execute(IServiceContext ctxt)
        {
          // Initialize must run first, because requestNode and queryNode stay null until it
          // assigns them.
          this.Initialize(ctxt);
          requestNode.SetAttr("query", this.queryNode.GetAttr("Query"));
          // parameterValues is copied every time, even when empty; ExecuteQueryOperation copies it
          // only after a TextValidator.Tw check.
          requestNode.SetAttr("parameterValues", this.queryNode.GetAttr("parameterValues"));
          ctxt.Yw(new CallService(), requestNode);
        }
    }
}
