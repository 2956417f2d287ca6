/*
 * Describes an operation with one required input, connectionid, which its description says closes
 * alive HTTP connections, and on execution hands that input's value to ConnectionManager.e.
 */
namespace App.Errors
{
    internal class CloseConnectionOperation : IOperation
    {
        public string GetDescription()
        {
            string text = "<rsb:info desc='Close the alive http connections.'>";
            text += "<input name='connectionid' desc='The connection id.' required='true' />";
            return text + "</rsb:info>";
        }
        public void Execute(IOperationContext context)
        {
            ConnectionManager.e(context.iR("connectionid"));
        }
    }
}
