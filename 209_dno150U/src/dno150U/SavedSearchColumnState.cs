/*
 * Holds one saved search's column state: two name-keyed sorted column maps, a position and a name.
 */
using System.Data.SqlTypes;
using System.Collections.Generic;

namespace dno150U {
	internal sealed class SavedSearchColumnState
	{
		internal SortedDictionary<string, Pgq.cn> PrimaryColumns = new SortedDictionary<string, Pgq.cn>();
		internal SortedDictionary<string, Pgq.cn> SecondaryColumns = new SortedDictionary<string, Pgq.cn>();
		/// <summary>
		/// -1 here and an empty Name mark state not yet set.
		/// </summary>
		internal int Position = -1;
		internal string Name = "";

		public SavedSearchColumnState()
		{
		}
	}
}
