namespace rxo220u
{
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct WuV
    {
        public uint x;
        public sbyte** V;
    }
}
