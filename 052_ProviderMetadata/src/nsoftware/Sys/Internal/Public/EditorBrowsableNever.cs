/*
 * Declares plain value types that keep their fields in declaration order so they can be copied to
 * and from native memory, and hides each of them from editor completion lists. Two of them use
 * one-byte packing, and one of those embeds the other inline. The reply with options embeds its
 * option struct by value, not through a pointer.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace nsoftware.Sys.Internal.Public
{
	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SecPkgContext_StreamSizes
	{
	    public int cbHeader;
	    public int cbTrailer;
	    public int cbMaximumMessage;
	    public int cBuffers;
	    public int cbBlockSize;
	}

	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	[System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct icmp6_echo_reply
	{
		/// <summary>
		/// With one-byte packing, this 26-byte address is followed directly by Status at offset 26,
		/// RoundTripTime at offset 30 and Data at offset 34.
		/// </summary>
		public ipv6_address_ex Address;
		public uint Status;
		public uint RoundTripTime;

		public IntPtr Data;
	}

    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	internal struct icmp_echo_reply
	{
		public int Address;
		public int Status;
		public int RoundTripTime;
		public short DataSize;
		public short Reserved;
		public IntPtr Data;
		public ip_option_information Options;
	}

	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	internal struct ip_option_information
	{
		public byte Ttl;
		public byte Tos;
		public byte Flags;
		public byte OptionsSize;
		public IntPtr OptionsData;
	}

	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	[System.Runtime.InteropServices.StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct ipv6_address_ex
	{
		public short Port;
		public int FlowInfo;
		/// <summary>
		/// The array is marshaled inline as exactly 16 bytes. With Pack = 1, Port sits at offset 0,
		/// FlowInfo at 2, Address at 6 and ScopeID at 22, for 26 bytes in all.
		/// </summary>
		[System.Runtime.InteropServices.MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] Address;
		public uint ScopeID;
	}

	[System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
	internal struct servent
	{
		public String name;
		public Int32 aliases;
		public short port;
		public String protocol;
	}
}
