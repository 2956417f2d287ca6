/*
 * Computes a plain or keyed digest over bytes from a caller's stream, a file path or an in-memory
 * buffer, for one algorithm picked by integer id. ComputeFromStream opens the source, feeds it in
 * 256 KiB reads to ProcessBlock, ends with an empty final block, reports progress and then drops
 * the stream. ProcessBlock drives a small state machine: INIT builds the algorithm object and
 * applies the key, READY accepts blocks, and FINISHED marks a completed digest that the next block
 * rearms. Changing the algorithm, platform-hash, Keccak or FIPS setting returns the state to INIT
 * so the object is rebuilt, and GetResult then reads the stored digest, possibly rewritten.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace QueryEngine
{
  internal sealed class HashProcessor : SessionBase
  {
    /// <summary>
    /// Algorithm ids accepted by SetAlgorithmId; GetHashAlgorithmName and CreateAlgorithm both map
    /// each of these ids, and any other id is rejected as unsupported.
    /// </summary>
    private const int ALG_C_HASH_SHA1 = 0;
    private const int ALG_C_HASH_SHA224 = 1;
    private const int ALG_C_HASH_SHA256 = 2;
    private const int ALG_C_HASH_SHA384 = 3;
    private const int ALG_C_HASH_SHA512 = 4;
    private const int ALG_C_HASH_MD2 = 5;
    private const int ALG_C_HASH_MD4 = 6;
    private const int ALG_C_HASH_MD5 = 7;
    private const int ALG_C_HASH_RIPEMD160 = 8;
    private const int ALG_C_HASH_MD5SHA1 = 9;
    private const int ALG_C_HMAC_MD5 = 10;
    private const int ALG_C_HMAC_SHA1 = 11;
    private const int ALG_C_HMAC_SHA224 = 12;
    private const int ALG_C_HMAC_SHA256 = 13;
    private const int ALG_C_HMAC_SHA384 = 14;
    private const int ALG_C_HMAC_SHA512 = 15;
    private const int ALG_C_HMAC_RIPEMD160 = 16;
    private const int ALG_C_HASH_SHA3_224 = 17;
    private const int ALG_C_HASH_SHA3_256 = 18;
    private const int ALG_C_HASH_SHA3_384 = 19;
    private const int ALG_C_HASH_SHA3_512 = 20;
    private const int ALG_C_HASH_SHA512_224 = 21;
    private const int ALG_C_HASH_SHA512_256 = 22;

    /// <summary>
    /// INIT means there is no usable algorithm object, READY means blocks can be fed, and FINISHED
    /// means the last ProcessBlock call was final, so the object must be reinitialized before
    /// reuse.
    /// </summary>
    private const int STATE_INIT = 0;
    private const int STATE_READY = 1;
    private const int STATE_FINISHED = 2;

    private int m_iAlgorithm;
    private int m_iState;
    /// <summary>
    /// Total input size used for percentages; OpenInputStream sets it to -1 when the size cannot be
    /// read, which turns percentages off.
    /// </summary>
    private long m_iContentLength = 0;
    private long m_iBytesSent;
    private bool m_bEncodeOutput;
    /// <summary>
    /// Controls only a stream supplied by the caller; streams this class opens itself are closed
    /// after ComputeFromStream regardless of this flag.
    /// </summary>
    private bool m_bCloseInputStreamAfterProcessing;
    /// <summary>
    /// Set by CreateAlgorithm; it makes ProcessBlock use m_keyedHashAlgorithm instead of
    /// hashAlgorithm.
    /// </summary>
    private bool m_bIsMAC;

    protected internal HashProgressReporter progressReporter = null;

    /// <summary>
    /// Read only when no stream is set, and preferred over hashInputBuffer whenever its V() is
    /// positive.
    /// </summary>
    protected internal PemLineBuffer inputFilePath = new PemLineBuffer();
    protected internal BufferWriter hashInputBuffer = new BufferWriter();

    /// <summary>
    /// Holds the digest from the last final block; GetResult may rewrite it in place.
    /// </summary>
    private PemLineBuffer m_sOutputData = new PemLineBuffer();
    private PemLineBuffer m_sKey = new PemLineBuffer();

    protected internal DataStream inputStream = null;

    /// <summary>
    /// After a successful CreateAlgorithm exactly one of these two is non-null, matching m_bIsMAC.
    /// </summary>
    protected internal HashAlgorithm hashAlgorithm = null;
    private System.Security.Cryptography.KeyedHashAlgorithm m_keyedHashAlgorithm = null;

    /// <summary>
    /// Decided per run by OpenInputStream: true for a stream opened here, or the
    /// CloseInputStreamAfterProcessing setting for a caller's stream.
    /// </summary>
    bool m_bCloseInputStreamWhenDone = false;

    bool m_bUseSHA3Keccak;
    bool m_bUsePlatformHash;

    /// <summary>
    /// Progress and result events reach the parent only when it is a HashProgressReporter; other
    /// parents receive none. Reset runs first and leaves the algorithm as SHA-256 with encoded
    /// output.
    /// </summary>
    public HashProcessor(object parent, object coParent) : base(coParent)
    {
      if (parent is HashProgressReporter)
      {
        progressReporter = (HashProgressReporter)parent;
      }

      Reset();
      m_bCloseInputStreamAfterProcessing = true;

      m_bUsePlatformHash = false;
      m_bUseSHA3Keccak = false;
    }

    /// <summary>
    /// OpenInputStream consults this buffer only when neither a stream nor an input file path is
    /// set.
    /// </summary>
    public void AppendInput(byte[] sInput)
    {
      hashInputBuffer.SetBytes(sInput);
    }

    public void SetInputFilePath(string sInputFile)
    {
      inputFilePath.F(sInputFile);
    }

    /// <summary>
    /// Compares V() of the stored digest with the hash size in bytes to decide whether to rewrite
    /// it; for example, a size of 256 gives 256 / 8 = 32. With encoding on and a matching size, the
    /// raw bytes go through CryptoHelpers.k. With encoding off and a mismatching size, the text
    /// from g() goes through CryptoHelpers.p. Any other combination returns the stored bytes
    /// unchanged.
    /// </summary>
    public byte[] GetResult()
    {
      byte[] temp;
      bool bSizeMismatch = m_sOutputData.V() != (GetHashSize() / 8);

      if (m_bEncodeOutput || bSizeMismatch)
      {
        // tempOutput receives the output's bytes through A() before m_sOutputData is reset, so the
        // rewrite reads from tempOutput and not from the buffer being refilled.
        PemLineBuffer tempOutput = new PemLineBuffer();

        tempOutput.A(m_sOutputData.e(), m_sOutputData.V());

        if (m_bEncodeOutput && !bSizeMismatch)
        {
          m_sOutputData.R();
          CryptoHelpers.k(tempOutput.e(), tempOutput.V(), m_sOutputData);
        }
        else if (!m_bEncodeOutput && bSizeMismatch)
        {
          m_sOutputData.R();
          CryptoHelpers.p(tempOutput.g(), m_sOutputData);
        }
      }

      temp = m_sOutputData.e();
      return temp;
    }

    /// <summary>
    /// Only a different id forces INIT; setting the same id keeps the current object and any data
    /// already fed to it.
    /// </summary>
    public void SetAlgorithmId(int iAlgorithm)
    {
      if (iAlgorithm != m_iAlgorithm)
      {
        m_iState = STATE_INIT;
      }

      m_iAlgorithm = iAlgorithm;
    }

    /// <summary>
    /// The key is not applied here. SetupKeyedHashAlgorithm reads it only when CreateAlgorithm runs
    /// or when ProcessBlock restarts after FINISHED, so a key set in the middle of a stream waits
    /// for the next digest.
    /// </summary>
    public void SetKey(byte[] sKey)
    {
      m_sKey.T(sKey);
    }

    public void SetFinalMode(bool bEncodeOutput)
    {
      m_bEncodeOutput = bEncodeOutput;
    }

    /// <summary>
    /// The size comes from the algorithm's name, so an unknown id throws here and also sets the
    /// state to INIT.
    /// </summary>
    public int GetHashSize()
    {
      int retValue;

      retValue = CryptoHelper.GetHashSizeByName(GetHashAlgorithmName());

      return retValue;
    }

    /// <summary>
    /// Only an actual change resets the state, so the next ProcessBlock rebuilds the algorithm with
    /// the new flag.
    /// </summary>
    public void SetUsePlatformHash(bool bUsePlatformHash)
    {
      if (bUsePlatformHash != m_bUsePlatformHash)
      {
        m_bUsePlatformHash = bUsePlatformHash;
        m_iState = STATE_INIT;
      }
    }

    /// <summary>
    /// Reads 256 * 1024 = 262,144 bytes at a time until lE returns zero or less, passes each chunk
    /// to ProcessBlock as non-final, then closes the digest with an empty final block. I/O failures
    /// become CertificateException 104. The finally block closes an owned stream and drops the
    /// inputStream reference in every case, so a caller's stream serves a single run.
    /// </summary>
    public void ComputeFromStream()
    {
      byte[] tempInput = new byte[256 * 1024];
      int iBytesRemaining = 0;

      m_sOutputData.R();
      OpenInputStream();

      try
      {
        do
        {
          iBytesRemaining = inputStream.lE(tempInput);

          if (iBytesRemaining > 0)
          {
            // The count read bounds what ByteStringHelper.p receives, because tempInput is reused
            // across reads and may still hold bytes from an earlier chunk.
            ProcessBlock(ByteStringHelper.p(tempInput, 0, iBytesRemaining), false);
          }

          // Called for every read, including the last zero-length one, which ReportProgressDelta
          // ignores.
          ReportProgressDelta(iBytesRemaining);
        } while (iBytesRemaining > 0);

        ProcessBlock(SessionBase.EmptyBytes, true);
      }
      catch (IOException e)
      {
        throw new CertificateException(104, "An I/O exception has occurred: " + CertificateException.T(e));
      }
      finally
      {
        CleanupInputStreamWhenDone();
      }
    }

    /// <summary>
    /// On first use (INIT) this builds the algorithm; after a finished digest it reinitializes the
    /// algorithm and reapplies the key; then it feeds the input. A final block stores the digest
    /// and moves to FINISHED. A non-final block stores nothing, so it returns whatever e() gives
    /// after R(). For example, feeding A and B as non-final blocks and then an empty final block
    /// yields the digest of AB.
    /// </summary>
    public byte[] ProcessBlock(byte[] input, bool bFinal)
    {
      int iLength = input.Length;

      m_sOutputData.R();

      try
      {
        if (m_iState == STATE_INIT)
        {
          CreateAlgorithm();
        }
        else if (m_iState == STATE_FINISHED)
        {
          // Initialize starts a fresh digest after a finished one, and SetupKeyedHashAlgorithm
          // then reapplies the current key, picking up any SetKey made since the last build.
          if (m_bIsMAC)
          {
            m_keyedHashAlgorithm.Initialize();
          }
          else
          {
            hashAlgorithm.Initialize();
          }
          SetupKeyedHashAlgorithm();
          m_iState = STATE_READY;
        }
      }
      catch (CryptographicException e)
      {
        throw new CertificateException(e);
      }

      if (bFinal)
      {
        try
        {
          if (m_bIsMAC)
          {
            m_keyedHashAlgorithm.TransformFinalBlock(input, 0, iLength);
            m_sOutputData.T(CryptoHelper.GetHashValue(m_keyedHashAlgorithm));
          }
          else
          {
            hashAlgorithm.TransformFinalBlock(input, 0, iLength);
            m_sOutputData.T(CryptoHelper.GetHashValue(hashAlgorithm));
          }
          m_iState = STATE_FINISHED;
        }
        catch (Exception e)
        {
          throw new CertificateException(0, CertificateException.T(e));
        }
      }
      else
      {
        try
        {
          if (m_bIsMAC)
          {
            // A null output buffer means the block is only absorbed; the digest comes from
            // TransformFinalBlock.
            m_keyedHashAlgorithm.TransformBlock(input, 0, iLength, null, 0);
          }
          else
          {
            hashAlgorithm.TransformBlock(input, 0, iLength, null, 0);
          }
        }
        catch (Exception e)
        {
          throw new CertificateException(0, CertificateException.T(e));
        }
      }

      return m_sOutputData.e();
    }

    /// <summary>
    /// In each branch, a true I() returns the current value as text; otherwise the branch stores
    /// g() and falls through to the empty return. HashSize can only be read: a write matches no
    /// branch and reaches the base class. SHA3UseKeccak, UseFIPSCompliantAPI and UsePlatformHash
    /// change how the algorithm is built, so writing them returns the state to INIT.
    /// </summary>
    protected internal override string ApplyConfig(AttributeSource vProp)
    {
      if ((vProp.A("HashSize")) && vProp.I())
      {
        return GetHashSize().ToString();
      }
      else if ((vProp.A("SHA3UseKeccak")))
      {
        if (vProp.I())
        {
          return m_bUseSHA3Keccak.ToString();
        }
        else
        {
          m_bUseSHA3Keccak = vProp.g();
          m_iState = STATE_INIT;
        }
      }
      else if (vProp.A("CloseInputStreamAfterProcessing"))
      {
        if (vProp.I())
        {
          return m_bCloseInputStreamAfterProcessing.ToString();
        }
        m_bCloseInputStreamAfterProcessing = vProp.g();
      }
      else if (vProp.A("UseFIPSCompliantAPI"))
      {
        if (vProp.I())
          return base.ApplyConfig(vProp);

        // The base class is called only on a change, so writing the current FIPS value again keeps
        // the built algorithm.
        if (SessionBase.UseFipsCompliantApi != vProp.g())
        {
          base.ApplyConfig(vProp);
          m_iState = STATE_INIT;
        }
      }
      else if (vProp.A("UsePlatformHash"))
      {
        if (vProp.I())
        {
          return m_bUsePlatformHash ? "True" : "False";
        }
        SetUsePlatformHash(vProp.g());
      }
      else
      {
        return base.ApplyConfig(vProp);
      }

      return "";
    }

    /// <summary>
    /// Clears the counters, then chooses the source. An existing stream is used as it is and closed
    /// afterwards only if CloseInputStreamAfterProcessing is set. Otherwise a FileChunkReader is
    /// opened when the path's V() is positive, or else a ByteStreamReader is built over
    /// hashInputBuffer, and either one is marked to be closed. A missing file becomes
    /// CertificateException 305.
    /// </summary>
    private void OpenInputStream()
    {
      m_iContentLength = m_iBytesSent = 0;
      m_bCloseInputStreamWhenDone = false;

      bool bInputFromFile = false;

      if (inputStream == null)
      {
        m_bCloseInputStreamWhenDone = true;

        if (inputFilePath.V() > 0)
        {
          bInputFromFile = true;

          try
          {
            inputStream = new FileChunkReader(inputFilePath.g());
          }
          catch (FileNotFoundException ex)
          {
            throw new CertificateException(305, "An I/O exception has occurred: " + CertificateException.T(ex));
          }
        }
        else
        {
          inputStream = new ByteStreamReader(hashInputBuffer.GetBytes());
        }
      }
      else
      {
        m_bCloseInputStreamWhenDone = m_bCloseInputStreamAfterProcessing;
      }

      // Any failure to get the size leaves -1, which disables only percentage progress; hashing
      // still proceeds.
      try
      {
        if (bInputFromFile)
        {
          m_iContentLength = CryptoHelpers.p(inputFilePath.g());
        }
        else
        {
          m_iContentLength = inputStream.lK();
        }
      }
      catch (Exception)
      {
        m_iContentLength = -1;
      }
    }

    /// <summary>
    /// Closes the stream only when this run owns it or the caller allowed it, and a close failure
    /// becomes CertificateException 304. The finally clears inputStream in every case, so the next
    /// run reopens its source from the path or the buffer.
    /// </summary>
    private void CleanupInputStreamWhenDone()
    {
      try
      {
        if ((m_bCloseInputStreamWhenDone) && inputStream != null)
        {
          inputStream.lf();
        }
      }
      catch (IOException)
      {
        throw new CertificateException(304, "Error writing data.");
      }
      finally
      {
        inputStream = null;
      }
    }

    /// <summary>
    /// These lowercase names feed GetHashSize only. CreateAlgorithm uses its own spellings, such as
    /// SHA512/224 in place of sha512_224.
    /// </summary>
    private string GetHashAlgorithmName()
    {
      string hashAlgorithm;

      switch (m_iAlgorithm)
      {
        case ALG_C_HASH_SHA1:
          hashAlgorithm = "sha1";
          break;
        case ALG_C_HASH_SHA224:
          hashAlgorithm = "sha224";
          break;
        case ALG_C_HASH_SHA256:
          hashAlgorithm = "sha256";
          break;
        case ALG_C_HASH_SHA384:
          hashAlgorithm = "sha384";
          break;
        case ALG_C_HASH_SHA512:
          hashAlgorithm = "sha512";
          break;
        case ALG_C_HASH_SHA512_224:
          hashAlgorithm = "sha512_224";
          break;
        case ALG_C_HASH_SHA512_256:
          hashAlgorithm = "sha512_256";
          break;
        case ALG_C_HASH_MD2:
          hashAlgorithm = "md2";
          break;
        case ALG_C_HASH_MD4:
          hashAlgorithm = "md4";
          break;
        case ALG_C_HASH_MD5:
          hashAlgorithm = "md5";
          break;
        case ALG_C_HASH_RIPEMD160:
          hashAlgorithm = "ripemd160";
          break;

        case ALG_C_HASH_MD5SHA1:
          hashAlgorithm = "md5sha1";
          break;
        case ALG_C_HMAC_MD5:
          hashAlgorithm = "hmacmd5";
          break;

        case ALG_C_HMAC_RIPEMD160:
          hashAlgorithm = "hmacripemd160";
          break;

        case ALG_C_HMAC_SHA1:
          hashAlgorithm = "hmacsha1";
          break;

        case ALG_C_HMAC_SHA256:
          hashAlgorithm = "hmacsha256";
          break;
        case ALG_C_HMAC_SHA384:
          hashAlgorithm = "hmacsha384";
          break;
        case ALG_C_HMAC_SHA512:
          hashAlgorithm = "hmacsha512";
          break;
        case ALG_C_HMAC_SHA224:
          hashAlgorithm = "hmacsha224";
          break;
        case ALG_C_HASH_SHA3_224:
          hashAlgorithm = "sha3_224";
          break;
        case ALG_C_HASH_SHA3_256:
          hashAlgorithm = "sha3_256";
          break;
        case ALG_C_HASH_SHA3_384:
          hashAlgorithm = "sha3_384";
          break;
        case ALG_C_HASH_SHA3_512:
          hashAlgorithm = "sha3_512";
          break;
        default:
          // An unknown id returns the state to INIT, so the next block rebuilds and reports the id
          // as unsupported.
          m_iState = STATE_INIT;
          throw new CertificateException(101, "Unsupported algorithm");
      }

      return hashAlgorithm;
    }

    /// <summary>
    /// Returns settings and buffers to their defaults: SHA-256, encoded output, no key, no input
    /// and state INIT. An owned stream is closed first through CleanupInputStreamWhenDone.
    /// m_bCloseInputStreamAfterProcessing, m_bUsePlatformHash and m_bUseSHA3Keccak are left as they
    /// are.
    /// </summary>
    protected internal void Reset()
    {
      m_iAlgorithm = ALG_C_HASH_SHA256;

      m_sKey.R();

      hashInputBuffer.Clear();

      inputFilePath.R();

      m_sOutputData.R();

      CleanupInputStreamWhenDone();

      m_iContentLength = 0;
      m_iBytesSent = 0;
      m_iState = STATE_INIT;
      m_bEncodeOutput = true;
      m_bIsMAC = false;

      hashAlgorithm = null;
      m_keyedHashAlgorithm = null;
    }

    /// <summary>
    /// Drops any previous objects, then builds one by id. Plain digests receive a mode value of 1,
    /// or 2 when the FIPS option is on, or 3 when only the platform option is on, so FIPS wins if
    /// both are set. Keyed digests are created by name alone, and SHA-3 ids also pass the Keccak
    /// setting through B(). A CryptographicException after an object exists is reported as an
    /// initialization error, otherwise as unsupported. The state becomes READY only after the key
    /// has been applied.
    /// </summary>
    protected internal void CreateAlgorithm()
    {
      m_bIsMAC = false;

      hashAlgorithm = null;
      m_keyedHashAlgorithm = null;

      int iFIPSCompliant = 1;

      if (SessionBase.UseFipsCompliantApi)
        iFIPSCompliant = 2;
      else if (m_bUsePlatformHash)
        iFIPSCompliant = 3;

      try
      {
        switch (m_iAlgorithm)
        {
          case ALG_C_HASH_SHA1:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("sha1", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;
          case ALG_C_HASH_SHA224:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("sha224", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;
          case ALG_C_HASH_SHA256:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("sha256", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;
          case ALG_C_HASH_SHA384:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("sha384", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;
          case ALG_C_HASH_SHA512:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("sha512", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;

          case ALG_C_HASH_SHA512_224:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("SHA512/224", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;
          case ALG_C_HASH_SHA512_256:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("SHA512/256", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;

          case ALG_C_HASH_MD2:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("md2", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;
          case ALG_C_HASH_MD4:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("md4", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;
          case ALG_C_HASH_MD5:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("md5", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;
          case ALG_C_HASH_RIPEMD160:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("ripemd160", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;

          case ALG_C_HASH_MD5SHA1:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("md5sha1", iFIPSCompliant);
            hashAlgorithm.Initialize();
            break;

          case ALG_C_HMAC_MD5:
            m_keyedHashAlgorithm = CryptoHelper.CreateKeyedHash("hmacmd5");
            m_keyedHashAlgorithm.Initialize();
            m_bIsMAC = true;
            break;

          case ALG_C_HMAC_RIPEMD160:
            m_keyedHashAlgorithm = CryptoHelper.CreateKeyedHash("hmacripemd160");
            m_keyedHashAlgorithm.Initialize();
            m_bIsMAC = true;
            break;

          case ALG_C_HMAC_SHA1:
            m_keyedHashAlgorithm = CryptoHelper.CreateKeyedHash("hmacsha1");
            m_keyedHashAlgorithm.Initialize();
            m_bIsMAC = true;
            break;

          case ALG_C_HMAC_SHA256:
            m_keyedHashAlgorithm = CryptoHelper.CreateKeyedHash("hmacsha256");
            m_keyedHashAlgorithm.Initialize();
            m_bIsMAC = true;
            break;
          case ALG_C_HMAC_SHA384:
            m_keyedHashAlgorithm = CryptoHelper.CreateKeyedHash("hmacsha384");
            m_keyedHashAlgorithm.Initialize();
            m_bIsMAC = true;
            break;
          case ALG_C_HMAC_SHA512:
            m_keyedHashAlgorithm = CryptoHelper.CreateKeyedHash("hmacsha512");
            m_keyedHashAlgorithm.Initialize();
            m_bIsMAC = true;
            break;
          case ALG_C_HMAC_SHA224:
            m_keyedHashAlgorithm = CryptoHelper.CreateKeyedHash("hmacsha224");
            m_keyedHashAlgorithm.Initialize();
            m_bIsMAC = true;
            break;
          case ALG_C_HASH_SHA3_224:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("sha3_224", iFIPSCompliant);
            hashAlgorithm.Initialize();
            ((Sha3224Algorithm)hashAlgorithm).B(m_bUseSHA3Keccak);
            break;
          case ALG_C_HASH_SHA3_256:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("sha3_256", iFIPSCompliant);
            hashAlgorithm.Initialize();
            ((Sha3256Algorithm)hashAlgorithm).B(m_bUseSHA3Keccak);
            break;
          case ALG_C_HASH_SHA3_384:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("sha3_384", iFIPSCompliant);
            hashAlgorithm.Initialize();
            ((Sha3384Algorithm)hashAlgorithm).B(m_bUseSHA3Keccak);
            break;
          case ALG_C_HASH_SHA3_512:
            hashAlgorithm = CryptoHelper.CreateHashAlgorithmWithSize("sha3_512", iFIPSCompliant);
            hashAlgorithm.Initialize();
            ((Sha3512Algorithm)hashAlgorithm).B(m_bUseSHA3Keccak);
            break;
          default:
            m_iState = STATE_READY;
            throw new CertificateException(101, "Unsupported algorithm");
        }
      }
      catch (CryptographicException)
      {
        if (hashAlgorithm != null || m_keyedHashAlgorithm != null)
          throw new CertificateException(101, "Initialization error");

        throw new CertificateException(101, "Unsupported algorithm");
      }

      SetupKeyedHashAlgorithm();
      m_iState = STATE_READY;
    }

    /// <summary>
    /// Does nothing for plain digests. For keyed ones, the current key bytes are applied on every
    /// build or restart, and a key that is rejected becomes a CertificateException.
    /// </summary>
    private void SetupKeyedHashAlgorithm()
    {
      if ((m_keyedHashAlgorithm != null))
      {
        try
        {
          CryptoHelper.SetHmacKey(m_keyedHashAlgorithm, m_sKey.e());
        }
        catch (CryptographicException e)
        {
          throw new CertificateException(e);
        }
      }
    }

    /// <summary>
    /// Adds a positive increment and computes the percentage as bytesSent * 100 / contentLength in
    /// long arithmetic; for example, 250 of 1000 bytes gives 25. The result is capped at 100 and is
    /// reported as -1 when the length is 0 or -1.
    /// </summary>
    public void ReportProgressDelta(long liIncrement)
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
    /// The message is forwarded only when the constructor received a HashProgressReporter.
    /// </summary>
    public override void OnResult(int liLevel, string sMessage)
    {
      if (progressReporter != null)
      {
        progressReporter.lh(liLevel, sMessage);
      }
    }

    public void RaiseProgress(long lBytesSent, int iPercent)
    {
      if (progressReporter != null)
      {
        progressReporter.lt(lBytesSent, iPercent);
      }
    }
  }
}
