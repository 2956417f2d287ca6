/*
 * Collects conditions keyed by table and row item together with a FlagState, returns them as a
 * SortedMap for a given table and index, and can be cleared.
 */
using System.Windows.Forms;
using System.Management;
using nsoftware.Sys.Internal.Public;

namespace QueryEngine
{
	internal interface IRecordBuffer
	{
		void AddCondition(TableReference2 table, IRowItem item, FlagState state, bool merge);
		SortedMap<IRowItem, FlagState> GetMergedConditions(TableReference2 table, int index);
		void Clear();
	}
}
