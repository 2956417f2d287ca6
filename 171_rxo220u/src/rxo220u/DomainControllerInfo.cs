/*
 * Six wide-string fields, two uints and a Guid. The string fields make the type non-blittable, so
 * it is filled by marshaling copies rather than by pointer access, and unsafe code cannot take its
 * address.
 */
namespace rxo220u
{
    using System;
    using System.Runtime.InteropServices;

    internal struct DomainControllerInfo
    {
        /// <summary>
        /// LPWStr marshaling turns each null-terminated UTF-16 native pointer into a managed
        /// string, and a null pointer into null.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string t;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string x;
        public uint n;
        /// <summary>
        /// The 16-byte Guid aligns to 4, so on 64-bit it sits at offset 20 and P lands at 40.
        /// </summary>
        public Guid j;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string P;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string F;
        public uint w;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string R;

        [MarshalAs(UnmanagedType.LPWStr)]
        public string k;
    }
}
