/*
 * Holds a repeated list of Tvu column entries and a kind string. Its copy, equality, hashing,
 * sizing, writing and merging all treat an empty Kind as unset. sX and sV must test the same
 * conditions, because sV predicts the byte count that sX writes. Parsing loops over tags until it
 * reads a zero tag: tag 10 adds to the list, tag 18 sets Kind, and any other tag is kept in
 * _unknownFields so that sX writes it back out.
 */
namespace dbo200c {
  internal sealed class TvJ : TTw<TvJ>, TTI, System.IEquatable<TvJ>, TTv<TvJ> {
    private static readonly TTZ<TvJ> _parser = new TTZ<TvJ>(() => new TvJ());
    private Tkk _unknownFields;
    
    public static TTZ<TvJ> Parser {
      get { return _parser; }
    }
    
    public static TDk Descriptor {
      get { return Tue.u().y()[20]; }
    }
    
    TDk TTI.r() {
      return Descriptor;
    }
    
    public TvJ() {
    }
    
    public TvJ(TvJ other) : this() {
      // The column list is copied with sW, so the copy does not share the list object with the
      // original.
      columns_ = other.columns_.sW();
      kind_ = other.kind_;
      _unknownFields = Tkk.x(other._unknownFields);
    }
    
    public TvJ sW() {
      return new TvJ(this);
    }
    
    /// <summary>
    /// The list codec uses tag 10, which is field 1 with the length-delimited wire type (1 &lt;&lt;
    /// 3 | 2). It builds each element with Tvu.r.
    /// </summary>
    private static readonly TTP<Tvu> _repeated_columns_codec
        = TTD.k<Tvu>(10u, Tvu.r);
    private readonly Tkw<Tvu> columns_ = new Tkw<Tvu>();
    public Tkw<Tvu> Columns {
      get { return columns_; }
    }
    
    private string kind_ = "";
    public string Kind {
      get { return kind_; }
      set {
        kind_ = TkN.v(value, "value");
      }
    }
    
    public override bool Equals(object other) {
      return Equals(other as TvJ);
    }
    
    public bool Equals(TvJ other) {
      if (object.ReferenceEquals(other, null)) {
        return false;
      }
      if (object.ReferenceEquals(other, this)) {
        return true;
      }
      if(!columns_.Equals(other.columns_)) return false;
      if (Kind != other.Kind) return false;
      return Equals(_unknownFields, other._unknownFields);
    }
    
    public override int GetHashCode() {
      int hash = 1;
      // The columns always contribute to the hash, even when the list is empty, but Kind
      // contributes only when it is non-empty. So an instance with no Kind and no unknown fields
      // hashes to 1 ^ the columns hash.
      hash ^= columns_.GetHashCode();
      if (Kind.Length != 0) hash ^= Kind.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }
    
    public override string ToString() {
      return TTg.w(this);
    }
    
    public void sX(TTB output) {
      columns_.T(output, _repeated_columns_codec);
      if (Kind.Length != 0) {
        // Tag 18 is field 2, length-delimited (2 << 3 | 2). This one-byte tag is the 1 in the
        // matching sum in sV.
        output.ry(18);
        output.rn(Kind);
      }
      if (_unknownFields != null) {
        _unknownFields.g(output);
      }
    }
    
    public int sV() {
      int size = 0;
      size += columns_.I(_repeated_columns_codec);
      if (Kind.Length != 0) {
        size += 1 + TTB.o(Kind);
      }
      if (_unknownFields != null) {
        size += _unknownFields.r();
      }
      return size;
    }
    
    public void sM(TvJ other) {
      if (other == null) {
        return;
      }
      // Merging appends the other instance's columns to this list rather than replacing them,
      // while Kind is replaced only by a non-empty value.
      columns_.b(other.columns_);
      if (other.Kind.Length != 0) {
        Kind = other.Kind;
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
            columns_.r(input, _repeated_columns_codec);
            break;
          }
          case 18: {
            Kind = input.Hc();
            break;
          }
        }
      }
    }
    
  }
  
}
