/*
 * Wraps a raw window handle in an IWin32Window so Windows Forms calls can take it as an owner.
 */
using System;
using System.Windows.Forms;
namespace rxo220u
{
	internal sealed class OwnerWindow : IWin32Window
	{
		private IntPtr handle;
		public IntPtr Handle
		{
			get
			{
				return this.handle;
			}
		}
		public OwnerWindow(IntPtr handle)
		{
			this.handle = handle;
		}
	}
}
