/*
 * Builds the request row through the base Initialize and passes it with a new NoOpOperation to
 * ctxt.Yw; Description returns null.
 */
namespace Compression.Tables {
    internal class ListTablesOperation : ConnectionOperationBase, IClusterOperation
    {
        public string Description()
        {
          string empty = (string) null;
          return empty;
        }

        public void Execute(IServiceContext ctxt)
        {
          this.Initialize(ctxt);
          ctxt.Yw(new NoOpOperation(), requestNode);
        }
    }
}
