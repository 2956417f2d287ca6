/*
 * Native layouts for data exchanged with a PKCS#11 library. Slot and token details are copied out
 * of unmanaged buffers with Marshal.PtrToStructure, and attribute templates are written to and
 * read back from unmanaged arrays. Pack = 1 places fields back to back with no padding.
 */
using System;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace QueryEngine
{
    partial class Pkcs11Provider
	{
        /// <summary>
        /// Slot's information
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct SlotInfo
		{
			/// <summary>
			/// Fixed inline byte arrays; the provider passes them through TrimText to get text.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
			public byte[] SlotDescription;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] ManufacturerId;
			/// <summary>
			/// Read as a 32-bit value; GetLabel widens it to long before testing the presence bit.
			/// </summary>
			public Int32 Flags;
			public ProtocolVersion HardwareVersion;
			public ProtocolVersion FirmwareVersion;
		}

		/// <summary>
		/// Token's information
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct TokenInfo
		{
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] Label;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] ManufacturerId;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] Model;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] SerialNumber;
			/// <summary>
			/// IntPtr fields are 4 bytes in a 32-bit process and 8 in a 64-bit one, so the struct
			/// size follows the process.
			/// </summary>
			public IntPtr Flags;
			public IntPtr MaxSessionCount;
			public IntPtr SessionCount;
			public IntPtr MaxRwSessionCount;
			public IntPtr RwSessionCount;
			public IntPtr MaxPinLength;
			public IntPtr MinPinLength;
			public IntPtr TotalPublicMemory;
			public IntPtr FreePublicMemory;
			public IntPtr TotalPrivateMemory;
			public IntPtr FreePrivateMemory;
			public ProtocolVersion HardwareVersion;
			public ProtocolVersion FirmwareVersion;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
			public byte[] UtcTime;
		}

		/// <summary>
		/// Object attribute
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct AttributeTemplate
		{
			/// <summary>
			/// Value points to unmanaged memory that the provider allocates and frees. The library
			/// may report Length as negative, and the provider clamps it to zero.
			/// </summary>
			public int Type;
			public IntPtr Value;
			public int Length;
		}

		/// <summary>
		/// Version number
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		internal struct ProtocolVersion
		{
			/// <summary>
			/// Each is a one-byte array; DescribeSlot reads element 0.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] Major;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
			public byte[] Minor;
		}
	}
}
