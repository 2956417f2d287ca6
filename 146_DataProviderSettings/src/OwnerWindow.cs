using System;
using System.Windows.Forms;

namespace DataProviderSettings
{
	//Window class used as parameter to handle dialog boxes.
	sealed class OwnerWindow : IWin32Window
	{
		//Private variables.
		private IntPtr handle = IntPtr.Zero;

		//Constructor.
		public OwnerWindow(IntPtr handle)
		{
			// Zero is accepted and kept as given.
			this.handle = handle;
		}

		//IWin32Window Interface.
		public IntPtr Handle { get { return this.handle; } }
	}
}
