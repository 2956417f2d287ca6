/*
 * A command that only runs the base Initialize on its context. DescribeNoOp returns a fixed
 * rsb:info block declaring wildcard inputs and outputs.
 */
namespace Records
{
  internal class NoOpCommand : SmartsheetOperationBase
	, IOperation
  {
    /// <summary>
    /// Nothing follows Initialize, so any effect comes from the base class setup alone.
    /// </summary>
    public void Execute(IOperationContext operationContext)
    {
      Initialize(operationContext);
    }
    public string DescribeNoOp()
    {
      LineBuilder builder = new LineBuilder();
      builder.Mt("<rsb:info                     desc='Executes a request against Hubspot.'>");
      builder.Mt("<input name='*'               desc='Inputs may vary depending on the request being executed.' />");
      builder.Mt("<output name='*'              desc='Outputs may vary depending on the request being executed.' />");
      builder.Mt("</rsb:info>");
      string description = builder.ToString();
      return description;
    }
  }
}
