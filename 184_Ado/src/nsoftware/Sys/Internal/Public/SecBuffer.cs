/*
 * Mirrors the SSPI SecBuffer: cbBuffer bytes of kind BufferType at pvBuffer, which must stay
 * pinned while native code uses it.
 */
namespace nsoftware.Sys.Internal.Public {

    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct SecBuffer {
        
        public int cbBuffer;
        
        public uint BufferType;
        
        public unsafe byte* pvBuffer;
    }
}
