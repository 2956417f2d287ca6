/*
 * Lays out structs whose marshaled sizes BTJ.t uses; BTx's m marshals inline as exactly 16 bytes,
 * so BTx takes 19 bytes.
 */
using System.Runtime.InteropServices;namespace eo160p{internal struct BTx{public byte B;
public byte f;
public byte A;
[MarshalAs(UnmanagedType.ByValArray,SizeConst=16)]
public byte[] m;}internal struct BTB{public short P;public ushort a;public ushort C;
}internal struct BTr{public ushort L;public ushort M;public ushort a;
}internal struct BTM{public short g;
public ushort K;public ushort a;public ushort o;
public ushort P;public ushort S;
public uint N;}}
