/*
 * Declares five notification methods: for certificate chain entries, certificate list entries,
 * keys, errors and stores. Each method receives its item as separate values, such as issuer and
 * subject names and a fingerprint.
 */
namespace App.CertificateSelection
{
    interface ICertificateEvents
    {
       void FireCertChain(byte[] receipt, string issuerRDN, string subjectRDN, string fingerprint, int errorCode, int errorDepth);

       void FireCertList(byte[] receipt, string issuerRDN, string subjectRDN, string fingerprint, bool hardwareBacked);

       void FireKeyList(string keyFile, int prikeyLocation, string keyName, int keyByte);

       void FireError(int errorCode, string errorMessage);

       void FireStoreList(string keyStore);
    }
}
