/*
 * Static facade that forwards certificate, store, credential and CNG key calls to
 * CertificateNativeMethods and returns their results as is. It holds no fields, so nothing carries
 * over between calls. The IntPtr values returned by the store and lookup members are the inputs
 * that the certificate getters take. Most members pass their arguments straight through. A few
 * overloads instead fix a default: preferPrivateKey false, a third argument of true for PFX
 * opening, or a key length read from the data array.
 */
using System;
using System.Collections;
using nsoftware.Sys.Internal;
using App.Networking;
namespace nsoftware.Sys.Internal.Public{
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    internal sealed class CertLib {

        
        /// <summary>
        /// Passes every setting through unchanged, including the existing credentials handle, and
        /// returns whatever handle the native call produces.
        /// </summary>
        public static SecHandle AcquireCredentials(int enabledProtocols, bool clientMode, bool authenticateClients, bool useDefaultCredentials, int cipherStrength, String enabledCipherSuites, String provider, IntPtr certificate, SecHandle credentials){
            return CertificateNativeMethods.AcquireCredentials(enabledProtocols, clientMode, authenticateClients, useDefaultCredentials, cipherStrength, enabledCipherSuites, provider, certificate, credentials);
        }
        public static void AddCertificateToStore(IntPtr hCertStore, IntPtr cert, int flags){
            CertificateNativeMethods.AddCertificateToStore(hCertStore, cert, flags);
        }
        /// <summary>
        /// cert is by ref, so any pointer the native call stores in it is visible to the caller
        /// after return.
        /// </summary>
        public static void AddEncodedCertToStore(IntPtr hCertStore, byte[] certBuff, int flags, ref IntPtr cert){
            CertificateNativeMethods.AddEncodedCertToStore(hCertStore, certBuff, flags, ref cert);
        }
        public static void DeleteCertificatesFromStore(IntPtr hCertStore){
            CertificateNativeMethods.DeleteCertificatesFromStore(hCertStore);
        }
        /// <summary>
        /// Same search as the four-argument overload, with preferPrivateKey fixed to false.
        /// </summary>
        public static IntPtr FindCert(IntPtr hCertStore, String subject, byte[] encoded){
            return CertificateNativeMethods.FindCert(hCertStore, subject, encoded, false);
        }
        /// <summary>
        /// preferPrivateKey is the only difference from the shorter overload and is forwarded as
        /// given.
        /// </summary>
        public static IntPtr FindCert(IntPtr hCertStore, String subject, byte[] encoded, bool preferPrivateKey){
            return CertificateNativeMethods.FindCert(hCertStore, subject, encoded, preferPrivateKey);
        }
        public static IntPtr FindCertThumbprint(IntPtr hCertStore, byte[] thumbprint){
            return CertificateNativeMethods.FindCertThumbprint(hCertStore, thumbprint);
        }
        public static IntPtr FindCertIssuer(IntPtr hCertStore, String issuer, String serialNumber){
            return CertificateNativeMethods.FindCertIssuer(hCertStore, issuer, serialNumber);
        }
        /// <summary>
        /// Returns a non-generic ArrayList, so callers cast each element to whatever type the
        /// native layer stored.
        /// </summary>
        public static ArrayList GetChainSubjects(IntPtr storeCertificate){
            return CertificateNativeMethods.GetChainSubjects(storeCertificate);
        }
        public static byte[] GetDEREncoded(IntPtr cert){
            return CertificateNativeMethods.GetDEREncoded(cert);
        }
        public static String GetEffectiveDate(IntPtr cert){
            return CertificateNativeMethods.GetEffectiveDate(cert);
        }
        public static String GetExpirationDate(IntPtr cert){
            return CertificateNativeMethods.GetExpirationDate(cert);     
        }
        public static int GetExtensionCount(IntPtr cert){
            return CertificateNativeMethods.GetExtensionCount(cert);
        }        
        public static String GetExtensionOid(IntPtr extension){
            return CertificateNativeMethods.GetExtensionOid(extension);   
        }
        public static byte[] GetExtensionValue(IntPtr extension){
            return CertificateNativeMethods.GetExtensionValue(extension);
        }
        public static bool GetExtensionCritical(IntPtr extension){
            return CertificateNativeMethods.GetExtensionCritical(extension);
        }
        public static String GetIssuer(IntPtr cert){
            return CertificateNativeMethods.GetIssuer(cert);
        }        
        public static byte[] GetIssuerAsn(IntPtr cert){
            return CertificateNativeMethods.GetIssuerAsn(cert);
        }        
        /// <summary>
        /// Takes both the certificate and the current extension pointer. The pointer it returns is
        /// the kind of value GetExtensionOid, GetExtensionValue and GetExtensionCritical accept.
        /// </summary>
        public static IntPtr GetNextExtension(IntPtr cert, IntPtr extension){
            return CertificateNativeMethods.GetNextExtension(cert, extension);
        }
        /// <summary>
        /// Takes the key info struct by value, as GetSubjectPublicKeyInfo returns it, rather than a
        /// certificate pointer; GetPublicKeyBlob works the same way.
        /// </summary>
        public static byte[] GetParamBuff(CERT_PUBLIC_KEY_INFO spki){ 
            return CertificateNativeMethods.GetParamBuff(spki);
        }
        public static String GetPrivateKeyContainer(IntPtr storeCertificate){
            return CertificateNativeMethods.GetPrivateKeyContainer(storeCertificate);
        }
        public static int GetPublicKeyLength(IntPtr cert){            
            return CertificateNativeMethods.GetPublicKeyLength(cert);
        }
        public static String GetPublicKeyAlgorithm(IntPtr cert){
            return CertificateNativeMethods.GetPublicKeyAlgorithm(cert);
        }
        public static byte[] GetPublicKeyBlob(CERT_PUBLIC_KEY_INFO spki){
            return CertificateNativeMethods.GetPublicKeyBlob(spki);
        }
        public static String GetSignatureAlgorithm(IntPtr cert){
            return CertificateNativeMethods.GetSignatureAlgorithm(cert);
        }
        public static String GetSerialNumber(IntPtr cert){
            return CertificateNativeMethods.GetSerialNumber(cert);
        }
        public static String GetSubject(IntPtr cert){
            return CertificateNativeMethods.GetSubject(cert);
        }
        public static byte[] GetSubjectAsn(IntPtr cert){
            return CertificateNativeMethods.GetSubjectAsn(cert);
        }
        public static CERT_PUBLIC_KEY_INFO GetSubjectPublicKeyInfo(IntPtr cert){
            return CertificateNativeMethods.GetSubjectPublicKeyInfo(cert);
        }
        public static String GetVersion(IntPtr cert){
            return CertificateNativeMethods.GetVersion(cert);
        }
        /// <summary>
        /// The four OpenPFXStore overloads differ only in how import options are given: a bool, raw
        /// flags, a prebuilt CRYPT_BLOB, or nothing at all.
        /// </summary>
        public static IntPtr OpenPFXStore(byte[] pfxStore, String password, bool persistPFXKey){
            return CertificateNativeMethods.OpenPFXStore(pfxStore, password, persistPFXKey);
        }
        public static IntPtr OpenPFXStore(byte[] pfxStore, String password, uint pfxImportFlags){
            return CertificateNativeMethods.OpenPFXStore(pfxStore, password, pfxImportFlags);
        }
        public static IntPtr OpenPFXStore(CRYPT_BLOB pfxBlob, String password){
            return CertificateNativeMethods.OpenPFXStore(pfxBlob, password);
        }
        /// <summary>
        /// Passes the literal true as the third argument, which can only bind to the bool overload.
        /// This call therefore matches OpenPFXStore(pfxBlob, password, true) on this class.
        /// </summary>
        public static IntPtr OpenPFXStore(byte[] pfxBlob, String password){
            return CertificateNativeMethods.OpenPFXStore(pfxBlob, password, true);
        }
        public static IntPtr OpenP7BCertStore(byte[] store){
            return CertificateNativeMethods.OpenP7BCertStore(store);
        }
        public static String TransAlg(String lpszAlgOid){
            return CertificateNativeMethods.TransAlg(lpszAlgOid);
        }
        public static String GetFriendlyName(IntPtr cert){
            return CertificateNativeMethods.GetFriendlyName(cert);
        }
        /// <summary>
        /// cipherID is by ref, so the translated ID comes back through it, and the bool result is
        /// the native call's own result.
        /// </summary>
        public static bool TransCipherName(String cipherSuiteName, ref uint cipherID){
            return CertificateNativeMethods.TransCipherName(cipherSuiteName, ref cipherID);
        }

        /// <summary>
        /// Reads pbData.Length before forwarding, so a null pbData throws NullReferenceException
        /// here rather than reaching the native call.
        /// </summary>
        public static void CngImportKey(String keyName, byte[] pbData, uint dwFlags, int keyType){
            CertificateNativeMethods.CngImportKey(keyName, pbData, pbData.Length, dwFlags, keyType);
        }

        public static byte[] CngExportKey(string keyName){
            return CertificateNativeMethods.CngExportKey(keyName);
        }
        
        public static void CngDeleteKey(string keyName, uint dwFlags){
            CertificateNativeMethods.CngDeleteKey(keyName, dwFlags);
        }
        
        /// <summary>
        /// The handle returned here is the provider argument that CngEnumKeys and
        /// CngCloseStorageProvider accept.
        /// </summary>
        public static IntPtr CngOpenStorageProvider(){
            return CertificateNativeMethods.CngOpenStorageProvider();
        }
        
        /// <summary>
        /// enumState is by ref, so a caller that reuses the same variable passes back whatever the
        /// native call left in it. Key name, algorithm, length and spec come back through the other
        /// ref parameters.
        /// </summary>
        public static bool CngEnumKeys(IntPtr provider, ref IntPtr enumState, uint dwFlags, ref String keyName, ref String keyAlg, ref int keyLen, ref int keySpec){
            return CertificateNativeMethods.CngEnumKeys(provider, ref enumState, dwFlags, ref keyName, ref keyAlg, ref keyLen, ref keySpec);
        }
        
        public static void CngCloseStorageProvider(IntPtr prov){
            CertificateNativeMethods.CngCloseStorageProvider(prov);
        }
        
        public static bool CngKeyExists(String keyName){
            return CertificateNativeMethods.CngKeyExists(keyName);
        }
    }
}
