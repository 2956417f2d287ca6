/*
 * Runs a named operation through the operation processor: Execute calls Init and then
 * ProcessOperation with the request state. GetMetaInfo returns a fixed XML block describing the
 * command's inputs and outputs.
 */
namespace cos160A {
  class ExecuteOperationCommand : OperationProcessor, ICommand {

    public void Execute(RequestState state) {
      Init(state);
      ProcessOperation(state);
    }
    
    #region IMetaInfo Members

    public string GetMetaInfo() {
      InfoWriter writer = new InfoWriter();

      writer.WriteLine("<rsb:info                     desc='Searches for an entity in QuickBooks given an object type and entity name.'>");
      // Only this metadata marks operationname as required; it selects which operation runs, and
      // any other inputs pass through the wildcard entry.
      writer.WriteLine("<input name='operationname'   desc='The name of the operation being executed.' required='true' />");
      writer.WriteLine("<input name='*'               desc='Inputs may vary for various operations.' />");
      writer.WriteLine("<output name='id'             desc='Id of the returned entity.' />");
      writer.WriteLine("<output name='*'              desc='Entities may be returned with many values.' />");
      writer.WriteLine("</rsb:info>");

      return writer.ToString();
    }
    #endregion
  }
}
