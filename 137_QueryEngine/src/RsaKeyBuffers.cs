/*
 * Stores the parts of an RSA key as separate buffers and copies the non-empty ones into an
 * RSAParameters value, including the private parts only on request. Reset clears all eight parts,
 * and IsEmpty reports whether any part remains. The key format value is only stored for callers to
 * read back.
 */
using System.Security.Cryptography;

namespace QueryEngine
{
  internal sealed class RsaKeyBuffers : CertificateBase
  {
    private int m_iKeyFormat;

    private PemLineBuffer m_sExponent = new PemLineBuffer();
    private PemLineBuffer m_sModulus = new PemLineBuffer();
    private PemLineBuffer m_sP = new PemLineBuffer();
    private PemLineBuffer m_sQ = new PemLineBuffer();
    private PemLineBuffer m_sDP = new PemLineBuffer();
    private PemLineBuffer m_sDQ = new PemLineBuffer();
    private PemLineBuffer m_sInverseQ = new PemLineBuffer();
    private PemLineBuffer m_sD = new PemLineBuffer();

    public RsaKeyBuffers()
    {
      Reset();
      m_iKeyFormat = 0;
    }

    public byte[] GetExponent()
    {
      byte[] retVal = ToBytes(m_sExponent);
      return retVal;
    }

    public byte[] GetModulus()
    {
      byte[] retVal = ToBytes(m_sModulus);
      return retVal;
    }

    public byte[] GetSecondPrime()
    {
      byte[] retVal = ToBytes(m_sQ);
      return retVal;
    }

    public byte[] GetPrime()
    {
      byte[] retVal = ToBytes(m_sP);
      return retVal;
    }

    public byte[] GetDp()
    {
      byte[] retVal = ToBytes(m_sDP);
      return retVal;
    }

    public byte[] GetDq()
    {
      byte[] retVal = ToBytes(m_sDQ);
      return retVal;
    }

    public byte[] GetInverseQ()
    {
      byte[] retVal = ToBytes(m_sInverseQ);
      return retVal;
    }

    public byte[] GetD()
    {
      byte[] retVal = ToBytes(m_sD);
      return retVal;
    }

    public int GetKeyFormat()
    {
      int retVal = m_iKeyFormat;
      return retVal;
    }

    public void SetKeyFormat(int iKeyFormat)
    {
      m_iKeyFormat = iKeyFormat;
    }

    public void FillParameters(ref RSAParameters rp)
    {
      FillParametersSelective(ref rp, true);
    }

    /// <summary>
    /// Only parts whose V() is positive are assigned, so fields already set in rp survive when the
    /// matching buffer is empty; a public-only key, for example, leaves D, P and Q as they were
    /// passed in. NormalizeRsaParameters runs on the result either way.
    /// </summary>
    public void FillParametersSelective(ref RSAParameters rp, bool bIncludePrivate)
    {
      if (m_sExponent.V() > 0)
      {
        rp.Exponent = GetExponent();
      }

      if (m_sModulus.V() > 0)
      {
        rp.Modulus = GetModulus();
      }

      if (bIncludePrivate)
      {
        if (m_sD.V() > 0)
        {
          rp.D = GetD();
        }

        if (m_sP.V() > 0)
        {
          rp.P = GetPrime();
        }

        if (m_sQ.V() > 0)
        {
          rp.Q = GetSecondPrime();
        }

        if (m_sDP.V() > 0)
        {
          rp.DP = GetDp();
        }

        if (m_sDQ.V() > 0)
        {
          rp.DQ = GetDq();
        }

        if (m_sInverseQ.V() > 0)
        {
          rp.InverseQ = GetInverseQ();
        }
      }

      CryptoHelper.NormalizeRsaParameters(ref rp);
    }

    public void Reset()
    {
      m_sExponent.R();
      m_sModulus.R();
      m_sP.R();
      m_sQ.R();
      m_sDP.R();
      m_sDQ.R();
      m_sInverseQ.R();
      m_sD.R();
    }

    /// <summary>
    /// True only when all eight buffers report a V() of zero or less.
    /// </summary>
    public bool IsEmpty()
    {
      bool bHasKeys = m_sModulus.V() > 0 || m_sExponent.V() > 0 || m_sP.V() > 0 || m_sQ.V() > 0 || m_sDP.V() > 0 || m_sDQ.V() > 0 || m_sInverseQ.V() > 0 || m_sD.V() > 0;

      return !bHasKeys;
    }

    private byte[] ToBytes(PemLineBuffer buffer)
    {
      byte[] retVal = buffer.e();
      return retVal;
    }

    /// <summary>
    /// MemberwiseClone copies field references, so the clone shares its eight buffers with the
    /// original and changes made through either one reach the same buffers.
    /// </summary>
    public override object Clone()
    {
      object retVal = MemberwiseClone();
      return retVal;
    }
  }
}
