/*
 * Loads certificates from a trust service status list and checks other certificates against them.
 * ImportTrustedCertificates turns a file path, an http or https URL, or inline XML into XML text.
 * ParseProviders then walks the provider, service and certificate entries, adding each certificate
 * both to its service and to the caller's flat list. ValidateCertificate uses that list: it skips
 * checks when the list is empty, rejects expired certificates and requires one trusted certificate
 * in the built X.509 chain. WriteCertificateFile separately writes certificate data to a path from
 * OdetteHelpers.CreateTempFilePath.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;

namespace Archiving {
internal sealed class TrustListImporter {
    ////////////////////////////////////////////////////////////////////////////////
    // This class represents a trusted certificates file based on a trust service status list.
    ////////////////////////////////////////////////////////////////////////////////

    ////////////////////////////////////////////////////////////////////////////////
    // Class variables
    private String xmlText;
    /// <summary>
    /// Filled by ParseProviders through AddProvider; ResetState replaces it with an empty list.
    /// </summary>
    private ObjectList providers;		// Providers

    ////////////////////////////////////////////////////////////////////////////////
    // Public constructors, properties, and methods

    ////////////////////////////////////////////////////////////////////////////////
    // This constructor creates a TrustListImporter object.
    public TrustListImporter ()
    {
        // Initialize the class variables
        ResetState();
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method resets this object to its initial state.
    public void ResetState ()
    {
        xmlText = "";
        providers = new ObjectList();
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method sets the XML text of the trusted certificates.
    public void SetXmlText (String text)
    {
        xmlText = text;
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method adds a TSP provider information to the trusted certificates.
    public void AddProvider (TrustServiceProvider provider)
    {
        providers.Add(provider);
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method collects the certificates from the trusted certificates.
    public void ParseProviders (ObjectList certificates)
    {
        // A fresh parser is created on each call and loaded with xmlText, so parsing uses whatever
        // SetXmlText last stored.
        FeedParser xpath = new FeedParser(null, new Object());
        xpath.Ys(true);
        xpath.dRT(xmlText);
        String basePath = "/TrustServiceStatusList/TrustServiceProviderList/";
        xpath.YX(basePath);

        // Positions are 1-based and written in brackets after the path, so the second provider is
        // read under /TrustServiceStatusList/TrustServiceProviderList/[2]/. Each count is kept in
        // a local before the nested YX calls run, so those calls cannot change an outer loop's
        // bound.
        Int32 providerCount = xpath.bq();
        for (Int32 providerIndex = 1; providerIndex <= providerCount; providerIndex++) {
            String providerPath = basePath + "[" + providerIndex + "]/";

            TrustServiceProvider provider = new TrustServiceProvider();
            provider.SetProviderName(xpath.YK(providerPath + "TSPInformation/TSPName/Name").vs());
            provider.SetTradeName(xpath.YK(providerPath + "TSPInformation/TSPTradeName/Name").vs());
            provider.SetUri(xpath.YK(providerPath + "TSPInformation/TSPAddress/ElectronicAddress/URI").vs());

            String servicePath = providerPath + "TSPServices/";
            xpath.YX(servicePath);

            Int32 serviceCount = xpath.bq();
            for (Int32 serviceIndex = 1; serviceIndex <= serviceCount; serviceIndex++) {
                String serviceEntryPath = servicePath + "[" + serviceIndex + "]/";

                TrustService service = new TrustService();
                service.SetServiceName(xpath.YK(serviceEntryPath + "ServiceInformation/ServiceName/Name").vs());

                String certificatePath = serviceEntryPath + "ServiceInformation/ServiceDigitalIdentity/";
                xpath.YX(certificatePath);

                Int32 certificateCount = xpath.bq();
                for (Int32 certificateIndex = 1; certificateIndex <= certificateCount; certificateIndex++) {
                    String certificateEntryPath = certificatePath + "[" + certificateIndex + "]/";

                    // The X509Certificate text is wrapped in BEGIN and END CERTIFICATE lines
                    // joined by CRLF, then built into a KeyMaterial with 9, an empty string and
                    // "*".
                    String certificateText = xpath.YK(certificateEntryPath + "X509Certificate").vs();
                    certificateText = "-----BEGIN CERTIFICATE-----\r\n" + certificateText + "\r\n-----END CERTIFICATE-----";
                    KeyMaterial certificate = new KeyMaterial(9, certificateText, "", "*");
                    service.AddCertificate(certificate);
                    certificates.Add(certificate);
                }

                // A service is added only after all its certificates, and a provider only after
                // all its services.
                provider.AddService(service);
            }

            AddProvider(provider);
        }
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method verifies the specified certificate against the trusted certificates.
    public static void ValidateCertificate (KeyMaterial certificate, ObjectList trustedCertificates)
    {
        // Check parameter
        if (certificate == null) {
            // A null certificate is accepted without error.
            return;
        }

        // If no trusted certificates, then skip certificate verification.
        if (trustedCertificates.Count == 0) {
            return;
        }

        // Check the validation date
        if (certificate.dWg() != 0) {
            // Any nonzero result from dWg() is reported as error 690, before any chain is built.
            throw new EdiException(690, "The certificate is expired.");
        }

        // Verify the certificate path for the certificate
        VerifyCertificatePath(certificate, trustedCertificates);
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method imports the trusted certificates from a file, a URL or XML text.
    public static void ImportTrustedCertificates (String source, ObjectList certificates, String charset, int timeout)
    {
        // Check parameter
        if (source == null || source.Trim().Length == 0) {
            // Null, empty or whitespace-only sources import nothing and leave the list unchanged.
            return;
        }
        if (charset == null || charset.Trim().Length == 0) {
            // A blank charset falls back to ISO-8859-1 for both file reading and downloading.
            charset = "ISO-8859-1";
        }

        try {
            // Check if the source is an existing file
            if (new FileHelper(source).G()) {
                source = ReadFileText(source, charset);
            } else {
                if (IsFileName(source)) {
                    throw new EdiException(303, "Could not find file '" + source + "'.");
                }
            }

            // Check if the data is empty
            if (ByteConverter.wM(source)) {
                throw new EdiException(0, "The trusted certificates data is empty.");
            }

            // Check if the source is URL
            String prefix = ByteConverter.Nd(source, 0, 10).ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (prefix.StartsWith("http://", System.StringComparison.Ordinal) || prefix.StartsWith("https://", System.StringComparison.Ordinal)) {
                source = DownloadText(source, charset, timeout);
            }

            TrustListImporter importer = new TrustListImporter();
            importer.SetXmlText(source);
            importer.ParseProviders(certificates);
        } catch (Exception ex) {
            // Every failure in the block, including the 303 and 0 errors raised above, is rethrown
            // as error 691.
            throw new EdiException(ex, 691, "Failed to import trusted certificates : " + EdiException.j(ex));
        }
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method saves the specified certificate into a temporary file and returns its name.
    public static String WriteCertificateFile (String certificateData, int storeType, String subject, String directory, Object lockObject)
    {
        // Create a certificate holder for the specified certificate
        if (subject == null || subject.Trim().Length == 0) {
            subject = "*";
        }
        KeyMaterial certificate = new KeyMaterial(storeType, certificateData, "", subject);

        // Get the certificate data from the certificate
        Byte[] data = certificate.ddY();

        // Get the file name
        String fileName = "";
        // Only store type 8 passes certificateData as CreateTempFilePath's fileName. Other types
        // pass an empty name, which makes CreateTempFilePath append Tab.H().
        if (storeType == 8) {
            fileName = OdetteHelpers.CreateTempFilePath(directory, certificateData, lockObject);
        } else {
            fileName = OdetteHelpers.CreateTempFilePath(directory, "", lockObject);
        }

        // Save the certificate data into the file.
        NativeStream stream = null;
        // The written bytes come from ddY() on the new KeyMaterial, not from certificateData
        // directly. An IOException while writing is wrapped in EdiException, while one raised on
        // close is ignored.
        try {
            stream = new EdiWriter(fileName);
            stream.dgJ(data);
            stream.ddd();
        } catch (IOException ex) {
            throw new EdiException(ex);
        } finally {
            if (stream != null) {
                try {
                    stream.ddm();
                } catch (IOException) {
                }
            }
        }

        return fileName;
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method reads the data from the file and converts them to the string.
    private static String ReadFileText (String path, String charset)
    {
        ContentReader reader = null;
        try {
            FileHelper file = new FileHelper(path);

            reader = new ContentReader(path);

            // The buffer is sized from file.I() cast to int and decoded whole;
            // Encoding.GetEncoding throws for an unknown charset name.
            Byte[] buffer = new Byte[(int)file.I()];
            reader.dgC(buffer);
            return Encoding.GetEncoding(charset).GetString(buffer, 0, buffer.Length);
        } finally {
            // A close failure is swallowed so it cannot replace an exception already thrown by
            // reading or decoding.
            if (reader != null) {
                try {
                    reader.ddm();
                } catch (IOException) {
                }
            }
        }
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method downloads from the URL and converts them to the string.
    private static String DownloadText (String url, String charset, int timeout)
    {
        EngineInfoProvider client = new EngineInfoProvider(null, new Object());
        client.Ou(timeout);
        client.r(url);

        Byte[] data = client.RU();

        // All bytes from RU() are decoded with the caller's charset, which is ISO-8859-1 when none
        // was given.
        String text = Encoding.GetEncoding(charset).GetString(data, 0, data.Length);
        return text;
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method checks whether the specified text looks like a file name.
    private static Boolean IsFileName (String text)
    {
        // Text over 256 characters is never a file name, and neither is text holding a URL scheme
        // or any of * ? " < > |. For example, "certs/tsl.xml" counts as a file name, while inline
        // XML fails on '<'.
        if (text.Length > 256) {
            return false;
        }

        String[] markers = {
			"http://", "https://", "*", "?", "\"", "<", ">", "|"
		};

        for (int i = 0; i < markers.Length; i++) {
            if (text.Contains(markers[i])) {
                return false;
            }
        }
        return true;
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method verifies the certificate path for the specified certificate.
    private static void VerifyCertificatePath (KeyMaterial certificate, ObjectList trustedCertificates)
    {
        try {
            // Generate the target X.509 certificate
            X509Certificate2 target = ToX509Certificate(certificate);

            // Create a certificate chain engine.
            X509Chain chain = new X509Chain(false);

            // Set the extra certificate stores
            ObjectList issuers = new ObjectList();
            // Each trusted certificate goes into the chain's extra store, and its thumbprint is
            // kept for the check after Build.
            for (int i = 0; i < trustedCertificates.Count; i++) {
                X509Certificate2 trusted = ToX509Certificate((KeyMaterial)trustedCertificates.ItemAt(i));
                chain.ChainPolicy.ExtraStore.Add(trusted);
                issuers.Add(trusted.Thumbprint);
            }

            // Build a certificate chain from the certificate to the root
            chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
            // Together with the Online mode set above, revocation is checked only for the end
            // certificate, and an unknown revocation status on it is ignored.
            chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EndCertificateOnly;
            // AllowUnknownCertificateAuthority lets Build succeed with a root outside the system
            // store, so trust rests on the thumbprint check below.
            chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority | X509VerificationFlags.IgnoreEndRevocationUnknown;

            if (!chain.Build(target)) {
                throw new EdiException(690, "Failed to build certificate chain.");
            }

            // Check if the certificate chain contains one of the trusted certificates
            if (chain.ChainElements.Count > 0) {
                // root only feeds the error message. A trusted thumbprint at any position passes,
                // so in a chain leaf, intermediate, root with only the intermediate trusted, the
                // check still succeeds.
                X509Certificate2 root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
                Boolean found = false;
                for (int i = 0; i < issuers.Count; i++) {
                    String issuer = (String)issuers.ItemAt(i);
                    if (ChainContains(chain, issuer)) {
                        found = true;
                        break;
                    }
                }
                if (!found) {
                    throw new EdiException(690, "Certificate chain verification failed. The root certificate is not trusted: \"" + root.Issuer + "\"");
                }
            }
        } catch (Exception ex) {
            // Every exception, including the 690 errors above, becomes a new error 690 carrying
            // only the message text.
            throw new EdiException(690, ex.Message);
        }
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method checks whether the chain contains a certificate with the specified thumbprint.
    private static Boolean ChainContains (X509Chain chain, String thumbprint)
    {
        foreach (X509ChainElement element in chain.ChainElements) {
            // Thumbprints are compared as ordinal text ignoring case.
            if (String.Equals(element.Certificate.Thumbprint, thumbprint, StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
        }
        return false;
    }

    ////////////////////////////////////////////////////////////////////////////////
    // This method converts the holder to the X.509 certificate.
    private static X509Certificate2 ToX509Certificate (KeyMaterial certificate)
    {
        // A native context from dig() is used when it is nonzero; any exception from dig() is
        // ignored and the raw data path is taken instead.
        IntPtr pCertContext = IntPtr.Zero;
        try {
            pCertContext = certificate.dig();
        } catch (Exception) {
        }

        if (pCertContext != IntPtr.Zero) {
            return new X509Certificate2(pCertContext);
        }

        Byte[] data = certificate.ddS();
        Int32 type = certificate.ddN();
        String password = certificate.ddB();

        // For types 2, 11, 6, 8 and 13 the data first goes through ByteConverter.sI; other types
        // pass the bytes directly, both with the stored password.
        if (type == 2 || type == 11 || type == 6 || type == 8 || type == 13) {
            return new X509Certificate2(ByteConverter.sI(data), password);
        } else {
            return new X509Certificate2(data, password);
        }
    }
}
} // namespace Archiving
