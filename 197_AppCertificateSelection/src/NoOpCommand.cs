/*
 * Describe returns null, and Execute only calls CloseConnection with the context.
 */
namespace App.CertificateSelection
{
  internal class NoOpCommand : ConnectionBase, ServiceOperation
  {
    public string Describe()
    {
      string text = null;
      return text;
    }

    public void Execute(ExecutionContext context)
    {
      this.CloseConnection(context);
    }
  }
}
