/*
 * Exception whose message comes from system message formatting, either for a given error code or
 * for the last error.
 */
using System;
using App.Networking;

namespace nsoftware.Sys.Internal.Public{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class CSystemException : Exception{
        public CSystemException(int errorCode):base(SystemNativeMethods.FormatMessage(errorCode)){
            this.errorCode= errorCode;
        }
        
        /// <summary>
        /// Leaves errorCode at its initial 0, so GetCode returns 0 for exceptions built this way.
        /// </summary>
        public CSystemException():base(SystemNativeMethods.FormatLastError()){}
        
        public int GetCode(){
            return errorCode;
        }
        private int errorCode= 0;
    }
}
