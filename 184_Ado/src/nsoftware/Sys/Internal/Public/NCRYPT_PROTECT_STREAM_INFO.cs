/*
 * Mirrors the Windows CNG NCRYPT_PROTECT_STREAM_INFO: a stream output callback and the context
 * pointer passed back to it.
 */
namespace nsoftware.Sys.Internal.Public {
    using System;

    
    
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal struct NCRYPT_PROTECT_STREAM_INFO {
        
        /// <summary>
        /// The delegate must stay referenced while native code may still call it, or the garbage
        /// collector can reclaim it.
        /// </summary>
        public WinSSL.PFNCryptStreamOutputCallbackDelegate pfnStreamOutput;
        
        public IntPtr pvCallbackCtxt;
    }
}
