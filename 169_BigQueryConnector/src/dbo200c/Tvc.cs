/*
 * Holds a name, an integer token and a type string. Its copy, equality, hashing, encoding, size
 * and merge routines share one rule: an empty string or a zero integer counts as unset. Unset
 * fields are left out of sX, add nothing in sV, leave the hash alone and never overwrite on merge.
 * Parsing reads tags 10, 16 and 26 into the three fields and keeps any other tag in
 * _unknownFields, which sX writes after the known fields.
 */
namespace dbo200c {
  internal sealed class Tvc : TTw<Tvc>, TTI, System.IEquatable<Tvc>, TTv<Tvc> {
    private static readonly TTZ<Tvc> _parser = new TTZ<Tvc>(() => new Tvc());
    private Tkk _unknownFields;
    
    public static TTZ<Tvc> Parser {
      get { return _parser; }
    }
    
    public static TDk Descriptor {
      get { return Tue.u().y()[27]; }
    }
    
    TDk TTI.r() {
      return Descriptor;
    }
    
    public Tvc() {
    }
    
    public Tvc(Tvc other) : this() {
      name_ = other.name_;
      oauthToken_ = other.oauthToken_;
      type_ = other.type_;
      _unknownFields = Tkk.x(other._unknownFields);
    }
    
    public Tvc sW() {
      return new Tvc(this);
    }
    
    private string name_ = "";
    public string Name {
      get { return name_; }
      set {
        name_ = TkN.v(value, "value");
      }
    }
    
    /// <summary>
    /// This is a plain int with no check in the setter. Zero is both the default and the unset
    /// marker, so a real value of 0 is never written out.
    /// </summary>
    private int oauthToken_;
    public int OauthToken {
      get { return oauthToken_; }
      set {
        oauthToken_ = value;
      }
    }
    
    private string type_ = "";
    public string Type {
      get { return type_; }
      set {
        type_ = TkN.v(value, "value");
      }
    }
    
    public override bool Equals(object other) {
      return Equals(other as Tvc);
    }
    
    public bool Equals(Tvc other) {
      if (object.ReferenceEquals(other, null)) {
        return false;
      }
      if (object.ReferenceEquals(other, this)) {
        return true;
      }
      if (Name != other.Name) return false;
      if (OauthToken != other.OauthToken) return false;
      if (Type != other.Type) return false;
      return Equals(_unknownFields, other._unknownFields);
    }
    
    public override int GetHashCode() {
      int hash = 1;
      if (Name.Length != 0) hash ^= Name.GetHashCode();
      // Example: with Name "", OauthToken 5, Type "" and no unknown fields, the hash is 1 ^
      // 5.GetHashCode(). An int hashes to itself, so this is 1 ^ 5 = 4.
      if (OauthToken != 0) hash ^= OauthToken.GetHashCode();
      if (Type.Length != 0) hash ^= Type.GetHashCode();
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
      if (OauthToken != 0) {
        // Tag 16 is field 2 with the varint wire type (2 << 3 | 0).
        output.ry(16);
        output.rg(OauthToken);
      }
      if (Type.Length != 0) {
        output.ry(26);
        output.rn(Type);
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
      if (OauthToken != 0) {
        // The 1 counts the tag byte, and TTB.F sizes the integer itself, matching the rg write in
        // sX.
        size += 1 + TTB.F(OauthToken);
      }
      if (Type.Length != 0) {
        size += 1 + TTB.o(Type);
      }
      if (_unknownFields != null) {
        size += _unknownFields.r();
      }
      return size;
    }
    
    public void sM(Tvc other) {
      if (other == null) {
        return;
      }
      if (other.Name.Length != 0) {
        Name = other.Name;
      }
      if (other.OauthToken != 0) {
        OauthToken = other.OauthToken;
      }
      if (other.Type.Length != 0) {
        Type = other.Type;
      }
      // Tkk.T combines the unknown fields of both instances, and the result replaces this
      // instance's field.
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
          case 16: {
            OauthToken = input.a();
            break;
          }
          case 26: {
            Type = input.Hc();
            break;
          }
        }
      }
    }
    
  }
  
}
