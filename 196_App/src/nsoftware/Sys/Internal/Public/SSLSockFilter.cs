/*
 * Static facade over SslNativeMethods covering handshake, alerts, encryption, decryption and
 * certificate-chain policy checks. It holds no fields, so the caller keeps the credentials and
 * context handles, the input buffer and its indexes, and passes them on each call. Two indexes
 * into InBuffer, one for encrypted data and one for free space, are passed to LocateData,
 * SaveExtra, GetSecurityContext and DecryptData. Only the ref parameters send updated indexes back
 * to the caller.
 */
using System;
using nsoftware.Sys.Internal;
using App.Networking;

namespace nsoftware.Sys.Internal.Public{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class SSLSockFilter{
        /// <summary>
        /// SecurityContext is by ref, so any change the native call makes reaches the caller; the
        /// int result is returned as is.
        /// </summary>
        public static int ApplyControlToken(ref SecBuffer OutBuffers, ref SecHandle SecurityContext){
            return SslNativeMethods.ApplyControlToken(ref OutBuffers, ref SecurityContext);
        }

        /// <summary>
        /// serverSide, isFatal and alertNumber are forwarded unchanged, and the output comes back
        /// through OutBuffers by ref.
        /// </summary>
        public static int BuildAlertMessage(ref SecBuffer OutBuffers, SecHandle credentials, SecHandle SecurityContext, uint dwSSPIFlags, bool serverSide, bool isFatal, uint alertNumber){ 
            return SslNativeMethods.BuildAlertMessage(ref OutBuffers, credentials, SecurityContext, dwSSPIFlags, serverSide, isFatal, alertNumber);
        }

        /// <summary>
        /// OutBuffer is forwarded along with the header, trailer and payload sizes. The
        /// stream-sizes overload of QueryContextAttributes is the member here that yields a
        /// SecPkgContext_StreamSizes.
        /// </summary>
        public static int Encrypt(byte[] OutBuffer, int HeaderSize, int TrailerSize, int toSend, SecHandle SecurityContext){
            return SslNativeMethods.Encrypt(OutBuffer, HeaderSize, TrailerSize, toSend, SecurityContext);
        }

        /// <summary>
        /// inBuffer and inBufferType are forwarded as given. The output flags, expiry, context and
        /// output buffer all come back through ref parameters.
        /// </summary>
        public static int InitalizeSecurityContext(SecHandle credentials, string hostName, uint dwSSPIFlags, ref uint dwSSPIOutFlags, ref ulong tsExpiry, ref SecHandle SecurityContext, byte [] inBuffer, uint inBufferType, ref SecBuffer OutBuffers) {
            return SslNativeMethods.InitializeSecurityContext(credentials, hostName, dwSSPIFlags, ref dwSSPIOutFlags, ref tsExpiry, ref SecurityContext, inBuffer, inBufferType, ref OutBuffers);
        }

        public static IntPtr GetPVBuffer(SecBuffer buff){ 
            return SslNativeMethods.GetPVBuffer(buff);
        }

        public static void FreeContextBuffer(SecBuffer buff){
            SslNativeMethods.FreeContextBuffer(buff);
        }

        public static byte[] GetBuffer(SecBuffer outBuffers){ 
            return SslNativeMethods.GetBuffer(outBuffers);
        }

        /// <summary>
        /// Both indexes are taken by value here, unlike in LocateData and SaveExtra, so any index
        /// change made by this call does not reach the caller.
        /// </summary>
        public static int GetSecurityContext(byte[] InBuffer, SecBuffer[] Buffers, uint dwSSPIFlags, SecHandle credentials, bool serverSide, int InBufferFreeIndex, int InBufferEncryptedIndex, ref SecBuffer OutBuffers, ref SecHandle SecurityContext, ref uint dwSSPIOutFlags, ref ulong tsExpiry){
            return SslNativeMethods.GetSecurityContext(InBuffer, Buffers, dwSSPIFlags, credentials, serverSide, InBufferFreeIndex, InBufferEncryptedIndex, ref OutBuffers, ref SecurityContext, ref dwSSPIOutFlags, ref tsExpiry);
        }

        /// <summary>
        /// InBufferFreeIndex is by ref, so the position the native call computes reaches the
        /// caller.
        /// </summary>
        public static void SaveExtra(byte[] InBuffer, SecBuffer[] Buffers, ref int InBufferFreeIndex){
            SslNativeMethods.SaveExtra(InBuffer, Buffers, ref InBufferFreeIndex);
        }

        public static int QueryContextAttributes(SecHandle SecurityContext, ref SecPkgContext_ConnectionInfo conInfo){
            return SslNativeMethods.QueryContextAttributes(SecurityContext, ref conInfo);
        }

        public static int QueryContextAttributes(SecHandle SecurityContext, ref SecPkgContext_StreamSizes streamSizes){
            return SslNativeMethods.QueryContextAttributes(SecurityContext, ref streamSizes);
        }

        /// <summary>
        /// This overload, chosen by the ref IntPtr parameter, returns a pointer through cert.
        /// </summary>
        public static int QueryContextAttributes(SecHandle SecurityContext, ref IntPtr cert){
            return SslNativeMethods.QueryContextAttributes(SecurityContext, ref cert);
        }

        /// <summary>
        /// The result is the native bool, and PolicyStatus comes back by ref.
        /// </summary>
        public static bool VerifyCertificateChainPolicy(string principal, IntPtr pChainContext, uint dwAuthType, int sslSecurityFlags, ref CERT_CHAIN_POLICY_STATUS PolicyStatus){
            return SslNativeMethods.VerifyCertificateChainPolicy(principal, pChainContext, dwAuthType, sslSecurityFlags, ref PolicyStatus);
        }

        /// <summary>
        /// Takes both indexes by value; LocateData is the member that returns updated indexes
        /// through ref parameters.
        /// </summary>
        public static int DecryptData(SecBuffer[] Buffers, SecHandle SecurityContext, byte[] InBuffer, int InBufferEncryptedIndex, int InBufferFreeIndex){
            return SslNativeMethods.DecryptData(Buffers, SecurityContext, InBuffer, InBufferEncryptedIndex, InBufferFreeIndex);
        }

        public static void LocateData(byte[] InBuffer, SecBuffer[] Buffers, ref int InBufferEncryptedIndex, ref int InBufferFreeIndex){
            SslNativeMethods.LocateData(InBuffer, Buffers, ref InBufferEncryptedIndex, ref InBufferFreeIndex);
        }
    }
}
