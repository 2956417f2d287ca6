/*
 * Writes a request whose body is a string map holding only CQL_VERSION set to 3.0.0, after a
 * header built from Y, k and 1.
 */
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using EvdeFen.ODBCm;

namespace rcp240Y {
internal class CyC : CXG
{
	
	private Gtt<string, string> options;

	public CyC(byte protocolVersion, short streamId) : base(protocolVersion, streamId, 1)
	{
		options = new Gtt<string, string>();
		options.n("CQL_VERSION", "3.0.0");
	}
	
	public override void yU(Cib output)
	{
		COq.X(output, Y, 0, k, 1);
		COq.n(output, options);
	}
	
}
}
