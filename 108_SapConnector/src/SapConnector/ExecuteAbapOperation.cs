/*
 * Runs ABAP code through AbapExecutor and copies each returned record to the output. Execute
 * clears the results list and runs the executor with this object as header applier, where
 * ApplyHeader keeps an ItemCopier taken from each header. AppendResults then copies each stored
 * record into a new output record, in arrival order.
 */
using System.Text;
		
namespace SapConnector
{
internal class ExecuteAbapOperation : IOperation , IHeaderApplier
{
    ActionContext context = null;
    private CookieList results = new CookieList();
    
    public string BuildDescription()
    {
        StringBuilder description = new StringBuilder();
        description.Append("<rsb:info" + "                     " + "\t" + "desc='Executes the entered ABAP code.'>");
        description.Append("<input name='abapcode'         " + "desc='The full text of the ABAP code.' required='true' />");
        description.Append("<input name='columnseparator'  " + "desc='The single character column separator to use. Defaults to a comma.' default=',' />");
        description.Append("<input name='rowseparator'     " + "desc='The row separator to use. Defaults to newline.' />");
        description.Append("<output name='column#' \t    \t" + "desc='Individual columns of data.'/>");
        description.Append("</rsb:info>");
        return description.ToString();
    }

    public void Execute(ActionContext actionContext)
    {
        context = actionContext;
        IAttributeRow input = actionContext.HH();
        HttpUtil.J(actionContext.Ha(), input, false);
        ConnectionAttributes.CopyConnectionAttributes(actionContext, input);

        // Cleared first so records from an earlier Execute on the same instance are not repeated.
        results.Clear();
        ((IOperationRunner)actionContext).jb(new AbapExecutor(), input, this);
        AppendResults();
    }

    public void AppendResults(){
	  for (int i = 0; i < results.m(); ++i)
	  {
        ItemCopier source = ((ItemCopier)results.e(i));
        // A new target is taken from context.Hq for every stored record.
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
