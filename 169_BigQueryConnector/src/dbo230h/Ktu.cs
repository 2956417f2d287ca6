using System;
using System.Linq;

namespace dbo230h
{
  /// <summary>
  /// Arrow Record Batch File Field Node Information (From Flatbuffer Definition).
  /// </summary>
  internal class Ktu : KtW
  {
    /// <summary>Meta-Data - offset of the field node within the Parent </summary>
    private int fieldIndex;

    /// <param name="fieldIndex"> Index within current record batch starts at 0. </param>
    /// <param name="b"> starting byte within the buffer </param>
    /// <param name="bytes"> containing the record data </param>
    public Ktu(int fieldIndex, int b, byte[] bytes) : base(b, bytes)
    {
      this.fieldIndex = fieldIndex;
    }

    /// <summary>
    /// Gets the Field Index within the container.
    /// </summary>
    /// <returns> the fieldIndex </returns>
    public int H()
    {
      int a = this.fieldIndex;
      return a;
    }

    /// <summary>
    /// Gets the name of the field.
    /// </summary>
    /// <returns> a {@code String} name of the field. </returns>
    public string k()
    {
      int offset = this.W(4);
      string name = offset != 0 ? this.E(offset + this.t) : null;
      return name;
    }

    /// <summary>
    /// Gets an indication of whether the Field accepts nulls or not.
    /// </summary>
    /// <returns> {@code true} if the column accepts nulls, {@code false} otherwise </returns>
    public bool B()
    {
      int offset = this.W(6);
      // An absent nullable field means not nullable.
      bool nullable = offset != 0 && j[offset + this.t] != 0;
      return nullable;
    }

    /// <summary>
    /// Gets the Type ID per the arrow native type listing.
    ///
    ///  1 is NULL
    ///  2 is INT
    ///  3 is FLOATING_POINT
    ///  4 is BINARY
    ///  5 is UTF-8
    ///  6 is BOOL
    ///  7 is DECIMAL
    ///  8 is DATE
    ///  9 is TIME
    ///  10 is TIMESTAMP
    ///  11 is INTERVAL
    ///  12 is LIST
    ///  13 is STRUCT_
    ///  14 is UNION
    ///  15 is FIXED_SIZE_BINARY
    ///  16 is FIXED_SIZE_LIST
    ///  17 is MAP
    ///  18 is DURATION
    ///  19 is LARGE_BINARY
    ///  20 is LARGE_LIST
    ///  21 is LARGE_UTF8
    /// </summary>
    /// <returns> a byte containing the type ID. </returns>
    public byte R()
    {
      int offset = this.W(8);
      // An absent type byte gives 0, which KtD.Y rejects as unsupported.
      byte type = offset != 0 ? j[offset + this.t] : (byte)0;
      return type;
    }

    // The user is expected to be aware of the proper type to invoke once they have determined
    // the specific value from the type id flag.

    /// <summary>
    /// Gets the type table of this field node.
    /// </summary>
    /// <returns> a flatbuffer representation of the metadata to construct the type. </returns>
    public KtW Q()
    {
      int offset = this.W(10);
      KtW rp = offset != 0 ? l(offset) : null;
      return rp;
    }

    // Get the dictionary information (if exists) for this Node.
    public KtG s()
    {
      // An absent slot gives null, which marks the field as not dictionary encoded.
      int offset = this.W(12);
      KtG dict;
      if (offset == 0)
      {
        dict = null;
      }
      else
      {
        dict = new KtG();
        dict.X(this.P(offset + this.t), j);
      }
      return dict;
    }

    // Gets the children nodes within this node (Flatbuffer standard structure)
    // @return the children.
    public int J()
    {
      int offset = this.W(14);
      int rp = offset != 0 ? N(offset) : 0;
      return rp;
    }

    public Ktu F(int j)
    {
      int offset = this.W(14);
      Ktu field;
      if (offset == 0)
      {
        field = null;
      }
      else
      {
        // Children inherit the parent's fieldIndex.
        field = new Ktu(this.fieldIndex, this.P(G(offset) + j * 4), this.j);
      }
      return field;
    }
  }

}
