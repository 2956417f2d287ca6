/*
 * Declares plain structs whose field order follows native Windows security-package, ICMP echo and
 * service-entry records, several holding pointers or IntPtr fields into unmanaged memory. C#
 * structs default to sequential layout, so reordering or retyping any field shifts every later
 * offset and breaks the native mapping.
 */
using System;
using System.ComponentModel;

namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SecBufferDesc
	{
		public uint ulVersion;
		/// <summary>
		/// cBuffers gives how many SecBuffer entries pBuffers points to.
		/// </summary>
		public uint cBuffers;
		public unsafe SecBuffer* pBuffers;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SecPkgContext_Bindings
	{
		public uint BindingsLength;
		public unsafe SEC_CHANNEL_BINDINGS* Bindings;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SecPkgContext_ConnectionInfo
	{
		public uint dwProtocol;
		public ushort aiCipher;
		public uint dwCipherStrength;
		public ushort aiHash;
		public uint dwHashStrength;
		public ushort aiExch;
		public uint dwExchStrength;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct SecPkgContext_StreamSizes
	{
		public int cbHeader;
		public int cbTrailer;
		public int cbMaximumMessage;
		public int cBuffers;
		public int cbBlockSize;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct icmp_echo_reply
	{
		public int Address;
		public int Status;
		public int RoundTripTime;
		public short DataSize;
		public short Reserved;
		public IntPtr Data;
		/// <summary>
		/// Options is embedded by value, so its fields sit inline within this struct's layout.
		/// </summary>
		public ip_option_information Options;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct ip_option_information
	{
		public byte Ttl;
		public byte Tos;
		public byte Flags;
		public byte OptionsSize;
		public IntPtr OptionsData;
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct servent
	{
		public string name;
		public int aliases;
		public short port;
		public string protocol;
	}
}
