// Stand-in for the Windows object picker (the directory's user and group selection dialog),
// which has no host here: Pick says so by throwing, and picks nobody.
using System;

namespace ZalroRex.UI
{
	internal sealed class PickedAccount
	{
		public string Name;
		public string Type;
	}

	internal sealed class WindowsUserPicker
	{
		public void Initialize()
		{
		}

		public void Pick(IntPtr owner, out PickedAccount[] accounts)
		{
			accounts = null;
			throw new PlatformNotSupportedException("The Windows object picker is not available on this system.");
		}
	}
}
