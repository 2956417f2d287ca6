/*
 * Cluster operation with a null label that, when run, only calls WriteTableNames on its context.
 */
using System.Security;

namespace Compression.Tables{
class NoOpOperation : SqlServiceBase, IClusterOperation{
public string GetLabel(  ) {
	string sCL = null;
	return sCL;
}

public void Execute(IServiceContext conn2200 ) {

WriteTableNames(conn2200);
}
}
}
