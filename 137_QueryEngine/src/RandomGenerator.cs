/*
 * Produces a block of random bytes from one of five selectable generators, optionally seeded, and
 * returns it passed through an output encoding. Changes to settings or the seed only mark the
 * state as INIT. FillRandomBytes then builds the generator lazily on its next call and fills a
 * buffer sized to RandBytesLength, and GetResult encodes that buffer on demand. The ISAAC and RC4
 * generators are refused while the FIPS option is on.
 */
using System;
using System.Security.Cryptography;

namespace QueryEngine
{
  internal sealed class RandomGenerator : SessionBase
  {
    private const int ALG_C_ISAAC = 0;
    private const int ALG_L_RNG = 1;
    private const int ALG_C_DOTNETRANDOM = 2;
    private const int ALG_C_CRYPTO_SERVICE_RNG = 3;
    private const int ALG_C_RC4 = 4;

    /// <summary>
    /// INIT means the next FillRandomBytes rebuilds the generator from the current seed.
    /// </summary>
    private const int STATE_INIT = 0;
    private const int STATE_READY = 1;

    private int m_iAlgorithm;
    private int m_iMin;
    private int m_iMax;
    private int m_iRandBytesLength;
    private int m_iOutputEncoding;
    private int m_iState;

    private IsaacGenerator m_isaac;
    private Rc4Generator m_rc4;
    private RandomNumberGenerator m_rngRandomNumberGenerator;
    internal System.Random PseudoRandom;
    private RNGCryptoServiceProvider m_prngCryptoServiceProvider;

    /// <summary>
    /// Seed bytes used by the ISAAC, RC4 and System.Random generators.
    /// </summary>
    private PemLineBuffer m_sRC4SArray = new PemLineBuffer();

    private BufferWriter m_diRandBytes = new BufferWriter();
    private BufferWriter m_diEncodedRandBytes = new BufferWriter();

    SeedSource m_ProviderInfo = null;

    public RandomGenerator(object parent, object coParent) : base(coParent)
    {
      if (parent is SeedSource)
      {
        m_ProviderInfo = (SeedSource)parent;
      }
      Reset();
      m_iOutputEncoding = 0;
    }

    /// <summary>
    /// Changing the algorithm forces a rebuild on the next fill; setting the same id keeps the
    /// running generator.
    /// </summary>
    public void SetAlgorithm(int iAlgorithm)
    {
      if (m_iAlgorithm != iAlgorithm)
      {
        ResetState();

        m_iAlgorithm = iAlgorithm;
      }
    }

    public void SetMaxValue(int iMax)
    {
      m_iMax = iMax;
    }

    public void SetMinValue(int iMin)
    {
      m_iMin = iMin;
    }

    public void SetRandBytesLength(int iRandBytesLength)
    {
      m_iRandBytesLength = iRandBytesLength;
    }

    /// <summary>
    /// Resets the state so the next fill reseeds from these bytes; a generator that is already
    /// running is rebuilt instead of continuing.
    /// </summary>
    public void AddSeed(byte[] sRC4SArray)
    {
      ResetState();
      m_sRC4SArray.T(sRC4SArray);
    }

    /// <summary>
    /// Rebuilds the encoded copy on every call from the current raw bytes and OutputEncoding, so
    /// changing the encoding between calls changes the result without drawing new random data.
    /// </summary>
    public byte[] GetResult()
    {
      m_diEncodedRandBytes.Clear();
      m_diEncodedRandBytes.SetBytes(CryptoHelpers.x(m_iOutputEncoding, m_diRandBytes.GetBytes(), 0, m_diRandBytes.Length()));

      byte[] retVal = m_diEncodedRandBytes.GetBytes();
      return retVal;
    }

    /// <summary>
    /// Rejects a negative length and builds the generator if needed. It then makes the buffer match
    /// RandBytesLength through PadTo, fills the buffer's bytes and stores them back. The FIPS
    /// checks are repeated here because the option can be switched on after the generator was
    /// built.
    /// </summary>
    public void FillRandomBytes()
    {
      if (m_iRandBytesLength < 0)
      {
        throw new CertificateException(105, "RandBytesLength must not be negative.");
      }

      if (m_iState == STATE_INIT)
      {
        InitState();
        m_iState = STATE_READY;
      }

      if (m_diRandBytes.Length() != m_iRandBytesLength)
        m_diRandBytes.PadTo(m_iRandBytesLength);

      byte[] temprb = m_diRandBytes.GetBytes();

      switch (m_iAlgorithm)
      {
        case ALG_L_RNG:
          CryptoHelper.FillNonZeroRange(m_rngRandomNumberGenerator, temprb, 0, temprb.Length);
          m_diRandBytes.WriteBytes(temprb, temprb.Length);
          break;
        case ALG_C_ISAAC:
          if (SessionBase.UseFipsCompliantApi)
            throw new CertificateException("ISAAC is not supported in FIPS compliant mode.");
          m_isaac.n(ref temprb);
          m_diRandBytes.SetBytes(temprb);
          break;
        case ALG_C_DOTNETRANDOM:
          PseudoRandom.NextBytes(temprb);
          m_diRandBytes.SetBytes(temprb);
          break;
        case ALG_C_CRYPTO_SERVICE_RNG:
          m_prngCryptoServiceProvider.GetBytes(temprb);
          m_diRandBytes.SetBytes(temprb);
          break;
        case ALG_C_RC4:
          if (SessionBase.UseFipsCompliantApi)
            throw new CertificateException("RC4Random is not supported in FIPS compliant mode.");
          m_rc4.GetBytes(temprb);
          m_diRandBytes.SetBytes(temprb);
          break;
        default:
          throw new CertificateException(101, "Unsupported algorithm.");
      }
    }

    /// <summary>
    /// RC4SArray can only be read: a write falls through to the empty return and changes nothing.
    /// OutputEncoding is read as text or stored through U().
    /// </summary>
    protected internal override string ApplyConfig(AttributeSource vProp)
    {
      if (vProp.A("RC4SArray"))
      {
        if (vProp.I())
        {
          PemLineBuffer temp = new PemLineBuffer();
          GetRC4SArray(temp);
          return temp.g() ?? "";
        }
      }
      else if (vProp.A("OutputEncoding"))
      {
        if (vProp.I())
          return m_iOutputEncoding.ToString();
        else
          m_iOutputEncoding = vProp.U();
      }
      else
      {
        return base.ApplyConfig(vProp);
      }
      return "";
    }

    /// <summary>
    /// The defaults are a 16-byte result, Min 0, Max 100 and no seed.
    /// </summary>
    protected internal void Reset()
    {
      ResetState();

      m_iMax = 100;
      m_iMin = 0;

      m_sRC4SArray.R();

      m_iRandBytesLength = 16;

      m_diRandBytes.Clear();
    }

    /// <summary>
    /// A seed supplied through AddSeed is kept. Only when the seed buffer's V() is not positive is
    /// CryptoHelpers.d called on it with 256, and that result persists for later rebuilds.
    /// </summary>
    private void SeedRandom()
    {
      if (m_sRC4SArray.V() <= 0)
      {
        CryptoHelpers.d(m_sRC4SArray, 256);
      }
    }

    /// <summary>
    /// Requires Min &lt; Max, so equal values such as 5 and 5 fail before any generator is built.
    /// For System.Random the seed is T() of the seed buffer, with ByteStringHelper.d over the seed
    /// bytes as the fallback when T() gives 0. An unknown id builds nothing here and is rejected
    /// later by FillRandomBytes.
    /// </summary>
    private void InitState()
    {
      if (m_iMin >= m_iMax)
      {
        throw new CertificateException(105, "Min must be less than max.");
      }

      SeedRandom();

      switch (m_iAlgorithm)
      {
        case ALG_C_ISAAC:
          if (SessionBase.UseFipsCompliantApi)
            throw new CertificateException("ISAAC is not supported in FIPS compliant mode.");

          if (m_isaac == null)
          {
            m_isaac = new IsaacGenerator();
          }

          m_isaac.k(m_sRC4SArray.e());
          break;
        case ALG_C_DOTNETRANDOM:
          {
            int seed = m_sRC4SArray.T();

            PseudoRandom = new System.Random((seed == 0) ? ByteStringHelper.d(m_sRC4SArray.e(), 0, m_sRC4SArray.V()) : seed);
          }
          break;
        case ALG_C_CRYPTO_SERVICE_RNG:
          m_prngCryptoServiceProvider = new RNGCryptoServiceProvider();
          break;
        case ALG_C_RC4:
          if (SessionBase.UseFipsCompliantApi)
            throw new CertificateException("RC4Random is not supported in FIPS compliant mode.");

          m_rc4 = new Rc4Generator();
          m_rc4.M(m_sRC4SArray.e());
          break;
        case ALG_L_RNG:
          m_rngRandomNumberGenerator = CryptoHelper.TryCreateRandomGenerator();
          break;
        default:
          break;
      }
    }

    private void ResetState()
    {
      m_iState = STATE_INIT;
    }

    /// <summary>
    /// Acts only for the RC4 algorithm; any other algorithm leaves the target untouched. Before the
    /// first fill, it builds a temporary Rc4Generator from the seed through M(), so reading the
    /// state does not advance m_rc4; after that it reads the live generator. Each state entry keeps
    /// its low 8 bits, so 0x1A3 becomes 0xA3, and the 256 bytes then go through CryptoHelpers.k.
    /// </summary>
    private void GetRC4SArray(PemLineBuffer sRC4SArray)
    {
      if (SessionBase.UseFipsCompliantApi)
        throw new CertificateException("RC4Random is not supported in FIPS compliant mode.");
      if (m_iAlgorithm == ALG_C_RC4)
      {
        int[] curState = null;

        Rc4Generator rc4 = new Rc4Generator();

        if (m_iState == STATE_INIT)
        {
          rc4.M(m_sRC4SArray.e());
          curState = rc4.g();
        }
        else
        {
          curState = m_rc4.g();
        }

        if (curState != null)
        {
          byte[] crc4SArray = new byte[256];

          for (int li_i = 0; li_i < 256; li_i++)
          {
            crc4SArray[li_i] = (byte)(curState[li_i] & 0xFF);
          }

          CryptoHelpers.k(crc4SArray, 256, sRC4SArray);
        }
      }
    }
  }
}
