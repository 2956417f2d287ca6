namespace dbo230h {

  /// <summary>
  /// Generated protocol message with three fields: an int under tag 8 (field 1, varint), a string
  /// under tag 18 (field 2, length-delimited) and a repeated message under tag 26 (field 3).
  /// </summary>
  internal sealed class Kth : Klm<Kth>, Klj, System.IEquatable<Kth>, Klt<Kth> {
    private static readonly Kva<Kth> parserInstance = new Kva<Kth>(() => new Kth());
    /// <summary>
    /// Codec for field 3; 26 is field number 3 shifted left by 3, ORed with wire type 2, so each
    /// element is written length-delimited.
    /// </summary>
    private static readonly Kli<Kiq> mapCodec = Klf.X<Kiq>(26u, Kiq.q);
    private Kvv unknownFields;
    private int intField = 0;
    /// <summary>
    /// Starts as an empty string rather than null, so the Length checks in Lq, eS and GetHashCode
    /// never see null.
    /// </summary>
    private string stringField = "";
    private readonly Kvm<Kiq> mapField = new Kvm<Kiq>();

    public static Kva<Kth> a { get { return parserInstance; } }

    public static Kfv g {
      get { return global::dbo230h.KtS.m().G()[0]; }
    }

    Kfv Klj.v() {
      return g;
    }

    public Kth() {
    }

    /// <summary>
    /// Creates a deep clone of the given object.
    /// </summary>
    public Kth(Kth other) : this() {
      // The string is immutable, so sharing it is enough; the repeated field and the unknown
      // fields are cloned so the copy never shares mutable state.
      intField = other.intField;
      stringField = other.stringField;
      mapField = other.mapField.LS();
      unknownFields = Kvv.X(other.unknownFields);
    }
    
    /// <summary>
    /// Creates a deep clone of this object.
    /// </summary>
    public Kth LS() {
      Kth clone = new Kth(this);
      return clone;
    }

    public int C {
      get {
        int value = intField;
        return value;
      }
      set {
        intField = value;
      }
    }

    public string S {
      get {
        string value = stringField;
        return value;
      }
      set {
        // Null is rejected here so the empty-string invariant on stringField holds.
        stringField = Kvu.k(value, "value");
      }
    }

    public Kvm<Kiq> A {
      get {
        Kvm<Kiq> value = mapField;
        return value;
      }
    }
    
    /// <summary>
    /// Checks equality with another object.
    /// </summary>
    public override bool Equals(object other) {
      return Equals(other as Kth);
    }

    public bool Equals(Kth other) {
      if (object.ReferenceEquals(other, null)) {
        return false;
      }
      if (object.ReferenceEquals(other, this)) {
        return true;
      }
      if (C != other.C) return false;
      if (S != other.S) return false;
      if (!mapField.Equals(other.mapField)) return false;
      return object.Equals(unknownFields, other.unknownFields);
    }
    
    /// <summary>
    /// Gets the hash code value for the object.
    /// </summary>
    public override int GetHashCode() {
      // Default values (0 and "") are skipped so an unset field hashes the same as one explicitly
      // set to its default.
      int hash = 1;
      if (C != 0) {
        hash ^= C.GetHashCode();
      }
      if (S.Length != 0) {
        hash ^= S.GetHashCode();
      }
      hash ^= mapField.GetHashCode();
      if (unknownFields != null) {
        hash ^= unknownFields.GetHashCode();
      }
      return hash;
    }
    
    /// <summary>
    /// Converts to JSON representation.
    /// </summary>
    /// <returns>Text output.</returns>
    public override string ToString() {
      return Kvh.c(this);
    }
    
    /// <summary>
    /// Writes the data to the given coded output stream.
    /// </summary>
    public void eS(KlY output) {
      // Fields equal to their default are not written at all; tag 8 is field 1 with wire type 0
      // (varint).
      if (C != 0) {
        output.aW(8);
        output.hE(C);
      }
      if (S.Length != 0) {
        output.aW(18);
        output.hN(S);
      }
      mapField.X(output, mapCodec);
      if (unknownFields != null) {
        unknownFields.J(output);
      }
    }

    /// <summary>
    /// Calculates the size of the data, as if it was serialized to a byte array.
    /// </summary>
    public int Lq() {
      int size = 0;
      if (C != 0) {
        // One byte for the tag plus the varint size of the value; this must match what eS writes,
        // or the length prefixes would be wrong.
        size += 1 + KlY.B(C);
      }
      if (S.Length != 0) {
        size += 1 + KlY.O(S);
      }
      size += mapField.v(mapCodec);
      if (unknownFields != null) {
        size += unknownFields.H();
      }
      return size;
    }

    /// <summary>
    /// Merges another message into this one.
    /// </summary>
    public void er(Kth other) {
      // A null source merges as a no-op.
      if (other == null) {
        return;
      }
      // A default value in the source never overwrites a value already set here.
      if (other.C != 0) {
        C = other.C;
      }
      if (other.S.Length != 0) {
        S = other.S;
      }
      // Repeated elements are appended, not replaced.
      mapField.Y(other.mapField);
      unknownFields = Kvv.Q(unknownFields, other.unknownFields);
    }

    /// <summary>
    /// Merges in the data from the specified coded input stream.
    /// </summary>
    public void er(Klv input) {
      uint tag;
      // A tag of 0 marks the end of the input.
      while ((tag = input.c()) != 0) {
        switch(tag) {
            // Unrecognised tags are kept in unknownFields so they survive a round trip through eS.
            default: {
              unknownFields = Kvv.U(unknownFields, input);
              break;
            }
            case 8: {
              C = input.R();
              break;
            }
            case 18: {
              S = input.E();
              break;
            }
            case 26: {
              // Each occurrence of tag 26 adds one element to the repeated field.
              mapField.H(input, mapCodec);
              break;
            }
        }
      }
    }
    
  }
  
}
