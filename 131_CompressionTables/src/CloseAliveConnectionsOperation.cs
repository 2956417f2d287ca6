/*
 * Passes the connectionid input, read with ctxt.hS, straight to ConnectionManager.K. It reads no
 * _connection or _query row and builds no request row.
 */
namespace Compression.Tables {
    internal class CloseAliveConnectionsOperation : IClusterOperation
    {
        public string Description()
        {
          string info_spec_md5 = "<rsb:info desc='Close the alive http connections.'><input name='connectionid' desc='The connection id.' required='true' /></rsb:info>";
          return info_spec_md5;
        }

        public void Execute(IServiceContext ctxt)
        {
          ConnectionManager.K(ctxt.hS("connectionid"));
        }
    }
}
