#if NET35 || NET40 || NET45
#endif
using System.Data.SqlTypes;

namespace dno150U
{
	// DataSource Proxy
	internal sealed class NetSuiteDataSourceProxy : vX
	{
		public override gs pu() { return new Pgm();}
		}
}
