/*
 * Mirrors the Windows NCryptBufferDesc: a version, and cBuffers BCryptBuffer entries starting at
 * pBuffers.
 */
namespace nsoftware.Sys.Internal.Public {
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct NCryptBufferDesc {
        
        public uint ulVersion;
        
        public uint cBuffers;
        
        public unsafe BCryptBuffer* pBuffers;
    }
}
