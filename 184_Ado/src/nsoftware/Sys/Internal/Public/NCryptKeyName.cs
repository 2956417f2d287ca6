/*
 * Mirrors the Windows NCryptKeyName: key name and algorithm identifier as wide strings, a legacy
 * key spec, and flags.
 */
namespace nsoftware.Sys.Internal.Public {
    using System.Runtime.InteropServices;

    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct NCryptKeyName {
        
        /// <summary>
        /// LPWStr marshals the string as a pointer to null-terminated UTF-16 text.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszName;
        
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pszAlgid;
        
        public uint dwLegacyKeySpec;
        
        public uint dwFlags;
    }
}
