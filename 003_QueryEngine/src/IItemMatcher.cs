/*
 * Contract for attaching a source object and for testing either one source, or any source in a
 * ResultList, against it.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IItemMatcher
	{
		void AttachSource(object source);
		bool MatchesSource(object source);
		bool MatchesAnySource(ResultList<object> sources);
	}
}
