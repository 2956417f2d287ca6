/*
 * Runs a query. After the base Initialize builds the request row, Execute copies the _query row's
 * Query to query. It copies ParameterValues to parametervalues only when TextValidator.Tw returns
 * false for it, then passes the row with a new QueryService to ctxt.Yw.
 */
namespace Compression.Tables {
    internal class ExecuteQueryOperation : ConnectionOperationBase, IClusterOperation
    {
        public void Execute(IServiceContext ctxt)
        {
          this.Initialize(ctxt);
          string str = this.queryNode.GetAttr("Query");
          if (!TextValidator.Tw(this.queryNode.GetAttr("ParameterValues")))
            requestNode.SetAttr("parametervalues", this.queryNode.GetAttr("ParameterValues"));
          requestNode.SetAttr("query", str);
          ctxt.Yw(new QueryService(), requestNode);
        }

        public string Description()
        {
          string info_spec_md5 = "<rsb:info desc='Execute query'><input name='query' desc='The query we want to execute.' required='true'/><input name='ParameterValues' desc='The parameter values to use perpareSQL.' /><output name=* desc='The query result.'/></rsb:info>";
          return info_spec_md5;
        }
    }
}
