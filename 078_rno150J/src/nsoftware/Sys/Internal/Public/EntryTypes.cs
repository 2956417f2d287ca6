using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	/// <summary>
	/// Defines the type of remote connection for a RAS connection entry.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal enum EntryTypes
	{
    /// <summary>Phone line.</summary>
    RASET_Phone=1,
    /// <summary>A virtual private network.</summary>
    RASET_Vpn,
    /// <summary>Direct connection.</summary>
    RASET_Direct,
    /// <summary>Internet connection.</summary>
    RASET_Internet
	}
}
