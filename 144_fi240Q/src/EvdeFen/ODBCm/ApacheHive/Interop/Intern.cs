/*
 * Wraps native result structures as managed objects that read and write fields at fixed byte
 * offsets through the base class accessors. Each derived class lists its field offsets as static
 * ints, each built from the one before, and reports the total size through Size. Classes with a
 * parameterless query constructor fill their own buffer from a NativeMethods call, growing it once
 * and retrying if the call asks for more room. Getters then return scalars, strings, nested
 * wrappers over embedded structs, or wrappers over pointed-to structs that chain into linked lists
 * through Next(). Address types build socket-address and endpoint layouts from
 * System.Net.IPAddress values.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;

namespace EvdeFen.ODBCm.ApacheHive.Interop {
	/// <summary>
	/// Base for every wrapper here; adds a Dispose opt-out plus helpers for embedded and pointed-to
	/// structs and for a length-prefixed address blob.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal class NativeStruct
		: nsoftware.Sys.Internal.Public.StructBase {
		/// <summary>
		/// The parameterless constructor allows disposal by default.
		/// </summary>
		internal NativeStruct() : this(false) {}

		/// <summary>
		/// Set once from the constructor argument; when true, Dispose does not call base.Dispose.
		/// </summary>
		protected bool suppressDispose = false;
		internal NativeStruct( bool suppress) : base(false, true) { suppressDispose = suppress; }
		internal NativeStruct( bool suppress, System.IntPtr pointer) : base(false, true, pointer) { suppressDispose = suppress; }

		/// <summary>
		/// With suppressDispose true this override does nothing, so the base class teardown is
		/// skipped for that instance.
		/// </summary>
		public override void Dispose() {
			if (!suppressDispose)
				base.Dispose();
		}

		/// <summary>
		/// The Wrap helpers turn a zero pointer into null, so a walk such as entry = entry.Next()
		/// stops on null at the end of a native list.
		/// </summary>
		protected TokenEntry WrapTokenEntry(System.IntPtr pointer) { return pointer==System.IntPtr.Zero ? null : new TokenEntry(false, pointer); }
		/// <summary>
		/// ReadAccountEntry and ReadNameBlock differ from the Wrap helpers: the struct is embedded
		/// at the offset, so ReadStruct is given that offset and the struct's size instead of
		/// reading a pointer stored there.
		/// </summary>
		protected AccountEntry ReadAccountEntry(int offset) { return WrapAccountEntry(ReadStruct(offset, AccountEntry.StructSize)); }
		protected AccountEntry WrapAccountEntry(System.IntPtr pointer) { return pointer==System.IntPtr.Zero ? null : new AccountEntry(false, pointer); }
		protected NameBlock ReadNameBlock(int offset) { return WrapNameBlock(ReadStruct(offset, NameBlock.StructSize)); }
		protected NameBlock WrapNameBlock(System.IntPtr pointer) { return pointer==System.IntPtr.Zero ? null : new NameBlock(false, pointer); }
		protected SecurityInfo WrapSecurityInfo(System.IntPtr pointer) { return pointer==System.IntPtr.Zero ? null : new SecurityInfo(false, pointer); }
		protected AceEntry WrapAceEntry(System.IntPtr pointer) { return pointer==System.IntPtr.Zero ? null : new AceEntry(false, pointer); }
		protected AddressNode WrapAddressNode(System.IntPtr pointer) { return pointer==System.IntPtr.Zero ? null : new AddressNode(false, pointer); }
		/// <summary>
		/// Reads a two-slot field: a pointer to an address blob at offset, then its length in the
		/// next pointer-sized slot. The blob starts with a 4-byte family; 2 and 23 are the numeric
		/// values of AddressFamily.InterNetwork and InterNetworkV6 that AllocAddress writes. A zero
		/// pointer or any other family yields null.
		/// </summary>
		protected System.Net.IPAddress ReadAddress(int offset) {
			System.IntPtr buffer = ReadIntPtr(offset); if (buffer==System.IntPtr.Zero) return null;
			// The length counts the 12 extra bytes that AllocAddress adds, so length-12 is the raw
			// address size: an IPv4 blob of 16 gives 4 bytes read at +4, an IPv6 blob of 28 gives
			// 16 bytes read at +8.
			int length = ReadInt32(offset+nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE);
			int family = System.Runtime.InteropServices.Marshal.ReadInt32(buffer);
			if (family == 2) return new System.Net.IPAddress(ReadBString(new System.IntPtr(buffer.ToInt64()+4), length-12));
			if (family == 23) return new System.Net.IPAddress(ReadBString(new System.IntPtr(buffer.ToInt64()+8), length-12));
			return null;
		}
		/// <summary>
		/// Same as the overload below, discarding the size.
		/// </summary>
		public static System.IntPtr AllocAddress(System.Net.IPAddress address) { int size; return AllocAddress(address, out size); }
		/// <summary>
		/// Builds the blob that ReadAddress parses: family as an int at byte 0, then the address
		/// bytes at 4 for IPv4 or 8 for IPv6, in a buffer of address length plus 12. The memory
		/// comes from Marshal.AllocHGlobal and nothing in this class frees it, so the caller holds
		/// the returned pointer.
		/// </summary>
		public static System.IntPtr AllocAddress(System.Net.IPAddress address, out int size) {
			byte[] bytes = address.GetAddressBytes(); size = bytes.Length + 12;
			System.IntPtr buffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
			WriteInt32(buffer, 0, (int)address.AddressFamily);
			int start = 4;
			// IPv6 bytes go 4 further in so they sit at the offset ReadAddress uses for family 23;
			// 16 bytes at 8 still end inside the 28-byte buffer.
			if (address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6) start += 4;
			WriteBString(new System.IntPtr(buffer.ToInt64()+start), bytes);
			return buffer;
		}
	}

	/// <summary>
	/// A fixed 16-byte name field with nothing else in it.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class NameBlock
		: NativeStruct {
		protected override int Size { get { return StructSize; } }

		internal NameBlock( bool suppress, System.IntPtr pointer) : base(suppress, pointer) {}

		/// <summary>
		/// Reads the string from the whole 16-byte field, so a name cannot run past the struct.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal string GetName() { return ReadCString(NameOffset, StructSize - NameOffset); }


		/// <summary>
		/// Static initializers run in textual order, so StructSize must stay below NameOffset;
		/// moving it up would make it read zero.
		/// </summary>
		internal static int NameOffset = 0;
		internal static int StructSize = NameOffset + 16;
	}

	/// <summary>
	/// An embedded list node: a next pointer, two embedded NameBlocks and a trailing pointer-sized
	/// slot.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class AccountEntry
		: NativeStruct {
		protected override int Size { get { return StructSize; } }

		internal AccountEntry( bool suppress, System.IntPtr pointer) : base(suppress, pointer) {}

		[System.Runtime.CompilerServices.SpecialName]
		internal AccountEntry Next() { return WrapAccountEntry(ReadIntPtr(NextOffset)); }
		[System.Runtime.CompilerServices.SpecialName]
		internal NameBlock GetPrimaryName() { return ReadNameBlock(PrimaryNameOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal NameBlock GetSecondaryName() { return ReadNameBlock(SecondaryNameOffset); }


		/// <summary>
		/// With PTR_SIZE 8: Next 0, PrimaryName 8, SecondaryName 24, Reserved 40, StructSize 48;
		/// with PTR_SIZE 4 the same fields sit at 0, 4, 20, 36 and the size is 40.
		/// </summary>
		internal static int NextOffset = 0;
		internal static int PrimaryNameOffset = NextOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int SecondaryNameOffset = PrimaryNameOffset + NameBlock.StructSize;
		internal static int ReservedOffset = SecondaryNameOffset + NameBlock.StructSize;
		internal static int StructSize = ReservedOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
	}

	/// <summary>
	/// Filled for one id by QueryAccountInfo; holds two 4-byte values and a pointer, then one
	/// embedded AccountEntry.
	/// </summary>
	internal sealed class AccountInfo
		: NativeStruct {
		/// <summary>
		/// The first call uses the buffer sized StructSize. A result of 111 means size now holds
		/// the size the native side reported; the buffer is grown with ReAlloc and the call is made
		/// once more. Any nonzero result after that is thrown as CSystemException carrying the
		/// code.
		/// </summary>
		internal AccountInfo( int id) { int size = StructSize; int result; result = result = NativeMethods.QueryAccountInfo(id, p, ref size); if (result == 111) { ReAlloc(size); result = NativeMethods.QueryAccountInfo(id, p, ref size); } if (result != 0) throw new nsoftware.Sys.Internal.Public.CSystemException(result); }
		protected override int Size { get { return StructSize; } }

		[System.Runtime.CompilerServices.SpecialName]
		internal AccountEntry GetAccount() { return ReadAccountEntry(AccountOffset); }


		/// <summary>
		/// With PTR_SIZE 8, AccountOffset is 16 and StructSize is 16 + 48 = 64.
		/// </summary>
		internal static int FirstValueOffset = 0;
		internal static int SecondValueOffset = FirstValueOffset + 4;
		internal static int PointerOffset = SecondValueOffset + 4;
		internal static int AccountOffset = PointerOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int StructSize = AccountOffset + AccountEntry.StructSize;
	}

	/// <summary>
	/// A list of records whose text, id and flag fields are inline and whose account data is held
	/// in embedded AccountEntry structs. The parameterless constructor fills the head record from
	/// QueryTokenList; later records are reached by following Next().
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class TokenEntry
		: NativeStruct {
		/// <summary>
		/// Same grow-once-on-111-and-retry pattern as AccountInfo, with any other nonzero code
		/// thrown.
		/// </summary>
		internal TokenEntry() { int size = StructSize; int result = NativeMethods.QueryTokenList(p,ref size); if (result == 111) { ReAlloc(size); result = NativeMethods.QueryTokenList(p, ref size); } if (result!=0) throw new nsoftware.Sys.Internal.Public.CSystemException(result); }
		internal TokenEntry( bool suppress, System.IntPtr pointer) : base(false, pointer) {}
		protected override int Size { get { return StructSize; } }

		[System.Runtime.CompilerServices.SpecialName]
		internal TokenEntry Next() { return WrapTokenEntry(ReadIntPtr(NextOffset)); }
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetState() { return ReadInt32(StateOffset); }
		/// <summary>
		/// The text field spans from TextOffset up to IdOffset, 260 bytes, and the id field spans
		/// the 132 bytes up to IdLengthOffset; each read is capped at its field.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal string GetText() { return ReadCString(TextOffset, IdOffset - TextOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal string GetId() { return ReadCString(IdOffset, IdLengthOffset - IdOffset); }
		/// <summary>
		/// The stored length is clamped to 8 because the id value area is 8 bytes wide
		/// (ProcessIdOffset = IdValueOffset + 8); a stored 20 gives 8, a stored 5 gives 5, and
		/// GetIdValue reads that many bytes.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetIdLength() { return System.Math.Min(8, ReadInt32(IdLengthOffset)); }
		[System.Runtime.CompilerServices.SpecialName]
		internal byte[] GetIdValue() { return ReadBString(IdValueOffset,GetIdLength()); }
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetProcessId() { return ReadInt32(ProcessIdOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetUserId() { return ReadInt32(UserIdOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal bool IsDefaultAllowed() { return ReadInt32(DefaultAllowOffset)!=0; }
		[System.Runtime.CompilerServices.SpecialName]
		internal AccountEntry GetUser() { return ReadAccountEntry(UserOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal AccountEntry GetOwner() { return ReadAccountEntry(OwnerOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal AccountEntry GetPrimaryGroup() { return ReadAccountEntry(PrimaryGroupOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal bool IsElevated() { return ReadInt32(ElevatedOffset)!=0; }
		[System.Runtime.CompilerServices.SpecialName]
		internal AccountEntry GetOriginSid() { return ReadAccountEntry(OriginSidOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal AccountEntry GetOriginUser() { return ReadAccountEntry(OriginUserOffset); }
		/// <summary>
		/// The stored 32-bit value is taken as seconds, times 10,000,000 ticks per second, added to
		/// the fixed tick base; the resulting DateTime has Unspecified kind, which ToLocalTime
		/// treats as UTC. A stored 60 gives a time one minute after the base, shown in local time.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal System.DateTime GetIssuedAt() { return new System.DateTime(621355968000000000L + ReadInt32(IssuedAtOffset)*10000000L).ToLocalTime(); }
		[System.Runtime.CompilerServices.SpecialName]
		internal System.DateTime GetExpiresAt() { return new System.DateTime(621355968000000000L + ReadInt32(ExpiresAtOffset)*10000000L).ToLocalTime(); }


		/// <summary>
		/// With PTR_SIZE 8: State 8, Text 12, Id 272, IdLength 404, IdValue 408, ProcessId 416,
		/// User 440, Owner 488, PrimaryGroup 536, Elevated 584, IssuedAt 688, StructSize 704. Each
		/// AccountEntry slot is 48 bytes.
		/// </summary>
		internal static int NextOffset = 0;
		internal static int StateOffset = NextOffset+nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int TextOffset = StateOffset + 4;
		/// <summary>
		/// The +4 after each fixed text length is part of the field size, so the text field is 260
		/// bytes and the id field 132.
		/// </summary>
		internal static int IdOffset = TextOffset + 256 + 4;
		internal static int IdLengthOffset = IdOffset + 128 + 4;
		internal static int IdValueOffset = IdLengthOffset + 4;
		internal static int ProcessIdOffset = IdValueOffset + 8;
		internal static int UserIdOffset = ProcessIdOffset + 4;
		internal static int DefaultAllowOffset = UserIdOffset + 4;
		internal static int ReservedOffset = DefaultAllowOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int UserOffset = ReservedOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int OwnerOffset = UserOffset + AccountEntry.StructSize;
		internal static int PrimaryGroupOffset = OwnerOffset + AccountEntry.StructSize;
		internal static int ElevatedOffset = PrimaryGroupOffset + AccountEntry.StructSize;
		internal static int OriginSidOffset = ElevatedOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int OriginUserOffset = OriginSidOffset + AccountEntry.StructSize;
		internal static int IssuedAtOffset = OriginUserOffset + AccountEntry.StructSize;
		internal static int ExpiresAtOffset = IssuedAtOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int StructSize = ExpiresAtOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
	}

	/// <summary>
	/// A native security record list: inline status, revision and access data, pointer fields to
	/// strings and to AceEntry and AddressNode lists, and a group of fields that are only read on
	/// some platforms.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class SecurityInfo
		: NativeStruct {
		protected override int Size { get { return StructSize; } }

		/// <summary>
		/// True only when the OS major version is above 5 and the platform is not WinCE; it is
		/// computed once per instance.
		/// </summary>
		private bool isSupportedPlatform = System.Environment.OSVersion.Version.Major > 5 && System.Environment.OSVersion.Platform != System.PlatformID.WinCE;
		/// <summary>
		/// Asks QuerySecurityInfo with fixed arguments 0, 208 and a zero pointer, using uint sizes
		/// cast to int. On 111 it grows the buffer to the reported size and retries once; any other
		/// nonzero code is thrown.
		/// </summary>
		internal SecurityInfo() { uint size = (uint)StructSize; int result = (int)NativeMethods.QuerySecurityInfo(0, 208, System.IntPtr.Zero, p, ref size); if (result == 111) { ReAlloc((int)size); result = (int)NativeMethods.QuerySecurityInfo(0, 208, System.IntPtr.Zero, p, ref size); } if (result!=0) throw new nsoftware.Sys.Internal.Public.CSystemException(result); }
		internal SecurityInfo( bool suppress, System.IntPtr pointer) : base(false, pointer) {}

		[System.Runtime.CompilerServices.SpecialName]
		internal int GetStatus() { return ReadInt32(StatusOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetSize() { return ReadInt32(SizeOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal SecurityInfo Next() { return WrapSecurityInfo(ReadIntPtr(NextOffset)); }
		[System.Runtime.CompilerServices.SpecialName]
		internal string GetSystemName() { return ReadPCHARString(SystemNameOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal AceEntry GetAceList() { return WrapAceEntry(ReadIntPtr(AceListOffset)); }
		[System.Runtime.CompilerServices.SpecialName]
		internal AddressNode GetOwnerSid() { return WrapAddressNode(ReadIntPtr(OwnerSidOffset)); }
		[System.Runtime.CompilerServices.SpecialName]
		internal string GetOwnerName() { return ReadPWCHARString(OwnerNameOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal byte[] GetAuthority() { return ReadBString(AuthorityOffset,8); }
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetRevision() { return ReadInt32(RevisionOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetControl() { return ReadInt32(ControlOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetObjectType() { return ReadInt32(ObjectTypeOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal AccessTypes GetAccessTypes() { return (AccessTypes)ReadInt32(AccessTypesOffset); }
		/// <summary>
		/// Reads 16 consecutive ints, 64 bytes, starting at AccessOffset and returns them as a new
		/// array each call.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal int[] GetAccess() { int[] access = new int[16]; for(int index = 0; index < 16; index++) { access[index] = ReadInt32(AccessOffset + index*4); } return access; }
		/// <summary>
		/// These four getters gate on isSupportedPlatform and return null, or 0 for the index,
		/// without reading memory when it is false.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal AddressNode GetGroupSid() { if (isSupportedPlatform) return WrapAddressNode(ReadIntPtr(GroupSidOffset)); else return null; }
		[System.Runtime.CompilerServices.SpecialName]
		internal AddressNode GetDaclSid() { if (isSupportedPlatform) return WrapAddressNode(ReadIntPtr(DaclSidOffset)); else return null; }
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetSelfSidIndex() { if (isSupportedPlatform) return ReadInt32(SelfSidIndexOffset); else return 0; }
		[System.Runtime.CompilerServices.SpecialName]
		internal System.Net.IPAddress GetAuthAddress() { if (isSupportedPlatform) return ReadAddress(AuthAddressOffset); else return null; }


		internal static int StatusOffset = 0;
		internal static int SizeOffset = StatusOffset + 4;
		internal static int NextOffset = SizeOffset + 4;
		/// <summary>
		/// With PTR_SIZE 8: SystemName 16, AceList 24, OwnerSid 48, OwnerName 64, Authority 80,
		/// Access 108, GroupSid 200, DaclSid 208, SelfSidIndex 224, AuthAddress 232, StructSize
		/// 438.
		/// </summary>
		internal static int SystemNameOffset = NextOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int AceListOffset = SystemNameOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int Reserved1Offset = AceListOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int Reserved2Offset = Reserved1Offset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int OwnerSidOffset = Reserved2Offset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int Reserved3Offset = OwnerSidOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int OwnerNameOffset = Reserved3Offset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int Reserved4Offset = OwnerNameOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int AuthorityOffset = Reserved4Offset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int RevisionOffset = AuthorityOffset + 8;
		internal static int ControlOffset = RevisionOffset + 4;
		internal static int Reserved5Offset = ControlOffset + 4;
		internal static int ObjectTypeOffset = Reserved5Offset + 4;
		internal static int AccessTypesOffset = ObjectTypeOffset + 4;
		internal static int AccessOffset = AccessTypesOffset + 4;
		internal static int Reserved6Offset = AccessOffset + 4;
		internal static int Reserved7Offset = Reserved6Offset + 64;
		internal static int Reserved8Offset = Reserved7Offset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int Reserved9Offset = Reserved8Offset + 8;
		internal static int GroupSidOffset = Reserved9Offset + 8;
		internal static int DaclSidOffset = GroupSidOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int Reserved10Offset = DaclSidOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int Reserved11Offset = Reserved10Offset + 4;
		internal static int SelfSidIndexOffset = Reserved11Offset + 4;
		/// <summary>
		/// AuthAddress takes two pointer-sized slots, the pointer and the length that ReadAddress
		/// expects.
		/// </summary>
		internal static int AuthAddressOffset = SelfSidIndexOffset + 8;
		internal static int Reserved12Offset = AuthAddressOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int Reserved13Offset = Reserved12Offset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int Reserved14Offset = Reserved13Offset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int Reserved15Offset = Reserved14Offset + 4;
		internal static int Reserved16Offset = Reserved15Offset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int Reserved17Offset = Reserved16Offset + 4;
		internal static int Reserved18Offset = Reserved17Offset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE + 4;
		/// <summary>
		/// The 130-byte block is not a multiple of 4, so every later offset and the struct size
		/// depend on it exactly as written.
		/// </summary>
		internal static int Reserved19Offset = Reserved18Offset + 130;
		internal static int Reserved20Offset = Reserved19Offset + 4;
		internal static int Reserved21Offset = Reserved20Offset + 4;
		internal static int StructSize = Reserved21Offset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
	}

	/// <summary>
	/// One entry in a linked list reached through SecurityInfo.GetAceList, with an address blob and
	/// several 4-byte numeric fields.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class AceEntry
		: NativeStruct {
		protected override int Size { get { return StructSize; } }

		internal AceEntry( bool suppress, System.IntPtr pointer) : base(suppress, pointer) {}

		[System.Runtime.CompilerServices.SpecialName]
		internal AceEntry Next() { return WrapAceEntry(ReadIntPtr(NextOffset)); }
		[System.Runtime.CompilerServices.SpecialName]
		internal System.Net.IPAddress GetAddress() { return ReadAddress(AddressOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal AceType GetAceType() { return (AceType)this.ReadInt32(AceTypeOffset); }
		/// <summary>
		/// Quota and Threshold are each read through ReadLong with a width of 4, matching their
		/// 4-byte slots in the offset list.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal ulong GetTargetQuota() { return (ulong)ReadLong(QuotaOffset, 4); }
		[System.Runtime.CompilerServices.SpecialName]
		internal ulong GetThreshold() { return (ulong)ReadLong(ThresholdOffset, 4); }
		/// <summary>
		/// Only the first byte of the 4-byte ThresholdFlags slot is read.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal uint GetThresholdFlags() { return (uint)ReadByte(ThresholdFlagsOffset); }


		internal static int HeaderOffset = 0;
		internal static int Reserved1Offset = HeaderOffset + 4;
		internal static int NextOffset = Reserved1Offset + 4;
		/// <summary>
		/// The address field is two pointer-sized slots (pointer then length) as ReadAddress
		/// requires, so AccessMaskOffset comes 2*PTR_SIZE after AddressOffset.
		/// </summary>
		internal static int AddressOffset = NextOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int AccessMaskOffset = AddressOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int FlagsOffset = AccessMaskOffset + 4;
		internal static int AceTypeOffset = FlagsOffset + 4;
		internal static int QuotaOffset = AceTypeOffset + 4;
		internal static int Reserved2Offset = QuotaOffset + 4;
		internal static int ThresholdOffset = Reserved2Offset + 4;
		internal static int ThresholdFlagsOffset = ThresholdOffset + 4;
		internal static int StructSize = ThresholdFlagsOffset + 4;
	}

	/// <summary>
	/// Declares only the layout: 4-byte header, 4 reserved bytes, a next pointer at 8, then the
	/// two-slot address field; with PTR_SIZE 8 the size is 32.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class AddressHeader
		: NativeStruct {
		protected override int Size { get { return StructSize; } }

		internal static int HeaderOffset = 0;
		internal static int Reserved1Offset = HeaderOffset + 4;
		internal static int NextOffset = Reserved1Offset + 4;
		internal static int AddressOffset = NextOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int StructSize = AddressOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
	}

	/// <summary>
	/// Same layout as AddressHeader, with no accessors of its own.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class AddressRecord
		: NativeStruct {
		protected override int Size { get { return StructSize; } }

		internal static int HeaderOffset = 0;
		internal static int Reserved1Offset = HeaderOffset + 4;
		internal static int NextOffset = Reserved1Offset + 4;
		internal static int AddressOffset = NextOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int StructSize = AddressOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
	}

	/// <summary>
	/// A linked list of addresses reached through SecurityInfo owner, group and DACL getters; each
	/// node gives its address and the next node.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class AddressNode
		: NativeStruct {
		protected override int Size { get { return StructSize; } }

		internal AddressNode( bool suppress, System.IntPtr pointer) : base(suppress, pointer) {}

		[System.Runtime.CompilerServices.SpecialName]
		internal AddressNode Next() { return WrapAddressNode(ReadIntPtr(NextOffset)); }
		[System.Runtime.CompilerServices.SpecialName]
		internal System.Net.IPAddress GetAddress() { return ReadAddress(AddressOffset); }


		internal static int HeaderOffset = 0;
		internal static int Reserved1Offset = HeaderOffset + 4;
		internal static int NextOffset = Reserved1Offset + 4;
		internal static int AddressOffset = NextOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		/// <summary>
		/// Header and reserved slot are 8 bytes, so with PTR_SIZE 8 Next is 8, Address 16 and
		/// StructSize 32.
		/// </summary>
		internal static int StructSize = AddressOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
	}

	/// <summary>
	/// The shared address-record layout followed by a 4-byte Extra field, 36 bytes when PTR_SIZE is
	/// 8.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class ExtendedAddressRecord
		: NativeStruct {
		protected override int Size { get { return StructSize; } }

		internal static int HeaderOffset = 0;
		internal static int Reserved1Offset = HeaderOffset + 4;
		internal static int NextOffset = Reserved1Offset + 4;
		internal static int AddressOffset = NextOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int ExtraOffset = AddressOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int StructSize = ExtraOffset + 4;
	}

	/// <summary>
	/// A pointer-sized slot followed by a 256-byte name area; only the layout is declared.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class PathBuffer
		: NativeStruct {
		protected override int Size { get { return StructSize; } }

		internal static int PointerOffset = 0;
		internal static int NameOffset = PointerOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int StructSize = NameOffset + 256;
	}

	/// <summary>
	/// Identity data filled by QueryIdentityInfo: fixed-size name, auth id and UPN strings, a
	/// pointer to one AccountEntry, one embedded AccountEntry and three 4-byte flags.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class IdentityInfo
		: NativeStruct {
		/// <summary>
		/// Same grow-once-on-111-and-retry pattern as the other query constructors.
		/// </summary>
		internal IdentityInfo() { int size = StructSize; int result = NativeMethods.QueryIdentityInfo(p, ref size); if (result == 111) { ReAlloc(size); result = NativeMethods.QueryIdentityInfo(p,ref size); } if (result!=0) throw new nsoftware.Sys.Internal.Public.CSystemException(result); }
		protected override int Size { get { return StructSize; } }

		[System.Runtime.CompilerServices.SpecialName]
		internal string GetName() { return ReadCString(NameOffset, AuthIdOffset - NameOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal string GetAuthId() { return ReadCString(AuthIdOffset, SidLinkOffset - AuthIdOffset); }
		/// <summary>
		/// GetSidLink follows the pointer stored at SidLinkOffset and returns null when it is zero;
		/// GetSid wraps the AccountEntry embedded at SidOffset.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal AccountEntry GetSidLink() { return WrapAccountEntry(ReadIntPtr(SidLinkOffset)); }
		[System.Runtime.CompilerServices.SpecialName]
		internal AccountEntry GetSid() { return ReadAccountEntry(SidOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetNetbiosId() { return ReadInt32(NetbiosOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal string GetUpn() { return ReadCString(UpnOffset, CertificateOffset - UpnOffset); }
		[System.Runtime.CompilerServices.SpecialName]
		internal bool IsCertificateIssuer() { return ReadInt32(CertificateOffset)!=0; }
		[System.Runtime.CompilerServices.SpecialName]
		internal bool IsKerberosIssuer() { return ReadInt32(KerberosOffset)!=0; }
		[System.Runtime.CompilerServices.SpecialName]
		internal bool IsDirectoryIssuer() { return ReadInt32(DirectoryOffset)!=0; }


		/// <summary>
		/// Name and AuthId fields are each 132 bytes and UPN 260; with PTR_SIZE 8 Sid is 272,
		/// Netbios 320, Upn 324, Certificate 584 and StructSize 596.
		/// </summary>
		internal static int NameOffset = 0;
		internal static int AuthIdOffset = NameOffset + 128 + 4;
		internal static int SidLinkOffset = AuthIdOffset + 128 + 4;
		internal static int SidOffset = SidLinkOffset + nsoftware.Sys.Internal.Public.StructBase.PTR_SIZE;
		internal static int NetbiosOffset = SidOffset + AccountEntry.StructSize;
		internal static int UpnOffset = NetbiosOffset + 4;
		internal static int CertificateOffset = UpnOffset + 256 + 4;
		internal static int KerberosOffset = CertificateOffset + 4;
		internal static int DirectoryOffset = KerberosOffset + 4;
		internal static int StructSize = DirectoryOffset + 4;
	}

	/// <summary>
	/// A 4-byte header followed by a 256-byte name; entries are laid end to end inside a ClaimList
	/// buffer.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class ClaimEntry
		: NativeStruct {
		protected override int Size { get { return StructSize; } }

		internal ClaimEntry( bool suppress, System.IntPtr pointer) : base(suppress, pointer) {}

		[System.Runtime.CompilerServices.SpecialName]
		internal string GetName() { return ReadCString(NameOffset, StructSize - NameOffset, false); }


		internal static int HeaderOffset = 0;
		internal static int NameOffset = HeaderOffset + 4;
		internal static int StructSize = NameOffset + 256;
	}

	/// <summary>
	/// A counted array of ClaimEntry records read from QueryClaims; entries stays empty until the
	/// constructor reads the count.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class ClaimList
		: NativeStruct {
		private ClaimEntry[] entries = new ClaimEntry[0];

		/// <summary>
		/// The first call has room for the count plus one entry; on 122 the buffer grows to the
		/// reported size and the call is retried once.
		/// </summary>
		internal ClaimList() {
			int size = StructSize;
			int result = NativeMethods.QueryClaims(p, ref size);
			if (result == 122) { ReAlloc(size); result = NativeMethods.QueryClaims(p, ref size); } if (result != 0) throw new nsoftware.Sys.Internal.Public.CSystemException(result);
			// A count of 0 gives an empty array and no wrappers are made.
			entries = new ClaimEntry[ReadInt32(CountOffset)];
			// The start address is taken after any ReAlloc, so the entry addresses point into the
			// final buffer. Entries are spaced ClaimEntry.StructSize (260) apart: a count of 3
			// puts them at p+4, p+264 and p+524.
			long start = ((System.IntPtr)p).ToInt64()+EntriesOffset;
			for (int index = 0; index < entries.Length; index++) { System.IntPtr entry = new System.IntPtr(start + index * ClaimEntry.StructSize); entries[index] = new ClaimEntry(false, entry); string name = entries[index].GetName(); }
		}
		protected override int Size { get { return StructSize; } }

		[System.Runtime.CompilerServices.SpecialName]
		internal int GetCount() { return entries.Length; }
		[System.Runtime.CompilerServices.SpecialName]
		internal ClaimEntry[] GetEntries() { return entries; }


		internal static int CountOffset = 0;
		internal static int EntriesOffset = CountOffset + 4;
		/// <summary>
		/// Sized for the count and one entry only; larger counts depend on the retry having grown
		/// the buffer.
		/// </summary>
		internal static int StructSize = EntriesOffset + ClaimEntry.StructSize;
	}

	/// <summary>
	/// A 16-byte IPv4 socket address: 2-byte family, 2-byte port, 4-byte address and 8 padding
	/// bytes.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class Ipv4Address
		: NativeStruct {
		internal Ipv4Address( System.IntPtr pointer) : base(false, pointer) {}
		protected override int Size { get { return StructSize; } }

		/// <summary>
		/// Copies at most 4 address bytes; family and port are not written here.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal void SetAddress(System.Net.IPAddress address) { byte[] bytes = address.GetAddressBytes(); WriteBString(AddressOffset, bytes, System.Math.Min(bytes.Length, 4)); }


		internal static int FamilyOffset = 0;
		internal static int PortOffset = FamilyOffset + 2;
		internal static int AddressOffset = PortOffset + 2;
		internal static int PaddingOffset = AddressOffset + 4;
		internal static int StructSize = PaddingOffset + 8;
	}

	/// <summary>
	/// A 28-byte IPv6 socket address: family, port, flow info, 16-byte address and scope id.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class Ipv6Address
		: NativeStruct {
		internal Ipv6Address( System.IntPtr pointer) : base(false, pointer) {}
		protected override int Size { get { return StructSize; } }

		/// <summary>
		/// Writes up to 16 address bytes and then the scope id; IPAddress.ScopeId throws for an
		/// IPv4 address, so only IPv6 values belong here.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal void SetAddress(System.Net.IPAddress address) { byte[] bytes = address.GetAddressBytes(); WriteBString(AddressOffset, bytes, System.Math.Min(bytes.Length, 16)); WriteInt32(ScopeIdOffset, (int)address.ScopeId); }


		internal static int FamilyOffset = 0;
		internal static int PortOffset = FamilyOffset + 2;
		internal static int FlowInfoOffset = PortOffset + 2;
		internal static int AddressOffset = FlowInfoOffset + 4;
		internal static int ScopeIdOffset = AddressOffset + 16;
		internal static int StructSize = ScopeIdOffset + 4;
	}

	/// <summary>
	/// A union view: family, IPv4 and IPv6 forms all start at offset 0, and the size is that of the
	/// larger IPv6 form.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class NativeSocketAddress
		: NativeStruct {
		internal NativeSocketAddress( System.IntPtr pointer) : base(false, pointer) {}
		protected override int Size { get { return StructSize; } }

		[System.Runtime.CompilerServices.SpecialName]
		internal Ipv4Address GetIpv4() { return new Ipv4Address(ReadStruct(Ipv4Offset, Ipv4Address.StructSize)); }
		[System.Runtime.CompilerServices.SpecialName]
		internal Ipv6Address GetIpv6() { return new Ipv6Address(ReadStruct(Ipv6Offset, Ipv6Address.StructSize)); }

		/// <summary>
		/// The 16-bit family is written first, then the family-specific form fills in the address;
		/// for any family other than IPv4 or IPv6 only the family is written.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal void SetAddress(System.Net.IPAddress address) { WriteInt16(FamilyOffset, (short)(int)address.AddressFamily); switch(address.AddressFamily) { case System.Net.Sockets.AddressFamily.InterNetwork: GetIpv4().SetAddress(address); break; case System.Net.Sockets.AddressFamily.InterNetworkV6: GetIpv6().SetAddress(address); break; } }


		internal static int FamilyOffset = 0;
		internal static int Ipv4Offset = 0;
		internal static int Ipv6Offset = 0;
		/// <summary>
		/// 28 bytes, enough for either form.
		/// </summary>
		internal static int StructSize = Ipv6Address.StructSize;
	}

	/// <summary>
	/// An endpoint record: an embedded socket address, a 4-byte port, a 32-byte host name area with
	/// its length, and reserved fields.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	internal sealed class NativeEndpoint
		: NativeStruct {
		protected override int Size { get { return StructSize; } }

		[System.Runtime.CompilerServices.SpecialName]
		internal NativeSocketAddress GetAddress() { return new NativeSocketAddress(ReadStruct(AddressOffset, NativeSocketAddress.StructSize)); }
		[System.Runtime.CompilerServices.SpecialName]
		internal void SetAddress(System.Net.IPAddress address) { GetAddress().SetAddress(address); }
		/// <summary>
		/// Writes a 4-byte port at PortOffset; the 2-byte port slot inside the embedded socket
		/// address is not touched.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal void SetPort(int port) { WriteInt32(PortOffset, port); }
		/// <summary>
		/// The number of bytes read is the value stored in the length field, read through
		/// GetHostNameLength.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		internal byte[] GetHostName() { return ReadBString(HostNameOffset, GetHostNameLength()); }
		[System.Runtime.CompilerServices.SpecialName]
		internal int GetHostNameLength() { return ReadInt32(HostNameLengthOffset); }


		public NativeEndpoint() {}
		/// <summary>
		/// Address 0, Port 28, HostName 40, HostNameLength 72 and StructSize 86; the 2-byte
		/// Reserved3 slot leaves the total off a 4-byte multiple.
		/// </summary>
		internal static int AddressOffset = 0;
		internal static int PortOffset = AddressOffset + NativeSocketAddress.StructSize;
		internal static int Reserved1Offset = PortOffset + 4;
		internal static int HostNameOffset = Reserved1Offset + 8;
		internal static int HostNameLengthOffset = HostNameOffset + 32;
		internal static int Reserved2Offset = HostNameLengthOffset + 4;
		internal static int Reserved3Offset = Reserved2Offset + 4;
		internal static int Reserved4Offset = Reserved3Offset + 2;
		internal static int StructSize = Reserved4Offset + 4;
	}
}
