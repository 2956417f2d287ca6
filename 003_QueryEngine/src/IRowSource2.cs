/*
 * Chain node that also supplies a CacheQuery, a timeout, flags and a list of query parameters.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IRowSource2 : INode
	{
		CacheQuery GetQuery();
		int GetTimeout();
		int GetFlags();
		ResultList<QueryParameter> GetParameters();
	}
}
