/*
 * Mirrors SecPkgContext_Bindings: BindingsLength bytes at Bindings, a SEC_CHANNEL_BINDINGS header
 * followed by its data.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct SecPkgContext_Bindings {
        
        public uint BindingsLength;
        
        public unsafe SEC_CHANNEL_BINDINGS* Bindings;
    }
}
