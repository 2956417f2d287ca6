/*
 * Wraps a single project number string, with copy, equality, hashing, encoding, size and merge
 * built around it. An empty string is the unset state: it is skipped when writing, adds nothing to
 * the size or hash, and never replaces a value during merge. Parsing assigns tag 10 to the number
 * and keeps every other tag in _unknownFields, which are written after the known field.
 */
namespace dbo200c {
  internal sealed class Tve : TTw<Tve>, TTI, System.IEquatable<Tve>, TTv<Tve> {
    private static readonly TTZ<Tve> _parser = new TTZ<Tve>(() => new Tve());
    private Tkk _unknownFields;
    
    public static TTZ<Tve> Parser {
      get { return _parser; }
    }
    
    public static TDk Descriptor {
      get { return Tue.u().y()[21]; }
    }
    
    TDk TTI.r() {
      return Descriptor;
    }
    
    public Tve() {
    }
    
    public Tve(Tve other) : this() {
      projectNumber_ = other.projectNumber_;
      _unknownFields = Tkk.x(other._unknownFields);
    }
    
    public Tve sW() {
      return new Tve(this);
    }
    
    /// <summary>
    /// The field defaults to empty, which also serves as the unset marker.
    /// </summary>
    private string projectNumber_ = "";
    public string ProjectNumber {
      get { return projectNumber_; }
      set {
        projectNumber_ = TkN.v(value, "value");
      }
    }
    
    public override bool Equals(object other) {
      return Equals(other as Tve);
    }
    
    public bool Equals(Tve other) {
      if (object.ReferenceEquals(other, null)) {
        return false;
      }
      if (object.ReferenceEquals(other, this)) {
        return true;
      }
      if (ProjectNumber != other.ProjectNumber) return false;
      return Equals(_unknownFields, other._unknownFields);
    }
    
    public override int GetHashCode() {
      int hash = 1;
      // With an empty number and no unknown fields, the hash stays 1.
      if (ProjectNumber.Length != 0) hash ^= ProjectNumber.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }
    
    public override string ToString() {
      return TTg.w(this);
    }
    
    public void sX(TTB output) {
      if (ProjectNumber.Length != 0) {
        // Tag 10 is field 1, length-delimited (1 << 3 | 2), and it costs the 1 byte counted in sV.
        output.ry(10);
        output.rn(ProjectNumber);
      }
      if (_unknownFields != null) {
        _unknownFields.g(output);
      }
    }
    
    public int sV() {
      int size = 0;
      if (ProjectNumber.Length != 0) {
        size += 1 + TTB.o(ProjectNumber);
      }
      if (_unknownFields != null) {
        size += _unknownFields.r();
      }
      return size;
    }
    
    public void sM(Tve other) {
      if (other == null) {
        return;
      }
      // Merge copies only a non-empty number, so merging a default instance leaves this one
      // unchanged.
      if (other.ProjectNumber.Length != 0) {
        ProjectNumber = other.ProjectNumber;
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
            // A repeated tag 10 overwrites the earlier value, so the last one in the input wins.
            ProjectNumber = input.Hc();
            break;
          }
        }
      }
    }
    
  }
  
}
