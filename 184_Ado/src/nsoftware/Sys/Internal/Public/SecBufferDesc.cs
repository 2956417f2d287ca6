/*
 * Mirrors SecBufferDesc: a version, and an array of cBuffers SecBuffer entries starting at
 * pBuffers.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct SecBufferDesc {
        
        public uint ulVersion;
        
        public uint cBuffers;
        
        public unsafe SecBuffer* pBuffers;
    }
}
