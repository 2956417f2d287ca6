/*
 * Turns input data or a ready digest into output, using an RSA key held in RSAKeyParams or taken
 * from a certificate. GetValueText first runs ValidateInput. When a file, data or stream is
 * present, it opens streams through InitState, digests the input in 256 KiB reads and releases the
 * streams through CleanupState; otherwise a digest set by SetHashValue must already exist. Sign
 * then loads the key into RSAObj through InitCipher and passes the digest, hash name, PSS flag and
 * salt length to RSAObj.j. The input setters and SetHashValue clear each other, so only one source
 * is in effect.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace QueryEngine
{
  internal sealed class RsaProcessor : SessionBase
  {
    private SignProgressReporter m_ProviderInfo = null;

    /// <summary>
    /// Only RSAKeyParams supplies key material to InitCipher; the public and private sets only
    /// receive the KeyFormat value and resets.
    /// </summary>
    private RsaKeyBuffers RSAKeyParams = new RsaKeyBuffers();
    private NativeRsaDecryptor RSAObj;

    private RsaKeyBuffers m_RSAPublicKeyParams = new RsaKeyBuffers();
    private RsaKeyBuffers m_RSAPrivateKeyParams = new RsaKeyBuffers();

    protected internal BufferWriter inputBuffer = new BufferWriter();

    private PemLineBuffer m_sOutputData = new PemLineBuffer();

    private PemLineBuffer m_sHashValue = new PemLineBuffer();

    private Certificate m_SigningCert = null;
    protected internal DataStream inputStream = null;
    private DataStream m_OutputStream = null;

    private PemLineBuffer m_sInputFile = new PemLineBuffer();
    private PemLineBuffer m_sOutputFile = new PemLineBuffer();

    private BufferWriter m_diInputData = new BufferWriter();

    private PemLineBuffer m_sOutputStreamData = new PemLineBuffer();

    private int m_iHashAlgorithm;
    private int m_iKeySize;
    private bool m_bCheckDigestInfo;
    private bool m_bIsHashInput;
    private bool m_bOverwrite;
    private bool m_bUseOAEP;
    private bool m_bUsePSS;
    /// <summary>
    /// Starts at -1 from the constructor and is passed unchanged to RSAObj.j.
    /// </summary>
    private int m_iSaltLength;
    private bool m_bCloseInputStreamAfterProcessing;
    private bool m_bCloseOutputStreamAfterProcessing;

    private PemLineBuffer m_OAEPEncodingParams = new PemLineBuffer();

    private PemLineBuffer m_MGF1HashAlgorithm = new PemLineBuffer();

    /// <summary>
    /// Input size used for percentages; it is -1 when the size cannot be read.
    /// </summary>
    private long m_iContentLength = 0;
    private long m_iBytesSent = 0;

    private bool m_bCloseInputStreamWhenDone = false;
    private bool m_bCloseOutputStreamWhenDone = false;

    /// <summary>
    /// Key size 1024, salt length -1 and CheckDigestInfo true are set before GetDbcsFlag, which
    /// does not reset them, so they survive later resets. The MGF1 name starts as SHA256.
    /// </summary>
    public RsaProcessor(object parent, object coParent) : base(coParent)
    {
      if (parent is SignProgressReporter)
      {
        m_ProviderInfo = (SignProgressReporter)parent;
      }

      m_iKeySize = 1024;
      RSAObj = new NativeRsaDecryptor();
      m_iSaltLength = -1;
      m_bCheckDigestInfo = true;

      m_bCloseInputStreamAfterProcessing = true;
      m_bCloseOutputStreamAfterProcessing = true;

      GetDbcsFlag();

      m_MGF1HashAlgorithm.F("SHA256");
    }

    /// <summary>
    /// Clears the stream, data and file sources so ValidateInput skips hashing and uses this value;
    /// the stream reference is dropped here without being closed.
    /// </summary>
    public void SetHashValue(byte[] sHashValue)
    {
      inputStream = null;
      m_diInputData.Clear();
      m_sInputFile.R();
      m_sHashValue.T(sHashValue);
    }

    public byte[] GetResultBytes()
    {
      byte[] retVal = m_sOutputData.e();

      return retVal;
    }

    public void SetOutputBytes(byte[] sOutput)
    {
      m_sOutputData.T(sOutput);
    }

    public void SetHashAlgorithmId(int iAlgorithm)
    {
      m_iHashAlgorithm = iAlgorithm;
    }

    public void SetUseOaep(bool bUseOAEP)
    {
      m_bUseOAEP = bUseOAEP;
    }

    public void SetUsePss(bool bUsePSS)
    {
      m_bUsePSS = bUsePSS;
    }

    /// <summary>
    /// Clears any direct digest so ValidateInput will hash this data; an input file that is already
    /// set still takes precedence in InitState.
    /// </summary>
    public void SetInputData(byte[] sInput)
    {
      m_sHashValue.R();
      m_diInputData.SetBytes(sInput);
    }

    public void SetInputFile(string sInputFile)
    {
      m_sHashValue.R();
      m_sInputFile.F(sInputFile);
    }

    public void SetOutputFile(string sOutputFile)
    {
      m_sOutputFile.F(sOutputFile);
    }

    public void SetOverwrite(bool bOverwrite)
    {
      m_bOverwrite = bOverwrite;
    }

    public void SetIsHashInput(bool bIsHashInput)
    {
      m_bIsHashInput = bIsHashInput;
    }

    /// <summary>
    /// Returns the MGF1 hash algorithm text, which ApplyConfig also reports for MGF1HashAlgorithm.
    /// </summary>
    public string GetSyncRoot()
    {
      string retVal = m_MGF1HashAlgorithm.g();
      return retVal;
    }

    public void SetMgf1HashAlgorithm(string sMGF1HashAlgorithm)
    {
      m_MGF1HashAlgorithm.F(sMGF1HashAlgorithm);
    }

    public string GetOaepParams()
    {
      string retVal = m_OAEPEncodingParams.g();
      return retVal;
    }

    public void SetOaepParams(string sOAEPparams)
    {
      m_OAEPEncodingParams.F(sOAEPparams);
    }

    public void SetCertificate(Certificate certSigningCert)
    {
      m_SigningCert = certSigningCert;
    }

    public Certificate GetCertificate()
    {
      Certificate retVal = m_SigningCert;
      return retVal;
    }

    /// <summary>
    /// In each branch, a true I() returns the current value as text; otherwise the value from g(),
    /// U() or d() is stored. ExchangeAlgorithm and SignatureAlgorithm return fixed strings on a
    /// read, and a write to either matches no branch and reaches the base class. A KeySize written
    /// here is replaced by the size InitCipher computes on the next key load.
    /// </summary>
    protected internal override string ApplyConfig(AttributeSource vProp)
    {
      if ((vProp.A("UseOAEP")))
      {
        if (vProp.I())
        {
          return m_bUseOAEP.ToString();
        }
        m_bUseOAEP = vProp.g();
      }
      else if (vProp.A("UsePSS"))
      {
        if (vProp.I())
        {
          return m_bUsePSS.ToString();
        }
        m_bUsePSS = vProp.g();
      }
      else if (vProp.A("SaltLength"))
      {
        if (vProp.I())
        {
          return m_iSaltLength.ToString();
        }
        m_iSaltLength = vProp.U();
      }
      else if (vProp.A("KeySize"))
      {
        if (vProp.I())
        {
          return m_iKeySize.ToString();
        }
        m_iKeySize = vProp.U();
      }
      else if (vProp.A("ExchangeAlgorithm") && vProp.I())
      {
        return "RSA-PKCS1-KeyEx";
      }
      else if (vProp.A("SignatureAlgorithm") && vProp.I())
      {
        return "http://www.w3.org/2000/09/xmldsig#rsa-sha1";
      }
      else if (vProp.A("CloseInputStreamAfterProcessing"))
      {
        if (vProp.I())
        {
          return m_bCloseInputStreamAfterProcessing.ToString();
        }
        m_bCloseInputStreamAfterProcessing = vProp.g();
      }
      else if (vProp.A("CloseOutputStreamAfterProcessing"))
      {
        if (vProp.I())
        {
          return m_bCloseOutputStreamAfterProcessing.ToString();
        }
        m_bCloseOutputStreamAfterProcessing = vProp.g();
      }
      else if (vProp.A("KeyFormat"))
      {
        if (vProp.I())
        {
          return RSAKeyParams.GetKeyFormat().ToString();
        }

        // All three key sets receive the format, while a read reports the value held by
        // RSAKeyParams.
        RSAKeyParams.SetKeyFormat(vProp.U());
        m_RSAPublicKeyParams.SetKeyFormat(vProp.U());
        m_RSAPrivateKeyParams.SetKeyFormat(vProp.U());

      }
      else if (vProp.A("UseFIPSCompliantAPI"))
      {
        if (vProp.I())
          return base.ApplyConfig(vProp);
        // Only a real change recreates RSAObj; InitCipher loads the key into it again before every
        // Sign.
        if (SessionBase.UseFipsCompliantApi != vProp.g())
        {
          base.ApplyConfig(vProp);
          RSAObj = new NativeRsaDecryptor();
        }
      }
      else if (vProp.A("MGF1HashAlgorithm"))
      {
        if (vProp.I())
        {
          return GetSyncRoot() ?? "";
        }
        SetMgf1HashAlgorithm(vProp.d());
      }
      else if (vProp.A("OAEPparams"))
      {
        if (vProp.I())
        {
          return GetOaepParams() ?? "";
        }
        SetOaepParams(vProp.d());
      }
      else if (vProp.A("CheckDigestInfo"))
      {
        if (vProp.I())
        {
          return m_bCheckDigestInfo.ToString();
        }
        m_bCheckDigestInfo = vProp.g();
      }
      else
      {
        return base.ApplyConfig(vProp);
      }
      return "";
    }

    public void GetValueText()
    {
      ValidateInput();
      Sign();
    }

    /// <summary>
    /// Acts as a reset. It calls RSAObj.I(), clears every key set, buffer and path, releases owned
    /// streams through CleanupState, and restores the hash id to 2 with OAEP, PSS, overwrite and
    /// hash input turned off.
    /// </summary>
    protected internal void GetDbcsFlag()
    {
      RSAObj.I();
      inputBuffer.Clear();
      RSAKeyParams.Reset();
      m_RSAPublicKeyParams.Reset();
      m_RSAPrivateKeyParams.Reset();

      m_sHashValue.R();

      m_sOutputData.R();

      m_diInputData.Clear();
      m_sOutputStreamData.R();
      m_sInputFile.R();
      m_sOutputFile.R();

      CleanupState();

      m_iHashAlgorithm = 2;

      m_bUseOAEP = false;
      m_bOverwrite = false;
      m_bIsHashInput = false;

      m_bUsePSS = false;

      m_iContentLength = 0;
      m_iBytesSent = 0;
    }

    /// <summary>
    /// Explicit key parts win. The certificate's key, with its private part requested, is used only
    /// when RSAKeyParams is empty, and having neither is an error. After loading, the key size
    /// comes from the modulus length in bytes as (len + 4) / 8 * 8 * 8 with integer division: 128
    /// bytes gives 132 / 8 = 16, and 16 * 64 = 1024 bits, while 129 bytes also gives 1024.
    /// </summary>
    private void InitCipher()
    {
      bool bHasCert = (m_SigningCert != null);

      if (RSAKeyParams.IsEmpty() && !bHasCert)
      {
        throw new CertificateException(102, "No Key specified.");
      }

      System.Security.Cryptography.RSAParameters rp = new System.Security.Cryptography.RSAParameters();

      if (bHasCert && RSAKeyParams.IsEmpty())
      {
        rp = GetRSAParameters(m_SigningCert, true);
      }
      else
      {
        RSAKeyParams.FillParameters(ref rp);
      }

      try
      {
        RSAObj.I(rp);
      }
      catch (CryptographicException e)
      {
        throw new CertificateException(e);
      }
      m_iKeySize = (rp.Modulus.Length + 4) / 8 * 8 * 8;
    }

    /// <summary>
    /// Any present source (file path, data or stream) is digested into m_sHashValue, overwriting a
    /// stored digest. With IsHashInput on, that digest is passed through CryptoHelpers.k and
    /// written back through O(), the same step Sign applies to its output. With no source, a stored
    /// digest is required, otherwise error 113 is raised.
    /// </summary>
    private void ValidateInput()
    {
      if ((m_sInputFile.V() > 0) || (m_diInputData.Length() > 0) || (inputStream != null))
      {
        HashInput(m_sHashValue);

        if (m_bIsHashInput)
        {
          PemLineBuffer tempHashValue = new PemLineBuffer();

          CryptoHelpers.k(m_sHashValue.e(), m_sHashValue.V(), tempHashValue);

          m_sHashValue.O(tempHashValue.e(), tempHashValue.V());
        }
      }
      else
      {
        if (m_sHashValue.V() <= 0)
        {
          throw new CertificateException(113, "Input data or HashValue must be specified.");
        }
      }
    }

    /// <summary>
    /// Any exception while reading or normalizing the parameters becomes CertificateException 121.
    /// </summary>
    private RSAParameters GetRSAParameters(Certificate certX509, bool fPrivateKey)
    {
      try
      {
        System.Security.Cryptography.RSAParameters rp = (System.Security.Cryptography.RSAParameters)ChainValidator.I(certX509, fPrivateKey);

        CryptoHelper.NormalizeRsaParameters(ref rp);

        return rp;
      }
      catch (Exception)
      {
        throw new CertificateException(121, "The specified certificate is not suitable for this operation.");

      }
    }

    /// <summary>
    /// Resets the counters and refuses an existing output file unless Overwrite is on; that check
    /// goes through CryptoHelpers.H and runs only when no output stream is set. A caller's stream
    /// is kept and is closed afterwards only if the matching close option is set. Otherwise, a file
    /// reader or writer is opened when a path is set, or else a memory-based one is created, and it
    /// is marked to be closed.
    /// </summary>
    private void InitState()
    {
      m_iContentLength = 0;
      m_iBytesSent = 0;

      if ((m_OutputStream == null) && (m_sOutputFile.V() > 0) && (m_bOverwrite == false) && (CryptoHelpers.H(m_sOutputFile.g())))
      {
        throw new CertificateException(111, "OutputFile already exists and Overwrite is False.");
      }

      m_bCloseInputStreamWhenDone = false;
      m_bCloseOutputStreamWhenDone = false;

      if (inputStream == null)
      {
        m_bCloseInputStreamWhenDone = true;

        if (m_sInputFile.V() > 0)
        {
          try
          {
            inputStream = new FileChunkReader(m_sInputFile.g());
          }
          catch (FileNotFoundException e)
          {
            throw new CertificateException(305, "An I/O exception has occurred: " + CertificateException.T(e));
          }
        }
        else
        {
          inputStream = new ByteStreamReader(m_diInputData.GetBytes());
        }
      }
      else
      {
        m_bCloseInputStreamWhenDone = m_bCloseInputStreamAfterProcessing;
      }

      // Only the percentages depend on this value; -1 turns them off.
      try
      {
        m_iContentLength = inputStream.lK();
      }
      catch (Exception)
      {
        m_iContentLength = -1;
      }

      if (m_OutputStream == null)
      {
        m_bCloseOutputStreamWhenDone = true;

        if (m_sOutputFile.V() > 0)
        {
          try
          {
            m_OutputStream = new FileChunkWriter(m_sOutputFile.g());
          }
          catch (FileNotFoundException e)
          {
            // The input stream may already be open at this point, so CleanupState runs before the
            // error leaves.
            CleanupState();
            throw new CertificateException(306, "An I/O exception has occurred: " + CertificateException.T(e));
          }
          catch (Exception)
          {
            CleanupState();
            throw;
          }
        }
        else
        {
          m_OutputStream = new MemoryChunkWriter();
        }
      }
      else
      {
        m_bCloseOutputStreamWhenDone = m_bCloseOutputStreamAfterProcessing;
      }
    }

    /// <summary>
    /// Closes and clears only streams marked as owned or allowed, so a caller's stream that is kept
    /// open also stays assigned. Memory output is captured through T() into m_sOutputStreamData
    /// before lf() is called on the writer. I/O errors become error 304.
    /// </summary>
    private void CleanupState()
    {
      try
      {
        if ((m_bCloseInputStreamWhenDone) && (inputStream != null))
        {
          inputStream.lf();
          inputStream = null;
        }

        if ((m_bCloseOutputStreamWhenDone) && (m_OutputStream != null))
        {
          if ((m_OutputStream is MemoryChunkWriter))
            m_sOutputStreamData.T(((MemoryChunkWriter)m_OutputStream).T());
          m_OutputStream.lf();
          m_OutputStream = null;
        }
      }
      catch (IOException)
      {
        throw new CertificateException(304, "Error writing data.");
      }
    }

    /// <summary>
    /// Gets the hash name from CryptoHelpers.R and opens the streams. For each read it passes the
    /// buffer and the count to CryptoHelpers.O with the final flag off, then makes one more call
    /// with no bytes and the flag on, all writing into hashOutput. The finally releases the streams
    /// whether or not hashing succeeded. I/O errors become 104 and cryptographic errors become 106.
    /// </summary>
    private void HashInput(PemLineBuffer hashOutput)
    {
      string hashAlgorithmName = CryptoHelpers.R(m_iHashAlgorithm);

      byte[] tempInput = new byte[256 * 1024];
      int iBytesRead = 0;

      InitState();

      try
      {
        System.Security.Cryptography.HashAlgorithm hashAlgorithm = CryptoHelper.CreateHashAlgorithm(hashAlgorithmName);

        do
        {
          iBytesRead = inputStream.lE(tempInput);

          if (iBytesRead > 0)
          {
            CryptoHelpers.O(hashAlgorithm, tempInput, iBytesRead, false, hashOutput);
          }

          AddProcessedBytes(iBytesRead);
        } while (iBytesRead > 0);

        CryptoHelpers.O(hashAlgorithm, SessionBase.EmptyBytes, 0, true, hashOutput);
      }
      catch (IOException e)
      {
        throw new CertificateException(104, "An I/O exception has occurred: " + CertificateException.T(e));
      }
      catch (CryptographicException e)
      {
        throw new CertificateException(106, CertificateException.T(e));
      }
      finally
      {
        CleanupState();
      }
    }

    /// <summary>
    /// Reloads the key on every call and clears the previous output. With IsHashInput on, the text
    /// of m_sHashValue goes through CryptoHelpers.p before RSAObj.j, and the result goes through
    /// CryptoHelpers.k, mirroring ValidateInput. Otherwise the digest bytes go straight to RSAObj.j
    /// and its result is stored as it is. The same hash name fills both of j's name slots.
    /// </summary>
    private void Sign()
    {
      string hashAlgorithm = CryptoHelpers.R(m_iHashAlgorithm);

      InitCipher();

      m_sOutputData.R();

      try
      {
        if ((m_bIsHashInput))
        {
          PemLineBuffer tempOutput = new PemLineBuffer();
          PemLineBuffer tempInput = new PemLineBuffer();

          CryptoHelpers.p(m_sHashValue.g(), tempInput);

          tempOutput.T(RSAObj.j(tempInput.e(), hashAlgorithm, m_bUsePSS, hashAlgorithm, m_iSaltLength));

          CryptoHelpers.k(tempOutput.e(), tempOutput.V(), m_sOutputData);
        }
        else
        {
          m_sOutputData.T(RSAObj.j(m_sHashValue.e(), hashAlgorithm, m_bUsePSS, hashAlgorithm, m_iSaltLength));
        }

      }
      catch (CryptographicException e)
      {
        throw new CertificateException(e);
      }
    }

    /// <summary>
    /// Uses the same arithmetic as the hash progress: 300 of 1200 bytes gives 25, the value is
    /// capped at 100, and it is -1 when the length is 0 or unknown.
    /// </summary>
    public void AddProcessedBytes(long liIncrement)
    {
      int lipercent;

      if (liIncrement <= 0)
      {
        return;
      }

      m_iBytesSent += liIncrement;
      lipercent = -1;

      if (m_iContentLength > 0)
      {
        lipercent = (int)((m_iBytesSent * 100) / m_iContentLength);

        if (lipercent > 100)
        {
          lipercent = 100;
        }
      }

      RaiseProgress(m_iBytesSent, lipercent);
    }

    /// <summary>
    /// The message is forwarded only when the constructor received a SignProgressReporter.
    /// </summary>
    public override void OnResult(int liLevel, string sMessage)
    {
      if (m_ProviderInfo != null)
      {
        m_ProviderInfo.lo(liLevel, sMessage);
      }
    }

    public void RaiseProgress(long lBytesSent, int iPercent)
    {
      if (m_ProviderInfo != null)
      {
        m_ProviderInfo.lb(lBytesSent, iPercent);
      }
    }
  }
}
