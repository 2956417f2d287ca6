/*
 * Dispatches to one of five RFC operations, chosen by the operationname argument, and forwards
 * every record it returns. Execute copies the arguments and connection attributes into a new input
 * row, picks the operation by exact name and runs it with this object as header applier.
 * AppendResults then copies each ItemCopier gathered by ApplyHeader into a new output record.
 */
using System;
using System.Text;
		
namespace SapConnector
{
internal class ExecuteOperation : IOperation , IHeaderApplier
{
    ActionContext context = null;
    private CookieList results = new CookieList();
    
    public string BuildDescription()
    {
        StringBuilder description = new StringBuilder();
        description.Append("<rsb:info" + "                     " + "\t" + "desc='Executes the entered ABAP code.'>");
        description.Append("<input name='operationname'    " + "desc='The name of the operation to call.' required='true' />");
        description.Append("<input name='*'                " + "desc='All inputs are passed directly to the op.'/>");
        description.Append("<output name='*'                " + "desc='All outputs are returned from the op.' />");
        description.Append("</rsb:info>");
        return description.ToString();
    }

    public void Execute(ActionContext actionContext){
      context = actionContext;
	  
	  IAttributeRow input = actionContext.HH();
	  HttpUtil.J(actionContext.Ha(), input, false);
	  ConnectionAttributes.CopyConnectionAttributes(actionContext, input);
	  
	  IOperation operation = null;
	  string operationName = actionContext.Sr("operationname");
	  // Names are compared exactly and case-sensitively; an unrecognized name leaves operation
	  // null when the runner is called.
	  if (operationName.Equals("sapFunctionCall"))
	  {
          operation = new RfcFunctionCaller();
	  }
	  else
		  if (operationName.Equals("sapFunctionInfo"))
	  {
          operation = new RfcFunctionInfo();
	  }
	  else
		  if (operationName.Equals("sapFunctionSearch"))
	  {
          operation = new RfcFunctionSearch();
	  }
	  else
		  if (operationName.Equals("sapListQueries"))
	  {
          operation = new ListQueriesFunction();
	  }
	  else
		  if (operationName.Equals("sapTestSapConnection"))
	  {
          operation = new TestConnectionCommand();
	  }

      // Cleared so that each Execute emits only its own records.
      results.Clear();
      ((IOperationRunner)actionContext).jb(operation, input, this);
      AppendResults();
    }

    public void AppendResults(){
	  for (int i = 0; i < results.m(); ++i)
	  {
        ItemCopier source = ((ItemCopier)results.e(i));
          ItemCopier target = ((IRecordSource) context.Hq()).R();
		  target.Lv(source.d());
		  context.HS();
	  }
    }

    public void ApplyHeader(IAttributeRow header){
        ItemCopier source = ((IRecordSource) header).R();
        results.Add(source);
    }
}
}
