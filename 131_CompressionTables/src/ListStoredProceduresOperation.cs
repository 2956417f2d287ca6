/*
 * Lists stored procedures, or the parameters of one procedure, depending on the sp input. Execute
 * sends a schema load when TextValidator.Tw returns true for sp and a parameter query otherwise,
 * passing itself to ctxt.Gn as the listener. The isParameterQuery flag it sets tells
 * ReceiveParameter which columns to write. ReceiveParameter writes through the base context, so it
 * depends on Initialize having run in Execute.
 */
namespace Compression.Tables {
    internal class ListStoredProceduresOperation : ConnectionOperationBase, IClusterOperation, IResultListener
    {
        private bool isParameterQuery = false;

        public string Description()
        {
          string empty = (string) null;
          return empty;
        }

        public void Execute(IServiceContext ctxt)
        {
          this.Initialize(ctxt);
          if (TextValidator.Tw(ctxt.hS("sp")))
            ctxt.Gn(new SchemaLoadOperation(), requestNode, this);
          else
          {
            isParameterQuery = true;
            ctxt.Gn(new StoredProcedureParamsService(), requestNode, this);
          }
        }

        public void ReceiveParameter(ResultRow result)
        {
          if (isParameterQuery)
          {
            context.YY("ParameterName", result.GetAttr("parameterName"));
            string attr = result.GetAttr("spdirection");
            string str = "INPUT";
            // Direction is OUTPUT when NameMatcher.a matches spdirection against "OUT", and INPUT
            // otherwise, including when spdirection is null.
            if (attr != null && NameMatcher.a(attr, "OUT"))
              str = "OUTPUT";
            context.YY("Direction", str);
            context.YY("SystemDataType", result.GetAttr("sptype"));
          }
          else
            context.YY("ProcedureName", result.GetAttr("spname"));
          // context.hY is called after every received row, in both branches.
          context.hY();
        }
    }
}
