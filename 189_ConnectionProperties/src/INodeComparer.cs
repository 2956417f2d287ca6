using System.Collections.Generic;

namespace ConnectionProperties
{
	/// <summary>
	/// Works as a standard IComparer&lt;NodeEntry&gt;, so it can be passed directly to List.Sort or
	/// Array.Sort over NodeEntry values.
	/// </summary>
	interface INodeComparer : IComparer<NodeEntry>
	{
		IBinder GetBinder();
	}
}
