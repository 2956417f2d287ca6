using System;
using System.Data.Common;
using System.Runtime.InteropServices;
using System.Security;

namespace System.Data.CData.Btrieve
{
	public class NativeMethods
	{
	/// <summary>
	/// Btrieve API Execute function signature
	/// </summary>
	[DllImport("W64BTRV.DLL", EntryPoint = "BTRCALL")]
	private static extern short BTRV_64(ushort operation, IntPtr posBlock, IntPtr dataBuffer, ref long dataLength, IntPtr keyBuffer, ushort keyLength, ushort ckeynum);

	[DllImport("W3BTRV7.DLL", EntryPoint = "BTRCALL")]
	private static extern short BTRV_86(ushort operation, IntPtr posBlock, IntPtr dataBuffer, ref int dataLength, IntPtr keyBuffer, ushort keyLength, ushort ckeynum);

	/// <summary>
	/// Make a Btrieve API call.
	/// </summary>
	[SecuritySafeCritical]
	internal static int BTRCALL(int operation, App.Networking.BtrieveRequest.NativeBuffer positionBlock, App.Networking.BtrieveRequest.NativeBuffer dataBuffer, ref int dataLength, App.Networking.BtrieveRequest.NativeBuffer keyBuffer, int keyLength, int keyNumber)
	{
		int result = 0;

		// A pointer size of 8 selects the 64-bit library, whose length argument is a long. Every
		// other size uses the 32-bit library.
		if (IntPtr.Size == 8) // 64-bit platform
		{
			long length = dataLength; // the 64-bit entry point takes the data length as a long
			result = BTRV_64((ushort)operation, positionBlock.NativePointer, dataBuffer.NativePointer, ref length, keyBuffer.NativePointer, (ushort)keyLength, (ushort)keyNumber);
			// The callee may change the length. Only its low 32 bits are kept, so a value above
			// int.MaxValue turns negative.
			dataLength = (int)(0xFFFFFFFFL & length); // get back the lower 32 bits of the altered dataLength
		}
		else // 32-bit platform
		{
			result = BTRV_86((ushort)operation, positionBlock.NativePointer, dataBuffer.NativePointer, ref dataLength, keyBuffer.NativePointer, (ushort)keyLength, (ushort)keyNumber);
		}

		return result;
	}
	}
	
	public class ShortRef
	{
	public short value;
	protected internal ShortRef()
		{
		}
	public ShortRef(short value)
		{
		this.value = value;
		}
	public short GetValue()
		{
		short rg = this.value;
		return rg;
		}
	public void SetValue(short value)
		{
		this.value = value;
		}
	}
	
}
