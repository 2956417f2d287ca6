/*
 * Static facade over CertManagerNativeMethods for building, signing and exporting certificates and
 * requests, and for walking certificate chains. It holds no fields. Each member forwards its
 * arguments, and a few overloads supply fixed defaults such as chain flags of 0 or null extension
 * data. Chain pointers pass through it in steps: a context from GetChainContext, then chains from
 * GetChain and GetNextChain, then elements from GetChainElem and GetNextChainElem, and finally a
 * certificate from GetCertContext.
 */
using System;
using App.Networking;
namespace nsoftware.Sys.Internal.Public{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class CertMgrLib {

        
        /// <summary>
        /// certInfo is by ref, so any change the native call makes lands in the caller's structure.
        /// </summary>
        public static void SetCertInfoSignatureAlg(byte[] szOID, ref CERT_INFO certInfo){
            CertManagerNativeMethods.SetCertInfoSignatureAlg(szOID, ref certInfo);
        }
        


        /// <summary>
        /// certPubKeyInfo is by ref, so the exported key info is written into the caller's
        /// structure; cbPKInfo is forwarded unchanged.
        /// </summary>
        public static void CryptExportPublicKeyInfo(int cbPKInfo, IntPtr hCryptProv, int dwKeyType, ref CERT_PUBLIC_KEY_INFO certPubKeyInfo){
            CertManagerNativeMethods.CryptExportPublicKeyInfo(cbPKInfo, hCryptProv, dwKeyType, ref certPubKeyInfo);
        }


        /// <summary>
        /// Same as the overload below except that no provType is passed to the native call.
        /// </summary>
        public static void CertSetCertificateContextProperty(string container, string CSP, uint flags, int keyType, IntPtr pcc){
            CertManagerNativeMethods.CertSetCertificateContextProperty(container, CSP, flags, keyType, pcc);
        }
        public static void CertSetCertificateContextProperty(string container, string CSP, uint flags, int keyType, uint provType, IntPtr pcc){
            CertManagerNativeMethods.CertSetCertificateContextProperty(container, CSP, flags, keyType, provType, pcc);
        }

        /// <summary>
        /// dwCertLen is by ref, so the length the native call reports comes back to the caller;
        /// certBuf is handed over as is.
        /// </summary>
        public static void CryptSignAndEncodeCertificate(IntPtr provider, int keyType, CERT_INFO certInfo, CRYPT_ALGORITHM_IDENTIFIER sigAlg, byte[] certBuf, ref int dwCertLen){
            CertManagerNativeMethods.CryptSignAndEncodeCertificate(provider, keyType, certInfo, sigAlg, certBuf, ref dwCertLen);
        }

        public static CRYPT_ALGORITHM_IDENTIFIER GetSignatureAlgorithm(IntPtr pcc){
            return CertManagerNativeMethods.GetSignatureAlgorithm(pcc) ;
        }

        public static CRYPT_BLOB GetIssuerBlob(IntPtr pcc){ 
            return CertManagerNativeMethods.GetIssuerBlob(pcc);
        }

        /// <summary>
        /// Request-signing overload with no extension data: altNames and objID are both passed as
        /// null.
        /// </summary>
        public static void CryptSignAndEncodeCertificate(IntPtr provider, int keyType, byte[] szOID, CERT_REQUEST_INFO CertReqInfo, byte[] certBuf, ref int cbCSR)
        {
            CertManagerNativeMethods.CryptSignAndEncodeCertificate(provider, keyType, szOID, CertReqInfo, certBuf, null, null, ref cbCSR);
        }

        public static void CryptSignAndEncodeCertificate(IntPtr provider, int keyType, byte[] szOID, CERT_REQUEST_INFO CertReqInfo, byte[] certBuf, byte[] altNames, byte[] objID , ref int cbCSR){
            CertManagerNativeMethods.CryptSignAndEncodeCertificate(provider, keyType, szOID, CertReqInfo, certBuf, altNames, objID, ref cbCSR);
        }
        
        /// <summary>
        /// Forwards the store handle, blob, password and flags unchanged and returns the byte array
        /// the native layer produces.
        /// </summary>
        public static byte[] GetPFXExportCertStore(int pubKeyLen, IntPtr hCertStore, CRYPT_BLOB blob, String password, uint flags){
            return CertManagerNativeMethods.GetPFXExportCertStore(pubKeyLen, hCertStore, blob, password, flags);
        }

        public static CERT_REQUEST_INFO SetCSR(byte[] toBeSigned){
            return CertManagerNativeMethods.SetCSR(toBeSigned);
        }
        
        
        /// <summary>
        /// Uses chain flags of 0; call the two-argument overload to pass other flags.
        /// </summary>
        public static IntPtr GetChainContext(IntPtr pcc){
            return CertManagerNativeMethods.GetChainContext(pcc, 0);
        }
        public static IntPtr GetChainContext(IntPtr pcc, int flags){
            return CertManagerNativeMethods.GetChainContext(pcc, flags);
        }
        public static IntPtr GetChain(IntPtr pChainContext){
            return CertManagerNativeMethods.GetChain(pChainContext);
        }


        /// <summary>
        /// Count companion to GetChain and GetNextChain; GetChainElemCount plays the same part for
        /// elements.
        /// </summary>
        public static int GetChainCount(IntPtr pChainContext){
            return CertManagerNativeMethods.GetChainCount(pChainContext);
        }


        public static IntPtr GetNextChain(IntPtr chain){
            return CertManagerNativeMethods.GetNextChain(chain);
        }


        public static IntPtr GetChainElem(IntPtr pChain){
            return CertManagerNativeMethods.GetChainElem(pChain);
        }


        public static int GetChainElemCount(IntPtr pChain){
            return CertManagerNativeMethods.GetChainElemCount(pChain);
        }


        public static IntPtr GetCertContext(IntPtr pElem){
            return CertManagerNativeMethods.GetCertContext(pElem);
        }


        public static IntPtr GetNextChainElem(IntPtr elem){
            return CertManagerNativeMethods.GetNextChainElem(elem);
        }


        /// <summary>
        /// Takes a chain context pointer, the value GetChainContext returns, and returns the trust
        /// status struct by value.
        /// </summary>
        public static CERT_TRUST_STATUS GetTrustStatus(IntPtr pChainContext){
            return CertManagerNativeMethods.GetTrustStatus(pChainContext);
        }

        public static IntPtr GetCertInfo(IntPtr cert){
            return CertManagerNativeMethods.GetCertInfo(cert);
        }


    }
}
