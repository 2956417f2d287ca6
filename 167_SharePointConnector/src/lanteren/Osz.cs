/*
 * Wraps a Windows certificate store and one selected certificate inside it, handling store types
 * below 6 through native store and key calls and passing types 6 and above to the OiO base class.
 * Callers open a store with ug or Y, which records cpo, S and cpn. They then select a certificate
 * with gC or Qe, which sets certContext. Most other members then read from, export or delete that
 * selected certificate. New certificates can be created self-signed or signed by an issuer, and
 * certificates can be imported from a PFX store. The native store handle i and certContext are
 * owned by this object and released together in tN, which Y also calls before it opens a new
 * store.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.UI.WebControls;
using EvdeFenProcedureProviderModel;
using EvdeFenProcedureProviderModel.Exceptions;
using EvdeFenProcedureProviderModel.Interfaces;
using EvdeFenProcedureProviderModel.Schemas;
using nsoftware.Sys.Internal.Public;
using rom4f9;
using rsoa;
using lanteren;
using System.Security.Cryptography;
namespace lanteren {
  /// <summary>
  /// Every override checks cpo first, so the native paths below run only while the store type is
  /// below 6.
  /// </summary>
  internal sealed class Osz: OiO, Oin {
    /// <summary>
    /// Native handle of the open store. It stays zero when no store bytes were given, and G and X
    /// treat that case specially.
    /// </summary>
    protected IntPtr i = System.IntPtr.Zero;
    /// <summary>
    /// When true, tN deletes every certificate from store i before closing it. Y and
    /// ImportPrivateKey set it after opening a PFX store, and QA clears it on its temporary source
    /// store.
    /// </summary>
    public bool crr = false;
    /// <summary>
    /// The selected certificate, held as a context this object owns. tZ and tN free it, and tN
    /// clears it.
    /// </summary>
    private IntPtr certContext = System.IntPtr.Zero;
    internal String R="";
    private nRT entries=new nRT();
    /// <summary>
    /// Set only by Q. SignCertificate uses its o() result as the signing store instead of this one.
    /// </summary>
    private OOu issuerCertificate=null;
    /// <summary>
    /// Passed unchanged to CertLib.OpenPFXStore whenever Y opens a PFX store.
    /// </summary>
    private bool pfxFlag=true;
    public Osz() : base()
    {
    }
    /// <summary>
    /// On disposal, the native store and certificate are released before the base class disposes
    /// its own state.
    /// </summary>
    public override void xy(bool disposing)
    {
      if (disposing) {
        tN();
      }
      base.xy(disposing);
    }
    public int j()
    {
      return cpo;
    }
    /// <summary>
    /// Store types 6 and above defer to the base class. Below 6 this returns -1 when a certificate
    /// is selected and 0 when none is.
    /// </summary>
    public override int tf()
    {
      if (cpo >= 6) {
        return base.tf();
      }
      return certContext != IntPtr.Zero ? -1 : 0;
    }
    /// <summary>
    /// The name argument is not used: the chain is always built for the certificate returned by
    /// ty().
    /// </summary>
    public override OOu[] ty(string name)
    {
      ArrayList certificates = new ArrayList();
      // If no certificate is selected, the method returns an empty array.
      IntPtr cert = ty();
      if (cert != IntPtr.Zero) {
        IntPtr chainContext = IntPtr.Zero;
        try {
          // A native failure while building the chain is rethrown as OnP code 274.
          chainContext = CertMgrLib.GetChainContext(cert);
        } catch (NSSystemException ex) {
          throw new OnP(ex, 274, ex.Message);
        }
        try {
          IntPtr simpleChain = CertMgrLib.GetChain(chainContext);
          int chainCount = CertMgrLib.GetChainCount(chainContext);
          // Walks every simple chain and each element in it, and stops an inner walk early at the
          // first element without a certificate context.
          for (int chainIndex = 0; chainIndex < chainCount; chainIndex++) {
            IntPtr element = CertMgrLib.GetChainElem(simpleChain);
            int elementCount = CertMgrLib.GetChainElemCount(simpleChain);
            for (int elementIndex = 0; elementIndex < elementCount && CertMgrLib.GetCertContext(element) != IntPtr.Zero; elementIndex++) {
              IntPtr elementCert = CertMgrLib.GetCertContext(element);
              // Each chain element is copied out through ReadCertificate, so the native chain can
              // be freed afterwards.
              OOu certificate = new OOu(ReadCertificate(elementCert));
              certificates.Add(certificate);
              element = CertMgrLib.GetNextChainElem(element);
            }
            simpleChain = CertMgrLib.GetNextChain(simpleChain);
          }
        } finally {
          // The chain context is freed even when reading an element throws.
          if (chainContext != IntPtr.Zero) {
            WinSSL.CertFreeCertificateChain(chainContext);
          }
        }
      }
      return (OOu[])certificates.ToArray(typeof(OOu));
    }
    public override void ug(int storeType, byte[] store, string password)
    {
      if (storeType >= 6) {
        base.ug(storeType, store, password);
      } else {
        Y(storeType, store, password, false);
      }
    }
    /// <summary>
    /// Opens the native store described by storeType. Types 0 and 1 are opened from store bytes,
    /// and types 2 and 3 are opened as PFX. Any other type below 6 opens nothing but is still
    /// recorded.
    /// </summary>
    internal void Y(int storeType, byte[] store, string password, bool readOnly)
    {
      // Releases any store and certificate already held, so reopening does not leak handles.
      tN();
      if (storeType == 4 || storeType == 5) {
        string message = "Functionality not available: cannot open certificate store type \"" + storeType + "\" in Windows.";
        throw new OnP(702, message);
      }
      // With null store bytes nothing is opened and i stays zero, but cpo, S and cpn are still
      // recorded below.
      if (store != null) {
        switch (storeType) {
          case 0:
          case 1:
            int flags = 0;
            // Type 0 adds bit 65536 and type 1 adds 131072. The read-only bit 32768 and bit 16384
            // are added on top.
            if (storeType == 0) {
              flags |= 65536;
            } else {
              flags |= 131072;
            }
            if (readOnly) {
              flags |= 32768;
            }
            flags |= 16384;
            i = OWT.T(flags, Ong.HB(store));
            break;
          case 2:
          case 3:
            OperatingSystem os = Environment.OSVersion;
            // PFX stores are refused on Windows CE when the OS version is below 5.
            if (os.Platform == PlatformID.WinCE && os.Version.Major < 5) {
              string message = "Functionality not available: PFX stores are not supported on Windows CE before version 5.0.";
              throw new OnP(702, message);
            }
            byte[] pfx = store;
            // Type 2 bytes first pass through Ong.HB and OOz.L, while type 3 bytes are used as
            // given.
            if (storeType == 2) {
              pfx = OOz.L(Ong.HB(store));
            }
            // Bytes that fail the Ong.Hp check are converted by Ong.V before being opened.
            if (!Ong.Hp(pfx)) {
              pfx = Ong.V(1, pfx);
            }
            try {
              i = CertLib.OpenPFXStore(pfx, password, pfxFlag);
            } catch (NSSystemException ex) {
              throw new OnP(ex, 271, ex.Message);
            }
            // PFX stores are marked so that tN deletes their certificates before closing them.
            crr = true;
            break;
          default:
            break;
        }
      }
      // These fields are only set once the store has opened, so a failed open leaves them
      // untouched.
      cpo = storeType;
      S = store;
      cpn = password;
    }
    public override OiK gC(string subject, byte[] certData)
    {
      return this.Qe("", "", subject, certData);
    }
    public override OiK gC(string issuer, string serialNumber)
    {
      return this.Qe(issuer, serialNumber, "", null);
    }
    /// <summary>
    /// Records the lookup keys in D and cpp, which later calls such as ty and SignCertificate
    /// reuse. If nothing matches, an empty OiK is returned.
    /// </summary>
    protected internal override OiK Qe(string issuer, string serialNumber, string subject, byte[] certData)
    {
      base.D = subject;
      // Copies certData through Ong.k before it is stored in cpp.
      cpp = Ong.k(certData);
      if (cpo >= 6) {
        return base.Qe(issuer, serialNumber, base.D, cpp);
      }
      // Any earlier certContext is overwritten here without being freed.
      certContext = c(issuer, serialNumber, base.D, cpp);
      return ReadCertificate(certContext);
    }
    /// <summary>
    /// Issuer plus serial number takes priority, and only when both are non-empty. Otherwise the
    /// lookup uses subject and certificate bytes.
    /// </summary>
    public IntPtr c(string issuer, string serialNumber, string subject, byte[] certData)
    {
      try {
        if (issuer.Length > 0 && serialNumber.Length > 0) {
          return CertLib.FindCertIssuer(i, issuer, serialNumber);
        }
        if (certData != null && certData.Length > 0) {
          // Certificate bytes pass through OOz.T before the search, just as d does before it
          // decodes them.
          certData = OOz.T(certData);
        }
        // The last argument is true only for the PFX store types 2 and 3.
        return CertLib.FindCert(i, subject, certData, cpo == 3 || cpo == 2);
      } catch (NSSystemException ex) {
        throw new OnP(ex, 272, ex.Message);
      }
    }
    /// <summary>
    /// Builds a certificate description from a native context. A zero handle yields an empty OiK
    /// rather than an error.
    /// </summary>
    private static OiK ReadCertificate(IntPtr cert)
    {
      OiK info = new OiK();
      if (cert == IntPtr.Zero) {
        return info;
      }
      byte[] encoded = CertLib.GetDEREncoded(cert);
      info.X(encoded);
      info.L(CertLib.GetEffectiveDate(cert));
      info.E(CertLib.GetExpirationDate(cert));
      info.h(ReadExtensions(cert));
      info.P(CertLib.GetIssuer(cert));
      info.k(CertLib.GetPublicKeyAlgorithm(cert));
      info.w(CertLib.GetPublicKeyLength(cert));
      info.n(CertLib.GetSerialNumber(cert));
      info.F(CertLib.GetSignatureAlgorithm(cert));
      info.j(CertLib.GetSubject(cert));
      // These three values come from OOz.Y applied, under the names MD5, SHA1 and SHA256, to the
      // same DER bytes read above.
      info.s(OOz.Y("MD5", encoded));
      info.LX(OOz.Y("SHA1", encoded));
      info.LL(OOz.Y("SHA256", encoded));
      info.LE(CertLib.GetVersion(cert));
      info.Ly(CertLib.GetFriendlyName(cert));
      return info;
    }
    /// <summary>
    /// Maps the key algorithm name to 1 for RSA, 2 for DSA, 3 for EC, 255 for any other name and 0
    /// when there is no name. The lookup happens when tf() reports -1, which means a
    /// certificate is held on a store type below 6, or 0 with a certificate given; otherwise
    /// tf()'s value is returned unchanged.
    /// </summary>
    private int GetKeyAlgorithm(IntPtr cert)
    {
      int algorithm = this.tf();
      if (algorithm == -1 || (algorithm == 0 && cert != IntPtr.Zero)) {
        string name = CertLib.GetPublicKeyAlgorithm(cert);
        if (name == null) {
          algorithm = 0;
        } else if (name.Equals("RSA_RSA")) {
          algorithm = 1;
        } else if (name.Equals("X957_DSA")) {
          algorithm = 2;
        } else if (name.Equals("IdEcPublicKey")) {
          algorithm = 3;
        } else {
          algorithm = 255;
        }
      }
      return algorithm;
    }
    /// <summary>
    /// Returns Onn.b when no public key can be built, for example when no certificate is found or
    /// the key algorithm is neither RSA nor DSA.
    /// </summary>
    private byte[] GetPublicKeyBytes(IntPtr cert)
    {
      byte[] result = Onn.b;
      Oym key = GetPublicKey(cert);
      if (key != null) {
        result = key.tZ();
      }
      return result;
    }
    /// <summary>
    /// RSA keys come straight from the key blob. DSA keys combine the public value from the blob
    /// with prime, subprime and generator read from the parameter buffer. Any other algorithm, EC
    /// included, returns null.
    /// </summary>
    private Oym GetPublicKey(IntPtr cert)
    {
      Oym key = null;
      if (cert != IntPtr.Zero) {
        CERT_PUBLIC_KEY_INFO keyInfo = CertLib.GetSubjectPublicKeyInfo(cert);
        int algorithm = GetKeyAlgorithm(cert);
        byte[] blob = CertLib.GetPublicKeyBlob(keyInfo);
        if (algorithm == 1) {
          key = new OLL(blob, "").X();
        } else if (algorithm == 2) {
          OOx reader = new OOx(blob);
          Osv publicValue = new Osv(1, reader.c());
          byte[] parameters = CertLib.GetParamBuff(keyInfo);
          reader = new OOx(parameters);
          // reader.d() is called before the three parameter values are read, and runs each time
          // this branch is taken.
          reader.d();
          Osv prime = new Osv(1, reader.c());
          Osv subprime = new Osv(1, reader.c());
          Osv generator = new Osv(1, reader.c());
          Oyi keySpec = new Oyx(publicValue, prime, subprime, generator);
          OyD factory = OyD.Y("DSA");
          key = factory.iJ(keySpec);
        }
      }
      return key;
    }
    /// <summary>
    /// Looks the certificate up on its own and leaves certContext unchanged. It returns the key
    /// wrapped with an RSA or DSA public key label, and unlabelled for other algorithms.
    /// </summary>
    public override string gK(string subject, byte[] certData)
    {
      if (cpo >= 6) {
        return base.gK(subject, certData);
      }
      IntPtr cert = c("", "", subject, certData);
      byte[] key = GetPublicKeyBytes(cert);
      int algorithm = GetKeyAlgorithm(cert);
      if (algorithm == 1) {
        key = Ong.KO(key, "RSA PUBLIC KEY");
      } else if (algorithm == 2) {
        key = Ong.KO(key, "DSA PUBLIC KEY");
      }
      return Ong.HE(key);
    }
    /// <summary>
    /// The extensions are walked by handing the previous extension back to GetNextExtension,
    /// starting from zero, until GetExtensionCount entries have been read.
    /// </summary>
    private static nRT ReadExtensions(IntPtr cert)
    {
      nRT extensions = new nRT();
      IntPtr extension = IntPtr.Zero;
      int count = CertLib.GetExtensionCount(cert);
      for (int index = 0; index < count; index++) {
        extension = CertLib.GetNextExtension(cert, extension);
        string oid = CertLib.GetExtensionOid(extension);
        byte[] value = CertLib.GetExtensionValue(extension);
        bool critical = CertLib.GetExtensionCritical(extension);
        extensions.Add(new OOJ(oid, value, critical));
      }
      return extensions;
    }
    /// <summary>
    /// Uses the selected certificateContext rather than the subject argument. With no exportable
    /// key, Onn.b is what gets labelled and converted.
    /// </summary>
    public override string gg(string subject, string password)
    {
      if (cpo >= 6) {
        return base.gg(subject, password);
      }
      byte[] key = Onn.b;
      Oye privateKey = this.gA(subject, password);
      if (privateKey != null) {
        key = privateKey.tZ();
      }
      int algorithm = GetKeyAlgorithm(certContext);
      if (algorithm == 1) {
        key = Ong.KO(key, "RSA PRIVATE KEY");
      } else if (algorithm == 2) {
        key = Ong.KO(key, "DSA PRIVATE KEY");
      }
      return Ong.HE(key);
    }
    /// <summary>
    /// Exports the selected certificate's private key and rebuilds it as an RSA or DSA key object.
    /// It returns null when no certificate is selected or the algorithm is neither.
    /// </summary>
    public override Oye gA(string subject, string password)
    {
      if (cpo >= 6) {
        return base.gA(subject, password);
      }
      Oye privateKey = null;
      if (certContext != IntPtr.Zero) {
        IntPtr userKey = IntPtr.Zero;
        bool callerFree = false;
        IntPtr provider = IntPtr.Zero;
        int keySpec = 0;
        int blobLength = 0;
        int algorithm = GetKeyAlgorithm(certContext);
        byte[] exportPolicy = Ong.Hx(3);
        try {
          // A failure to acquire the key throws OWW with the native error code and message.
          if (!WinSSL.CryptAcquireCertificatePrivateKey(certContext, 65537, ref provider, ref keySpec, ref callerFree)) {
            throw new OWW(RtlLib.GetLastError(), RtlLib.FormatLastError());
          }
          byte[] blob = null;
          // A keySpec of -1 sends the export through the NCrypt calls, which write into a
          // 12000-byte buffer trimmed to the exported length. Other key specs use the
          // CryptGetUserKey path.
          if (keySpec == -1) {
            WinSSL.NCryptSetProperty.Invoke(provider, "Export Policy", exportPolicy, exportPolicy.Length, 0u);
            byte[] buffer = new byte[12000];
            int exported = 0;
            WinSSL.NCryptExportKey.Invoke(provider, IntPtr.Zero, "PRIVATEBLOB", IntPtr.Zero, buffer, 12000, out exported, 0);
            blob = Ong.k(buffer, 0, exported);
          } else {
            if (!WinSSL.CryptGetUserKey.Invoke(provider, keySpec, ref userKey)) {
              throw new OWW(RtlLib.GetLastError(), RtlLib.FormatLastError());
            }
            // The first export call passes a null buffer to learn the blob length. It fails only
            // when the call fails and reports a length of 0, and the message then asks for an
            // exportable key.
            if (!WinSSL.CryptExportKey.Invoke(userKey, IntPtr.Zero, 7, 0, null, ref blobLength) && blobLength == 0) {
              string error = RtlLib.FormatLastError();
              if (error.EndsWith(Environment.NewLine)) {
                // Removes a trailing line break of two characters so the native message fits
                // inside the parentheses.
                error = error.Substring(0, error.Length - 2);
              }
              throw new OWW(RtlLib.GetLastError(), "Failed to export private key: The private key must be marked as exportable (" + error + ").");
            }
            blob = new byte[blobLength];
            if (!WinSSL.CryptExportKey.Invoke(userKey, IntPtr.Zero, 7, 0, blob, ref blobLength)) {
              throw new OWW(RtlLib.GetLastError(), RtlLib.FormatLastError());
            }
          }
          Oyi keyData = null;
          OyD factory = null;
          // The blob type tag is read from offset 8 and the bit length from offset 12. All later
          // offsets come from these two values.
          string magic = Ong.d(blob, 8, 4);
          int bitLength = BitConverter.ToInt32(blob, 12);
          int byteLength = bitLength / 8;
          if (algorithm == 1) {
            if (magic != "RSA2") {
              string message = "The certificate could not be decoded: corrupt RSA key blob.";
              throw new OnP(280, message);
            }
            // The key values in the blob are stored in reverse byte order, so each is reversed
            // before it is wrapped. For a 2048-bit key, byteLength is 256 and half is 128. The
            // modulus then starts at byte 20, prime1 at 276, prime2 at 404, exponent1 at 532,
            // exponent2 at 660, coefficient at 788, and the 256-byte private exponent at 916.
            int half = byteLength / 2;
            Osv publicExponent = new Osv(1, ReadReversed(blob, 16, 4));
            Osv modulus = new Osv(1, ReadReversed(blob, 20, half * 2));
            Osv prime1 = new Osv(1, ReadReversed(blob, 20 + half * 2, half));
            Osv prime2 = new Osv(1, ReadReversed(blob, 20 + half * 3, half));
            Osv exponent1 = new Osv(1, ReadReversed(blob, 20 + half * 4, half));
            Osv exponent2 = new Osv(1, ReadReversed(blob, 20 + half * 5, half));
            Osv coefficient = new Osv(1, ReadReversed(blob, 20 + half * 6, half));
            Osv privateExponent = new Osv(1, ReadReversed(blob, 20 + half * 7, half * 2));
            keyData = new OyA(modulus, publicExponent, privateExponent, prime1, prime2, exponent1, exponent2, coefficient);
            factory = OyD.Y("RSA");
          } else if (algorithm == 2) {
            if (magic != "DSS2") {
              string message = "The certificate could not be decoded: corrupt DSA key blob.";
              throw new OnP(280, message);
            }
            // For a 1024-bit DSA key, byteLength is 128. The prime then sits at 16, the 20-byte
            // subprime at 144, the generator at 164 and the 20-byte private value at 292.
            Osv prime = new Osv(1, ReadReversed(blob, 16, bitLength / 8));
            Osv subprime = new Osv(1, ReadReversed(blob, 16 + byteLength, 20));
            Osv generator = new Osv(1, ReadReversed(blob, 36 + byteLength, byteLength));
            Osv privateValue = new Osv(1, ReadReversed(blob, 36 + byteLength * 2, 20));
            keyData = new OyR(privateValue, prime, subprime, generator);
            factory = OyD.Y("DSA");
          }
          if (factory != null) {
            privateKey = factory.iQ(keyData);
          }
        } finally {
          // Only the CryptGetUserKey handle is destroyed here, and it is destroyed even when
          // parsing fails.
          if (userKey != IntPtr.Zero) {
            WinSSL.CryptDestroyKey.Invoke(userKey);
          }
        }
      }
      return privateKey;
    }
    /// <summary>
    /// Copies the slice through Ong.k and reverses that copy, so the blob itself is left unchanged.
    /// </summary>
    private byte[] ReadReversed(byte[] data, int offset, int length)
    {
      byte[] result = Ong.k(data, offset, length);
      Array.Reverse(result);
      return result;
    }
    /// <summary>
    /// Below type 6, this is true only when a certificate is selected and reading its property 6
    /// reports a non-zero size. tO computes its flag the same way.
    /// </summary>
    public override bool tf(string subject)
    {
      if (cpo >= 6) {
        return base.tf(subject);
      }
      if (certContext == IntPtr.Zero) {
        return false;
      }
      int size = 0;
      WinSSL.CertGetCertificateContextProperty(certContext, 6, IntPtr.Zero, ref size);
      return size > 0;
    }
    public override string tN(string subject)
    {
      if (cpo >= 6) {
        return base.tN(subject);
      }
      return CertLib.GetPrivateKeyContainer(certContext);
    }
    /// <summary>
    /// Adds an existing certificate context to store i, using the given disposition. A native
    /// failure becomes OnP code 282.
    /// </summary>
    internal void o(IntPtr cert, int disposition)
    {
      try {
        CertLib.AddCertificateToStore(i, cert, disposition);
      } catch (NSSystemException ex) {
        throw new OnP(ex, 282, ex.Message);
      }
    }
    /// <summary>
    /// Adds encoded certificate bytes to store i. The new context is returned through cert, and the
    /// caller must free it.
    /// </summary>
    internal void s(byte[] encoded, int disposition, ref IntPtr cert)
    {
      try {
        CertLib.AddEncodedCertToStore(i, encoded, disposition, ref cert);
      } catch (NSSystemException ex) {
        throw new OnP(ex, 282, ex.Message);
      }
    }
    /// <summary>
    /// Without an open store, this acts as a one-item enumeration over certContext. With previous
    /// zero it returns certContext, and once previous equals certContext it returns zero, which
    /// ends the loop in tO.
    /// </summary>
    internal IntPtr G(int encoding, int findType, System.IntPtr previous)
    {
      if (i == IntPtr.Zero) {
        return previous == certContext ? IntPtr.Zero : certContext;
      }
      return WinSSL.CertFindCertificateInStore(i, encoding, 0, findType, IntPtr.Zero, previous);
    }
    /// <summary>
    /// Deletes the selected certificate from its store and then forgets it. With nothing selected,
    /// it only clears certContext.
    /// </summary>
    public override void tv(string subject)
    {
      if (cpo >= 6) {
        base.tv(subject);
        return;
      }
      if (certContext != IntPtr.Zero) {
        if (!WinSSL.CertDeleteCertificateFromStore(certContext)) {
          string message = "Can't delete certificate.";
          throw new OnP(287, message);
        }
      }
      certContext = IntPtr.Zero;
    }
    /// <summary>
    /// Reports every certificate in the store to the listener as PEM-labelled DER. Each report
    /// includes subject, issuer, serial number and whether property 6 has a non-zero size.
    /// </summary>
    public override void tO(Osu listener)
    {
      if (cpo >= 6) {
        base.tO(listener);
        return;
      }
      ((Onn)this).L(null);
      int encoding = 65537;
      IntPtr previous = IntPtr.Zero;
      while (true) {
        this.s();
        // Each result is passed back as previous, so the search goes on from that certificate.
        IntPtr cert = G(encoding, 0, previous);
        previous = cert;
        if (cert == IntPtr.Zero) {
          break;
        }
        this.s();
        string subject = CertLib.GetSubject(cert);
        string issuer = CertLib.GetIssuer(cert);
        string serialNumber = CertLib.GetSerialNumber(cert);
        int keySize = 0;
        WinSSL.CertGetCertificateContextProperty(cert, 6, IntPtr.Zero, ref keySize);
        byte[] encoded = CertLib.GetDEREncoded(cert);
        encoded = Ong.KO(encoded, "CERTIFICATE");
        listener.q(encoded, subject, issuer, serialNumber, keySize > 0);
      }
    }
    /// <summary>
    /// Copies the selected certificate into a temporary store and exports that store as PFX bytes
    /// protected by password. The temporary store is closed even if the export fails.
    /// </summary>
    public override byte[] tp(string password)
    {
      IntPtr store = WinSSL.CertOpenStore(2, 0, IntPtr.Zero, 0, null);
      IntPtr cert = ty();
      if (cert == IntPtr.Zero) {
        throw new OnP(272, "Cannot find certificate.");
      }
      if (!WinSSL.CertAddCertificateContextToStore(store, cert, 3)) {
        throw new OnP(282, "Can't add certificate to store.");
      }
      try {
        CRYPT_BLOB blob = default(CRYPT_BLOB);
        byte[] pfx = Onn.b;
        try {
          int keyLength = CertLib.GetPublicKeyLength(cert);
          // The size argument is twice the public key length, and the export flag is 4.
          pfx = CertMgrLib.GetPFXExportCertStore(keyLength * 2, store, blob, password, 4u);
        } catch (NSSystemException ex) {
          throw new OnP(ex, 288, ex.Message);
        }
        return pfx;
      } finally {
        if (store != IntPtr.Zero) {
          WinSSL.CertCloseStore(store, 0);
        }
      }
    }
    /// <summary>
    /// Imports one certificate, matched by subject, from PFX data into this store. PFX stores
    /// (types 2 and 3) cannot be targets.
    /// </summary>
    public override void QA(string certStore, string password, string subject, int disposition)
    {
      if (cpo == 2 || cpo == 3) {
        string message = "Cannot import certificates into a PFX store.";
        throw new OnP(282, message);
      }
      Osz source = new Osz();
      IntPtr cert = IntPtr.Zero;
      try {
        source.ug(2, Ong.HV(certStore), password);
        // Cleared so that closing the temporary source store does not delete the certificates it
        // read.
        source.crr = false;
        cert = source.c("", "", subject, null);
        o(cert, disposition);
      } finally {
        if (cert != IntPtr.Zero) {
          WinSSL.CertFreeCertificateContext(cert);
        }
        source.tN();
      }
    }
    public override void J(string subject, int serialNumber, int startDays, int validDays, OOu issuer, OiK certificate, nRT extensions, string provider, int keyFlags, string algorithm)
    {
      n(subject, serialNumber, startDays, validDays, provider, keyFlags, true, algorithm);
    }
    /// <summary>
    /// Records the issuer's lookup keys in D and cpp and keeps the issuer itself. SignCertificate
    /// uses these to find the signing certificate and key.
    /// </summary>
    public override void Q(string subject, int serialNumber, int startDays, int validDays, OOu issuer, OiK certificate, nRT extensions, string provider, int keyFlags, string algorithm)
    {
      base.D = issuer.kV();
      cpp = issuer.I();
      issuerCertificate = issuer;
      n(subject, serialNumber, startDays, validDays, provider, keyFlags, false, algorithm);
    }
    /// <summary>
    /// Creates a key pair in a new container, builds and signs a certificate for it, adds it to
    /// store i and links it to the container. Only this certificate's handle and serial memory are
    /// freed at the end.
    /// </summary>
    internal void n(string subject, int serialNumber, int startDays, int validDays, string provider, int keyFlags, bool selfSigned, string algorithm)
    {
      IntPtr cert = IntPtr.Zero;
      CAPIBlob subjectName = new CAPIBlob();
      OWB keyContainer = new OWB();
      int keySpec = 1;
      CERT_INFO info = default(CERT_INFO);
      try {
        // The container name comes from the current tick count, so each call uses a new name.
        string containerName = DateTime.Now.Ticks.ToString();
        uint flags = 8u;
        // Store type 1 opens the container with flag 32 instead of 8. The same choice appears
        // below as 32 or 0 when the context property is set.
        if (j() == 1) {
          flags = 32u;
        }
        keyContainer.k(provider, containerName, flags);
        keyContainer.V(keySpec, (uint)keyFlags);
        try {
          subjectName.EncodeName(subject);
        } catch (NSSystemException ex) {
          throw new OnP(ex, 283, ex.Message);
        }
        // The signature algorithm OID comes from OOz.qv, applied to the algorithm name.
        info = CreateCertInfo(subjectName.GetBlob(), serialNumber, startDays, validDays, OOz.qv(algorithm));
        int size = 3000;
        try {
          CertMgrLib.CryptExportPublicKeyInfo(size, keyContainer.a(), keySpec, ref info.SubjectPublicKeyInfo);
        } catch (NSSystemException ex) {
          throw new OnP(ex, 283, ex.Message);
        }
        // The buffer holds 3000 bytes; size is updated to the encoded length, and the buffer is
        // trimmed to it before it is stored.
        byte[] encoded = new byte[size];
        // A self-signed certificate names itself as issuer and is signed with the new container's
        // own key.
        if (selfSigned) {
          info.Issuer = subjectName.GetBlob();
          try {
            CertMgrLib.CryptSignAndEncodeCertificate(keyContainer.a(), keySpec, info, info.SignatureAlgorithm, encoded, ref size);
          } catch (NSSystemException ex) {
            throw new OnP(ex, 283, ex.Message);
          }
          byte[] trimmed = new byte[size];
          Array.Copy(encoded, 0, trimmed, 0, size);
          encoded = trimmed;
        } else {
          // Other certificates are signed by the issuer set in Q, or by this store when no issuer
          // object was given.
          encoded = SignCertificate(info);
        }
        this.s(encoded, 3, ref cert);
        try {
          CertMgrLib.CertSetCertificateContextProperty(containerName, provider, (uint)(cpo == 1 ? 32 : 0), keySpec, cert);
        } catch (NSSystemException ex) {
          throw new OnP(ex, 282, ex.Message);
        }
      } finally {
        if (cert != IntPtr.Zero) {
          WinSSL.CertFreeCertificateContext(cert);
        }
        // The serial number buffer comes from Marshal.AllocHGlobal in CreateCertInfo, so it is
        // freed here.
        if (info.SerialNumber.pbData != IntPtr.Zero) {
          Marshal.FreeHGlobal(info.SerialNumber.pbData);
        }
      }
    }
    /// <summary>
    /// The caller receives unmanaged serial memory in info.SerialNumber.pbData and must free it.
    /// </summary>
    private CERT_INFO CreateCertInfo(CRYPT_BLOB subject, long serialNumber, int startDays, int validDays, string algorithmOid)
    {
      CERT_INFO info = default(CERT_INFO);
      // The version field is 2, which X.509 encodes as a version 3 certificate. No extensions are
      // added.
      info.dwVersion = 2u;
      info.cExtension = 0u;
      info.Subject = subject;
      if (serialNumber == 0L) {
        // A zero serial is replaced by the current tick count cut to 32 bits. It is then widened
        // back to long, so BitConverter still yields 8 little-endian bytes.
        serialNumber = (int)DateTime.Now.Ticks;
      }
      byte[] serial = BitConverter.GetBytes(serialNumber);
      info.SerialNumber.pbData = Marshal.AllocHGlobal(serial.Length);
      Marshal.Copy(serial, 0, info.SerialNumber.pbData, serial.Length);
      info.SerialNumber.cbData = serial.Length;
      byte[] oid = Ong.HC(algorithmOid + '\0');
      CertMgrLib.SetCertInfoSignatureAlg(oid, ref info);
      // Validity runs from UTC now plus startDays for validDays days. For example, startDays -1
      // and validDays 365 give a range from yesterday to 364 days ahead.
      DateTime notBefore = DateTime.UtcNow.AddDays(startDays);
      MYFILETIME fileTime = default(MYFILETIME);
      SYSTEMTIME systemTime = default(SYSTEMTIME);
      systemTime.wYear = (short)notBefore.Year;
      systemTime.wMonth = (short)notBefore.Month;
      systemTime.wDay = (short)notBefore.Day;
      systemTime.wHour = (short)notBefore.Hour;
      systemTime.wMinute = (short)notBefore.Minute;
      systemTime.wSecond = (short)notBefore.Second;
      systemTime.wMilliseconds = (short)notBefore.Millisecond;
      systemTime.wDayOfWeek = (short)notBefore.DayOfWeek;
      RtlLib.SystemTimeToFileTime(ref systemTime, ref fileTime);
      info.NotBefore = fileTime;
      DateTime notAfter = notBefore.AddDays(validDays);
      systemTime.wYear = (short)notAfter.Year;
      systemTime.wMonth = (short)notAfter.Month;
      systemTime.wDay = (short)notAfter.Day;
      systemTime.wHour = (short)notAfter.Hour;
      systemTime.wMinute = (short)notAfter.Minute;
      systemTime.wSecond = (short)notAfter.Second;
      systemTime.wMilliseconds = (short)notAfter.Millisecond;
      systemTime.wDayOfWeek = (short)notAfter.DayOfWeek;
      RtlLib.SystemTimeToFileTime(ref systemTime, ref fileTime);
      info.NotAfter = fileTime;
      return info;
    }
    /// <summary>
    /// Signs a certificate request with the issuer that SignCertificate resolves and returns the
    /// result as a PEM string.
    /// </summary>
    public override string p(byte[] request, long serialNumber, int startDays, int validDays, string hashAlgorithm)
    {
      byte[] encoded;
      // The request is first read with the NEW CERTIFICATE REQUEST label. If that throws, it is
      // read again with the CERTIFICATE REQUEST label.
      try {
        encoded = Ong.KK(request, "NEW CERTIFICATE REQUEST");
      } catch {
        encoded = Ong.KK(request, "CERTIFICATE REQUEST");
      }
      int size = 2048;
      byte[] decoded = new byte[size];
      // The decoded request must fit into 2048 bytes, or the call fails and CSystemException is
      // thrown.
      if (!WinSSL.CryptDecodeObject(65537, 4, encoded, decoded.Length, 0, decoded, ref size)) {
        throw new CSystemException();
      }
      CERT_REQUEST_INFO requestInfo = CertMgrLib.SetCSR(decoded);
      // Hash names are compared in lower case. Unknown names keep the default, which is the same
      // OID as sha1.
      string oid = "1.2.840.113549.1.1.5";
      if (hashAlgorithm.ToLower().Equals("md2")) {
        oid = "1.2.840.113549.1.1.2";
      } else if (hashAlgorithm.ToLower().Equals("md5")) {
        oid = "1.2.840.113549.1.1.4";
      } else if (hashAlgorithm.ToLower().Equals("sha1")) {
        oid = "1.2.840.113549.1.1.5";
      } else if (hashAlgorithm.ToLower().Equals("sha256")) {
        oid = "1.2.840.113549.1.1.11";
      } else if (hashAlgorithm.ToLower().Equals("sha384")) {
        oid = "1.2.840.113549.1.1.12";
      } else if (hashAlgorithm.ToLower().Equals("sha512")) {
        oid = "1.2.840.113549.1.1.13";
      }
      CERT_INFO info = CreateCertInfo(requestInfo.Subject, serialNumber, startDays, validDays, oid);
      // The subject and public key come from the request, and only the issuer and signature are
      // added here.
      info.SubjectPublicKeyInfo = requestInfo.SubjectPublicKeyInfo;
      byte[] signed = SignCertificate(info);
      byte[] pem = Ong.KO(signed, "CERTIFICATE");
      return Ong.HE(pem);
    }
    /// <summary>
    /// Looks up the issuer certificate by D and cpp in the signer store, copies its name into info
    /// and signs with its private key. The output is trimmed from a 3000-byte buffer.
    /// </summary>
    private byte[] SignCertificate(CERT_INFO info)
    {
      int size = 3000;
      byte[] buffer = new byte[size];
      // When issuerCertificate.o() is not an Osz, signer stays null and the lookup below fails
      // with OnP code 144.
      Osz signer = issuerCertificate != null ? (object)issuerCertificate.o() as Osz : this;
      IntPtr issuerCert = IntPtr.Zero;
      if (signer != null) {
        issuerCert = signer.c("", "", base.D, cpp);
      }
      if (issuerCert == IntPtr.Zero || CertMgrLib.GetCertInfo(issuerCert) == IntPtr.Zero) {
        throw new OnP(144, "Can't find Issuer certificate.");
      }
      info.Issuer = CertMgrLib.GetIssuerBlob(issuerCert);
      IntPtr provider = IntPtr.Zero;
      int keySpec = 0;
      bool callerFree = false;
      if (!WinSSL.CryptAcquireCertificatePrivateKey(issuerCert, 1, ref provider, ref keySpec, ref callerFree)) {
        string message = "Cannot acquire Issuer private key.";
        throw new OnP(286, message);
      }
      try {
        CertMgrLib.CryptSignAndEncodeCertificate(provider, keySpec, info, info.SignatureAlgorithm, buffer, ref size);
      } catch (NSSystemException ex) {
        throw new OnP(ex, 283, ex.Message);
      }
      byte[] result = new byte[size];
      Array.Copy(buffer, 0, result, 0, size);
      return result;
    }
    /// <summary>
    /// Links a certificate to an existing key container so that the key serves as its private key.
    /// keyType 2 selects key spec 2, and every other value selects 1.
    /// </summary>
    public override void QK(byte[] certificate, string containerName, string providerName, int keyType)
    {
      IntPtr cert = IntPtr.Zero;
      int keySpec = keyType == 2 ? 2 : 1;
      OWB keyContainer = new OWB();
      try {
        keyContainer.M(providerName, containerName);
        byte[] encoded = Ong.KK(certificate, "CERTIFICATE");
        // Unless Ong.HN holds for the container name, the container's public key is compared with
        // the certificate's. Only a confirmed mismatch throws, because native errors during the
        // comparison are ignored.
        if (!Ong.HN(containerName)) {
          try {
            int size = 3000;
            CERT_PUBLIC_KEY_INFO keyInfo = default(CERT_PUBLIC_KEY_INFO);
            CertMgrLib.CryptExportPublicKeyInfo(size, keyContainer.a(), keySpec, ref keyInfo);
            byte[] containerKey = CertLib.GetPublicKeyBlob(keyInfo);
            OKQ parsed = new OKQ();
            parsed.o(encoded);
            byte[] certificateKey = null;
            if (parsed.A != null) {
              certificateKey = parsed.A.T.cqg.A.G().A;
            }
            if (certificateKey != null) {
              if (!Ong.Ky(containerKey, certificateKey)) {
                throw new OnP(282, "The public key doesn't match!");
              }
            }
          } catch (NSSystemException) {
          }
        }
        this.s(encoded, 3, ref cert);
        try {
          CertMgrLib.CertSetCertificateContextProperty(containerName, providerName, 0u, keySpec, cert);
        } catch (NSSystemException ex) {
          throw new OnP(ex, 282, ex.Message);
        }
      } finally {
        if (cert != IntPtr.Zero) {
          WinSSL.CertFreeCertificateContext(cert);
        }
      }
    }
    public override Oym ge(string subject, byte[] certData)
    {
      if (cpo >= 6) {
        return base.ge(subject, certData);
      }
      return GetPublicKey(certContext);
    }
    /// <summary>
    /// Decodes certificate bytes into a new native context, which the caller owns. Empty or
    /// undecodable input throws OnP code 280.
    /// </summary>
    protected internal static IntPtr d(byte[] encoded)
    {
      if (encoded == null || encoded.Length == 0) {
        string message = "The certificate could not be decoded: certificate data is empty.";
        throw new OnP(280, message);
      }
      encoded = OOz.T(encoded);
      IntPtr cert = WinSSL.CertCreateCertificateContext(65537, encoded, encoded.Length);
      if (cert == IntPtr.Zero) {
        string message = "The certificate could not be decoded: " + NSSystem.FormatLastError();
        throw new OnP(280, message);
      }
      return cert;
    }
    /// <summary>
    /// For types 6 and above, the certificate is created lazily from the first entry in C whose
    /// OiO.o(entry.W) equals D. Below 6 this just returns certContext.
    /// </summary>
    public override IntPtr ty()
    {
      if (certContext == IntPtr.Zero && cpo >= 6) {
        Oim match = null;
        for (int index = 0; index < C.Count; index++) {
          Oim entry = (Oim)C.P(index);
          if (OiO.o(entry.W).Equals(base.D)) {
            match = entry;
            break;
          }
        }
        if (match != null) {
          certContext = d(V(match.W));
          // The decoded context is replaced through tZ by the result of X, which may first import
          // the held private key into a new PFX store.
          tZ(X(OiO.o(match.W)));
        }
      }
      return certContext;
    }
    /// <summary>
    /// Holds a duplicate of the given context and frees the one held before. Passing the handle
    /// already held does nothing, and zero simply clears the selection.
    /// </summary>
    public override void tZ(System.IntPtr cert)
    {
      if (certContext == cert) {
        return;
      }
      if (certContext != IntPtr.Zero) {
        WinSSL.CertFreeCertificateContext(certContext);
      }
      if (cert != IntPtr.Zero) {
        cert = WinSSL.CertDuplicateCertificateContext(cert);
      }
      certContext = cert;
    }
    /// <summary>
    /// Writes length bytes, padding with zeros when data holds fewer. For example, 127 bytes with
    /// length 128 gives the 127 bytes plus one 0 byte. Because the values are reversed, the padding
    /// lands on the high-order end.
    /// </summary>
    private void WritePadded(Onu writer, byte[] data, int offset, int length)
    {
      int padding = 0;
      if (data.Length - offset < length) {
        padding = length - (data.Length - offset);
        length -= padding;
      }
      writer.k(data, offset, length);
      for (int index = 0; index < padding; index++) {
        writer.z(0);
      }
    }
    /// <summary>
    /// Turns the key object v into a native key blob and imports it into a temporary container tied
    /// to certContext. It then exports certificate and key as a PFX and reopens that PFX as store
    /// i.
    /// </summary>
    private void ImportPrivateKey()
    {
      OWB keyContainer = new OWB();
      OWB keyCleanup = new OWB();
      IntPtr store = IntPtr.Zero;
      CAPIBlob pfxBuffer = new CAPIBlob();
      uint flags = 0u;
      int keySpec = 1;
      Version osVersion = Environment.OSVersion.Version;
      // On OS version 5.0 the container is opened with flag 32 from the start. Elsewhere 32 is
      // used only as a retry after the first open throws.
      if (osVersion.Major == 5 && osVersion.Minor == 0) {
        flags = 32u;
      }
      string providerName = null;
      byte[] keyBlob = null;
      if (v is OLn) {
        OyW rsaKey = (OyW)v.D;
        // The bit length is rounded up to a whole byte, so a 2047-bit modulus gives 2048.
        // Full-width values then take bits/8 bytes and half-width values take bits/16.
        int bits = (rsaKey.iJ().c() + 7) / 8 * 8;
        Onu writer = new Onu();
        writer.F(new byte[] { 7, 2, 0, 0, 0, 164, 0, 0 });
        writer.F(Ong.HC("RSA2"));
        writer.F(BitConverter.GetBytes(bits));
        writer.F(BitConverter.GetBytes(rsaKey.iu().n()));
        WritePadded(writer, ReverseBytes(rsaKey.iJ().V()), 0, bits / 8);
        WritePadded(writer, ReverseBytes(rsaKey.im().V()), 0, bits / 16);
        WritePadded(writer, ReverseBytes(rsaKey.iC().V()), 0, bits / 16);
        WritePadded(writer, ReverseBytes(rsaKey.ig().V()), 0, bits / 16);
        WritePadded(writer, ReverseBytes(rsaKey.iA().V()), 0, bits / 16);
        WritePadded(writer, ReverseBytes(rsaKey.iK().V()), 0, bits / 16);
        WritePadded(writer, ReverseBytes(rsaKey.iS().V()), 0, bits / 8);
        keyBlob = writer.M();
      } else if (v is OLK) {
        OLK dsaKey = (OLK)v;
        byte[] prime = nJA.B(dsaKey.W.V());
        byte[] subprime = nJA.B(dsaKey.b.V());
        byte[] generator = nJA.B(dsaKey.f.V());
        byte[] cofactor = nJA.B(dsaKey.h.V());
        byte[] privateValue = nJA.B(dsaKey.T.V());
        Onu writer = new Onu();
        writer.F(new byte[] { 7, 3, 0, 0, 0, 34, 0, 0 });
        writer.F(Ong.HC("DSS4"));
        writer.F(BitConverter.GetBytes(prime.Length * 8));
        writer.F(BitConverter.GetBytes(subprime.Length * 8));
        writer.F(new byte[4]);
        writer.F(BitConverter.GetBytes(privateValue.Length * 8));
        writer.F(new byte[] { 255, 255, 255, 255 });
        writer.F(new byte[20]);
        writer.k(ReverseBytes(Ong.k(prime)), 0, prime.Length);
        writer.k(ReverseBytes(Ong.k(subprime)), 0, subprime.Length);
        writer.k(ReverseBytes(Ong.k(generator)), 0, generator.Length);
        writer.k(ReverseBytes(Ong.k(cofactor)), 0, cofactor.Length);
        writer.k(ReverseBytes(Ong.k(privateValue)), 0, privateValue.Length);
        keyBlob = writer.M();
        providerName = "Microsoft Base DSS Cryptographic Provider";
        keySpec = 2;
      }
      // The container name comes from the blob's hash code and is deleted in the finally block, so
      // it only lives while this method runs.
      string containerName = "pem_key_" + keyBlob.GetHashCode();
      OWB.k(ref providerName);
      try {
        try {
          keyContainer.k(providerName, containerName, flags);
        } catch {
          flags = 32u;
          keyContainer.k(providerName, containerName, flags);
        }
        keyContainer.q(keyBlob, 1u);
        Ong.Hj(containerName);
        CertMgrLib.CertSetCertificateContextProperty(containerName, providerName, flags, keySpec, certContext);
        store = WinSSL.CertOpenStore(2, 0, IntPtr.Zero, 0, null);
        pfxBuffer.Allocate(12000);
        if (!WinSSL.CertAddCertificateContextToStore(store, certContext, 3)) {
          throw new OWW(NSSystem.GetLastError(), "Can't add certificate to store.");
        }
        CRYPT_BLOB pfxBlob = pfxBuffer.GetBlob();
        // The temporary store is exported with the password "-", and the same password reopens it
        // as i just below.
        if (!WinSSL.PFXExportCertStore(store, pfxBlob, "-", 4u)) {
          throw new OWW(NSSystem.GetLastError(), "Can't export certificate.");
        }
        try {
          i = CertLib.OpenPFXStore(pfxBlob, "-");
        } catch (NSSystemException ex) {
          throw new OnP(ex, 271, ex.Message);
        }
        // Marked so that tN deletes these certificates from the reopened store.
        crr = true;
      } finally {
        if (store != IntPtr.Zero) {
          WinSSL.CertCloseStore(store, 0);
        }
        // The temporary container is removed by reopening it with flag 16 added, even when the
        // import failed.
        keyCleanup.k(providerName, containerName, flags | 16u);
      }
    }
    /// <summary>
    /// Without an open store, this returns certContext as is unless a certificate and a key v are
    /// both present. In that case the key is imported first and the subject is then looked up in
    /// the new store.
    /// </summary>
    public IntPtr X(string subject)
    {
      if (i == IntPtr.Zero) {
        if (certContext == IntPtr.Zero || v == null) {
          return certContext;
        }
        ImportPrivateKey();
      }
      try {
        return CertLib.FindCert(i, subject, (byte[])null);
      } catch (NSSystemException ex) {
        throw new OnP(ex, 274, ex.Message);
      }
    }
    /// <summary>
    /// Reverses the array in place and returns that same array.
    /// </summary>
    private static byte[] ReverseBytes(byte[] data)
    {
      Array.Reverse(data, 0, data.Length);
      return data;
    }
    /// <summary>
    /// Releases everything in a fixed order: the certificate, then the store contents when crr is
    /// set, then the store itself. Afterwards all handles are zero and crr is false, so calling it
    /// twice is harmless.
    /// </summary>
    public override void tN()
    {
      if (certContext != IntPtr.Zero) {
        WinSSL.CertFreeCertificateContext(certContext);
      }
      if (crr) {
        CertLib.DeleteCertificatesFromStore(i);
      }
      if (i != IntPtr.Zero) {
        WinSSL.CertCloseStore(i, 0);
      }
      i = IntPtr.Zero;
      crr = false;
      certContext = IntPtr.Zero;
      this.R = "";
    }
  }
}
