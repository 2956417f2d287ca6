/*
 * Holds a tag string, an integer project number, a user string, a Tuo kind and an update flag,
 * with copy, equality, hashing, encoding, size, merge and parsing. Every routine uses the same
 * unset test for each field: an empty string, a zero integer, Tuo.h for the kind and false for the
 * flag. Unset fields are not written, not sized, not hashed and do not overwrite on merge, so sX
 * and sV must keep identical conditions for the size to match the bytes written. Parsing maps tags
 * 10, 16, 26, 32 and 48 to the five fields and keeps any other tag in _unknownFields.
 */
namespace dbo200c {
  internal sealed class Tvw : TTw<Tvw>, TTI, System.IEquatable<Tvw>, TTv<Tvw> {
    /// <summary>
    /// This parser instance is returned by Parser and builds each instance from the parameterless
    /// constructor.
    /// </summary>
    private static readonly TTZ<Tvw> deserializer = new TTZ<Tvw>(() => new Tvw());
    private Tkk _unknownFields;
    
    public static TTZ<Tvw> Parser {
      get { return deserializer; }
    }
    
    public static TDk Descriptor {
      get { return Tue.u().y()[19]; }
    }
    
    TDk TTI.r() {
      return Descriptor;
    }
    
    public Tvw() {
    }
    
    public Tvw(Tvw other) : this() {
      tag_ = other.tag_;
      projectNumber_ = other.projectNumber_;
      user_ = other.user_;
      kind_ = other.kind_;
      updateRequest_ = other.updateRequest_;
      _unknownFields = Tkk.x(other._unknownFields);
    }
    
    public Tvw sW() {
      return new Tvw(this);
    }
    
    private string tag_ = "";
    public string Tag {
      get { return tag_; }
      set {
        tag_ = TkN.v(value, "value");
      }
    }
    
    /// <summary>
    /// This is a plain int, and 0 doubles as the unset value, so a project number of 0 is never
    /// written.
    /// </summary>
    private int projectNumber_;
    public int ProjectNumber {
      get { return projectNumber_; }
      set {
        projectNumber_ = value;
      }
    }
    
    private string user_ = "";
    public string User {
      get { return user_; }
      set {
        user_ = TkN.v(value, "value");
      }
    }
    
    /// <summary>
    /// Tuo.h is both the default and the unset marker, so a kind equal to it is never written.
    /// </summary>
    private Tuo kind_ = Tuo.h;
    public Tuo Kind {
      get { return kind_; }
      set {
        kind_ = value;
      }
    }
    
    private bool updateRequest_;
    public bool UpdateRequest {
      get { return updateRequest_; }
      set {
        updateRequest_ = value;
      }
    }
    
    public override bool Equals(object other) {
      return Equals(other as Tvw);
    }
    
    public bool Equals(Tvw other) {
      if (object.ReferenceEquals(other, null)) {
        return false;
      }
      if (object.ReferenceEquals(other, this)) {
        return true;
      }
      if (Tag != other.Tag) return false;
      if (ProjectNumber != other.ProjectNumber) return false;
      if (User != other.User) return false;
      if (Kind != other.Kind) return false;
      if (UpdateRequest != other.UpdateRequest) return false;
      return Equals(_unknownFields, other._unknownFields);
    }
    
    public override int GetHashCode() {
      int hash = 1;
      if (Tag.Length != 0) hash ^= Tag.GetHashCode();
      if (ProjectNumber != 0) hash ^= ProjectNumber.GetHashCode();
      if (User.Length != 0) hash ^= User.GetHashCode();
      if (Kind != Tuo.h) hash ^= Kind.GetHashCode();
      // Example: an instance whose only set field is UpdateRequest = true hashes to 1 ^
      // true.GetHashCode(), and with no unknown fields nothing else is mixed in.
      if (UpdateRequest != false) hash ^= UpdateRequest.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }
    
    public override string ToString() {
      return TTg.w(this);
    }
    
    public void sX(TTB output) {
      if (Tag.Length != 0) {
        output.ry(10);
        output.rn(Tag);
      }
      if (ProjectNumber != 0) {
        // Tag 16 is field 2 with the varint wire type (2 << 3 | 0).
        output.ry(16);
        output.rg(ProjectNumber);
      }
      if (User.Length != 0) {
        output.ry(26);
        output.rn(User);
      }
      if (Kind != Tuo.h) {
        // Tag 32 is field 4 with the varint wire type (4 << 3 | 0), and the kind is written as its
        // int value.
        output.ry(32);
        output.rX((int) Kind);
      }
      if (UpdateRequest != false) {
        // Tag 48 is field 6, varint (6 << 3 | 0). This write is only reached when the flag is
        // true.
        output.ry(48);
        output.rP(UpdateRequest);
      }
      if (_unknownFields != null) {
        _unknownFields.g(output);
      }
    }
    
    public int sV() {
      int size = 0;
      if (Tag.Length != 0) {
        size += 1 + TTB.o(Tag);
      }
      if (ProjectNumber != 0) {
        size += 1 + TTB.F(ProjectNumber);
      }
      if (User.Length != 0) {
        size += 1 + TTB.o(User);
      }
      if (Kind != Tuo.h) {
        // The kind is sized from its int value, matching the cast used in sX.
        size += 1 + TTB.w((int) Kind);
      }
      if (UpdateRequest != false) {
        // One byte for the tag and one for the flag value, so a set flag always adds exactly 2 to
        // the size.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.r();
      }
      return size;
    }
    
    public void sM(Tvw other) {
      if (other == null) {
        return;
      }
      if (other.Tag.Length != 0) {
        Tag = other.Tag;
      }
      if (other.ProjectNumber != 0) {
        ProjectNumber = other.ProjectNumber;
      }
      if (other.User.Length != 0) {
        User = other.User;
      }
      // A kind equal to Tuo.h in the other instance is treated as unset, so it never resets this
      // instance's kind back to the default.
      if (other.Kind != Tuo.h) {
        Kind = other.Kind;
      }
      if (other.UpdateRequest != false) {
        UpdateRequest = other.UpdateRequest;
      }
      // Known fields are merged first, then the unknown fields of both instances are combined by
      // Tkk.T.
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
            Tag = input.Hc();
            break;
          }
          case 16: {
            ProjectNumber = input.a();
            break;
          }
          case 26: {
            User = input.Hc();
            break;
          }
          case 32: {
            // The raw int is cast to Tuo and stored straight into the field. C# allows such a cast
            // for any int, so a number outside the declared members is kept as it is.
            kind_ = (Tuo) input.Hu();
            break;
          }
          case 48: {
            // A repeated tag 48 overwrites the flag, so the last value in the input wins.
            UpdateRequest = input.Hi();
            break;
          }
        }
      }
    }
    
  }
  
}
