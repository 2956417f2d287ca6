/*
 * Turns DSA key specs into key objects and serializes those keys into nested byte encodings. iF
 * and iM check the spec's type and wrap it in DsaPublicKey or DsaPrivateKey. Each key copies its
 * value and builds its own DsaParameters from the spec's three parameters. Cr nests writer output:
 * the parameters go inside an algorithm block, which is followed by the key value. Equality
 * compares all three parameters plus the key value, while hash codes use the key value alone.
 */
#region Using directives

using System;

#endregion

namespace rro150h
{
  internal sealed class EEX : EXJ
  {
    /// <summary>
    /// The private value and parameters are read once from an EEh in the constructor, and no member
    /// shown here reassigns them.
    /// </summary>
    private sealed class DsaPrivateKey : EXY, EXP, EXm, EXv
    {
      private EXE privateValue = null;
      private EXR parameters = null;

      internal DsaPrivateKey(EEh spec)
      {
        this.privateValue = spec.a();
        this.parameters = new EEX.DsaParameters(spec.y(), spec.u(), spec.o());
      }

      public EXE VK()
      {
        return this.privateValue;
      }

      public EXR Vi()
      {
        return this.parameters;
      }

      /// <summary>
      /// Four writer passes, each feeding its fE bytes into the next: the three parameters, then
      /// the identifier string with those bytes, then the private value alone, then a 0 followed by
      /// the algorithm and key bytes, finished with fW.
      /// </summary>
      public byte[] Cr()
      {
        XQh writer = new XQh();
        writer.c(this.parameters.VX().I(), 2);
        writer.c(this.parameters.VC().I(), 2);
        writer.c(this.parameters.VV().I(), 2);
        byte[] parameterBytes = writer.fE();
        writer = new XQh();
        writer.G("1.2.840.10040.4.1");
        writer.c(parameterBytes, 48);
        byte[] algorithmBytes = writer.fE();
        writer = new XQh();
        writer.c(this.privateValue.I(), 2);
        byte[] keyBytes = writer.fE();
        writer = new XQh();
        writer.u(0);
        writer.c(algorithmBytes, 48);
        writer.c(keyBytes, 4);
        writer.fW();
        byte[] result = writer.fE();
        return result;
      }

      /// <summary>
      /// Hashing only the private value stays consistent with Equals, because keys that compare
      /// equal always have equal private values.
      /// </summary>
      public override int GetHashCode()
      {
        int result = this.privateValue.GetHashCode();
        return result;
      }

      public override bool Equals(object that)
      {
        bool result;
        // Any EXY can compare equal, not just this class, since the comparison reads the other key
        // only through Vi and VK; a null argument fails the type check and returns false.
        if (!(that is EXY))
        {
          result = false;
        }
        else
        {
          EXY other = (EXY) that;
          EXR otherParameters = other.Vi();
          result = otherParameters.VX().Equals(this.parameters.VX()) && otherParameters.VC().Equals(this.parameters.VC()) && otherParameters.VV().Equals(this.parameters.VV()) && other.VK().Equals(this.privateValue);
        }
        return result;
      }
    }
    /// <summary>
    /// An immutable triple; each key builds its own instance rather than sharing the spec's
    /// objects.
    /// </summary>
    private sealed class DsaParameters : EXR
    {
      private EXE prime = null;
      private EXE subPrime = null;
      private EXE generator = null;

      internal DsaParameters(EXE prime, EXE subPrime, EXE generator)
      {
        this.prime = prime;
        this.subPrime = subPrime;
        this.generator = generator;
      }

      public EXE VX()
      {
        return this.prime;
      }

      public EXE VC()
      {
        return this.subPrime;
      }

      public EXE VV()
      {
        return this.generator;
      }
    }
    private sealed class DsaPublicKey : EXI, EXP, EXf, EXv
    {
      private EXE publicValue = null;
      private EXR parameters = null;

      internal DsaPublicKey(EXz spec)
        : base()
      {
        this.publicValue = spec.w();
        this.parameters = new EEX.DsaParameters(spec.H(), spec.f(), spec.B());
      }

      public EXE VL()
      {
        return this.publicValue;
      }

      public EXR Vi()
      {
        return this.parameters;
      }

      /// <summary>
      /// Same parameter and algorithm passes as the private key; the public value's bytes are then
      /// placed one byte into a longer array, which is written after the algorithm bytes.
      /// </summary>
      public byte[] Cr()
      {
        XQh writer = new XQh();
        writer.c(this.parameters.VX().I(), 2);
        writer.c(this.parameters.VC().I(), 2);
        writer.c(this.parameters.VV().I(), 2);
        byte[] parameterBytes = writer.fE();
        writer = new XQh();
        writer.G("1.2.840.10040.4.1");
        writer.c(parameterBytes, 48);
        byte[] algorithmBytes = writer.fE();
        writer = new XQh();
        writer.c(this.publicValue.I(), 2);
        byte[] value = writer.fE();
        // A 10-byte value gives an 11-byte array whose bytes 1 to 10 come from value; byte 0 keeps
        // the zero every new array starts with.
        byte[] bitString = new byte[value.Length + 1];
        Array.Copy(value, 0, bitString, 1, value.Length);
        value[0] = 0;
        writer = new XQh();
        writer.c(algorithmBytes, 48);
        writer.c(bitString, 3);
        writer.fW();
        byte[] result = writer.fE();
        return result;
      }

      public override int GetHashCode()
      {
        int result = this.publicValue.GetHashCode();
        return result;
      }

      public override bool Equals(object that)
      {
        bool result;
        if (!(that is EXI))
        {
          result = false;
        }
        else
        {
          EXI other = (EXI) that;
          EXR otherParameters = other.Vi();
          result = otherParameters.VX().Equals(this.parameters.VX()) && otherParameters.VC().Equals(this.parameters.VC()) && otherParameters.VV().Equals(this.parameters.VV()) && other.VL().Equals(this.publicValue);
        }
        return result;
      }
    }
    /// <summary>
    /// Passes a null name to the base class.
    /// </summary>
    internal EEX()
      : base(null)
    {
    }

    internal EEX(string name)
      : base(name)
    {
    }

    /// <summary>
    /// Anything other than an EXz throws, including null, because the is test is false for null.
    /// </summary>
    public override EXf iF(EXK key)
    {
      if (!(key is EXz))
        throw new Exception("KeySpec must be a DSA public key spec.");
      EXf result = new EEX.DsaPublicKey((EXz) key);
      return result;
    }

    /// <summary>
    /// Accepts only an EEh; any other spec, or null, throws.
    /// </summary>
    public override EXm iM(EXK key)
    {
      if (!(key is EEh))
        throw new Exception("KeySpec must be a DSA public key spec.");
      EXm result = new EEX.DsaPrivateKey((EEh) key);
      return result;
    }
  }

  /// <summary>
  /// iM reads a as the private value and y, u, o, in that order, as prime, subprime and generator.
  /// </summary>
  internal sealed class EEh : EXK
  {
    private EXE privateValue = null;
    private EXE prime = null;
    private EXE subPrime = null;
    private EXE generator = null;

    public EEh(EXE privateValue, EXE prime, EXE subPrime, EXE generator)
    {
      this.privateValue = privateValue;
      this.prime = prime;
      this.subPrime = subPrime;
      this.generator = generator;
    }

    public EXE a()
    {
      return this.privateValue;
    }

    public EXE y()
    {
      return this.prime;
    }

    public EXE u()
    {
      return this.subPrime;
    }

    public EXE o()
    {
      return this.generator;
    }
  }
}
