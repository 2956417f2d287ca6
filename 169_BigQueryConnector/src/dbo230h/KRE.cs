using System;

namespace dbo230h
{
  /// <summary>
  /// Class to represent Integer types.
  ///
  /// Integer types come in 2 major representations:
  ///
  /// Signed or Unsigned.
  ///
  /// There are 4 size options 8, 16, 32 and 64 bits.
  /// </summary>
  internal class KRE : KtD
  {

    /// <summary>indicates that signedness and bitWidth are cached </summary>
    private bool isFixed;
    /// <summary>get/set cached bitWidth </summary>
    private int fixedBitWidth;
    /// <summary>get/set cached signedness </summary>
    private bool fixedSigned;

    /// <param name="node"> the field node </param>
    public KRE(Ktu node) : base(node)
    {
      // Reads the type table here, so a null node would throw.
      base.E = node.Q();
    }

    private KRE() : base(null)
    {
    }

    /// <summary>
    /// Builds an integer type without a node, with the width and signedness fixed instead of read
    /// from a type table.
    /// </summary>
    public static KRE E(bool signed, int bitWidth)
    {
      KRE rp = new KRE();
      rp.isFixed = true;
      rp.fixedSigned = signed;
      rp.fixedBitWidth = bitWidth;
      KRE result = rp;
      return result;
    }

    /// <param name="intTypeTable">Flatbuffer intTypeTable</param>
    public static KRE E(KtW intTypeTable)
    {
      // Uses an index type table that sits outside any field node; L stays null.
      KRE rp = new KRE();
      ((KtD)rp).E = intTypeTable;
      KRE result = rp;
      return result;
    }

    /// <summary>
    /// Creates the signed or unsigned typed array for this integer type.
    /// </summary>
    public override KRO Lj()
    {
      KRO rp;
      // Signed types use KRt; unsigned use KRR.
      if (c())
      {
        rp = new KRt(L, X());
      }
      else
      {
        rp = new KRR(L, X());
      }
      return rp;
    }

    protected internal override int eV(int schemaVersion)
    {
      int bitWidth = X();
      bool signed = c();
      int rp;
      int x = bitWidth;
      // Only widths 8, 16, 32 and 64 are accepted; an absent width reads as 0 and throws.
      switch (x)
      {
        case 8:
          rp = Int8TypeId(schemaVersion, signed);
          break;
        case 16:
          rp = Int16TypeId(schemaVersion, signed);
          break;
        case 32:
          rp = Int32TypeId(schemaVersion, signed);
          break;
        case 64:
          rp = Int64TypeId(schemaVersion, signed);
          break;
        default:
          throw new System.ArgumentException("Unsupported INT bit width: " + bitWidth);
      }
      return rp;
    }

    /// <summary>
    /// Gets the buffer bit size BitWidth per the Datatype arrow format for an integer.
    /// </summary>
    /// <returns> the bit width (bitsize) which is used to calculate the stride. </returns>
    public int X()
    {
      int rp;
      if (isFixed)
      {
        rp = fixedBitWidth;
      }
      else
      {
        int offset = base.E.W(4);
        // An absent bitWidth reads as 0.
        rp = offset != 0 ? KCR.T(base.E.j, offset + base.E.t) : 0;
      }
      return rp;
    }

    /// <summary>
    /// Gets an indication of whether the data in question is signed or Unsigned.
    /// </summary>
    /// <returns> true if the data is signed. </returns>
    public bool c()
    {
      bool rp;
      if (isFixed)
      {
        rp = fixedSigned;
      }
      else
      {
        int offset = base.E.W(6);
        // An absent signed flag means unsigned.
        rp = offset != 0 && base.E.j[offset + base.E.t] != 0;
      }
      return rp;
    }

    /// <summary>
    /// Gets the type id for the specific Datatype.
    /// </summary>
    /// <param name="schemaVersion"> the Flatbuffer schema version. </param>
    /// <param name="signed"> is the data signed or unsigned. </param>
    /// <returns> the type id for this data. </returns>
    private int Int8TypeId(int schemaVersion, bool signed)
    {
      int rp;
      switch (schemaVersion)
      {
        case 1:
          // Signed ids stay the same across versions, while the unsigned ids move with each
          // version; for example, unsigned 8-bit is 20, 24, 26 and 28 in versions 1 to 4.
          rp = signed ? 2 : 20;
          break;
        case 2:
          rp = signed ? 2 : 24;
          break;
        case 3:
          rp = signed ? 2 : 26;
          break;
        case 4:
          rp = signed ? 2 : 28;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + schemaVersion + ".");
      }
      return rp;
    }

    private int Int16TypeId(int schemaVersion, bool signed)
    {
      int rp;
      switch (schemaVersion)
      {
        case 1:
          rp = signed ? 3 : 21;
          break;
        case 2:
          rp = signed ? 3 : 25;
          break;
        case 3:
          rp = signed ? 3 : 27;
          break;
        case 4:
          rp = signed ? 3 : 29;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + schemaVersion + ".");
      }
      return rp;
    }

    private int Int32TypeId(int schemaVersion, bool signed)
    {
      int rp;
      switch (schemaVersion)
      {
        case 1:
          rp = signed ? 4 : 22;
          break;
        case 2:
          rp = signed ? 4 : 26;
          break;
        case 3:
          rp = signed ? 4 : 28;
          break;
        case 4:
          rp = signed ? 4 : 30;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + schemaVersion + ".");
      }
      return rp;
    }

    private int Int64TypeId(int schemaVersion, bool signed)
    {
      int rp;

      switch (schemaVersion)
      {
        case 1:
          rp = signed ? 5 : 23;
          break;
        case 2:
          rp = signed ? 5 : 27;
          break;
        case 3:
          rp = signed ? 5 : 29;
          break;
        case 4:
          rp = signed ? 5 : 31;
          break;
        default:
          throw new PP("Arrow", "Unknown schema version: " + schemaVersion + ".");
      }
      return rp;
    }
  }
}
