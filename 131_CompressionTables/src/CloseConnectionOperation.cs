/*
 * Hands a new UserConnectionInitializer to ctxt.hi without calling Initialize, so no request row
 * is built; Description returns null.
 */
namespace Compression.Tables {
    internal class CloseConnectionOperation : ConnectionOperationBase, IClusterOperation
    {
        public string Description()
        {
          string empty = (string) null;
          return empty;
        }

        public void Execute(IServiceContext ctxt)
        {
          ctxt.hi(new UserConnectionInitializer());
        }
    }
}
