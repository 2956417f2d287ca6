/*
 * Holds a name string and an ordinal position of type TTT, with copy, equality, hashing, sizing,
 * writing, merging and parsing. Each of these treats an empty Name, and an OrdinalPosition whose
 * J() returns 0, as unset. An unset value is not written, not counted in the size, not mixed into
 * the hash, and does not overwrite anything on merge. Unrecognised tags read in sM are kept in
 * _unknownFields and written back after the known fields.
 */
namespace dbo200c {
  internal sealed partial class TvL : TTw<TvL>, TTI, System.IEquatable<TvL>, TTv<TvL> {
    private static readonly TTZ<TvL> _parser = new TTZ<TvL>(() => new TvL());
    private Tkk _unknownFields;
    
    public static TTZ<TvL> Parser {
      get { return _parser; }
    }
    
    public static TDk Descriptor {
      get { return Tue.u().y()[24]; }
    }
    
    public TvL() {
    }
    
    public TvL(TvL other) : this() {
      name_ = other.name_;
      ordinalPosition_ = other.ordinalPosition_;
      _unknownFields = Tkk.x(other._unknownFields);
    }
    
    public TvL sW() {
      return new TvL(this);
    }
    
    private string name_ = "";
    public string Name {
      get { return name_; }
      set {
        name_ = TkN.v(value, "value");
      }
    }
    
    /// <summary>
    /// The field starts from TTT.F(), so the J() checks below have a value to test on a freshly
    /// built instance.
    /// </summary>
    private TTT ordinalPosition_ = TTT.F();
    public TTT OrdinalPosition {
      get { return ordinalPosition_; }
      set {
        ordinalPosition_ = TkN.v(value, "value");
      }
    }
    
    public override bool Equals(object other) {
      return Equals(other as TvL);
    }
    
    public bool Equals(TvL other) {
      if (object.ReferenceEquals(other, null)) {
        return false;
      }
      if (object.ReferenceEquals(other, this)) {
        return true;
      }
      if (Name != other.Name) return false;
      // This uses != on TTT, so whether it compares values or references depends on how TTT
      // defines that operator.
      if (OrdinalPosition != other.OrdinalPosition) return false;
      return Equals(_unknownFields, other._unknownFields);
    }
    
    public override int GetHashCode() {
      int hash = 1;
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      // This is the same J() != 0 test used by sX, sV and merge, so a position that is never
      // written also leaves the hash unchanged.
      if (OrdinalPosition.J() != 0) hash ^= OrdinalPosition.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }
    
    public override string ToString() {
      return TTg.w(this);
    }
    
    public void sX(TTB output) {
      if (Name.Length != 0) {
        output.ry(10);
        output.rn(Name);
      }
      if (OrdinalPosition.J() != 0) {
        // Tag 18 is field 2, length-delimited, and it is written before ra writes the value.
        output.ry(18);
        output.ra(OrdinalPosition);
      }
      if (_unknownFields != null) {
        _unknownFields.g(output);
      }
    }
    
    public int sV() {
      int size = 0;
      if (Name.Length != 0) {
        size += 1 + TTB.o(Name);
      }
      if (OrdinalPosition.J() != 0) {
        // The 1 counts the single tag byte, and TTB.u gives the size of the position itself.
        size += 1 + TTB.u(OrdinalPosition);
      }
      if (_unknownFields != null) {
        size += _unknownFields.r();
      }
      return size;
    }
    
    public void sM(TvL other) {
      if (other == null) {
        return;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.OrdinalPosition.J() != 0) {
        OrdinalPosition = other.OrdinalPosition;
      }
      _unknownFields = Tkk.T(_unknownFields, other._unknownFields);
    }
    
    public void sM(TTk input) {
      uint tag;
      while ((tag = input.u()) != 0) {
        switch(tag) {
          default:
            _unknownFields = Tkk.n(_unknownFields, input);
            break;
          case 10: {
            Name = input.Hc();
            break;
          }
          case 18: {
            // This is a plain assignment, so if tag 18 appears more than once in the input, the
            // last occurrence wins.
            OrdinalPosition = input.Ho();
            break;
          }
        }
      }
    }
    
  }
  
}
