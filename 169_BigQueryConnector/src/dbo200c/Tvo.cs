/*
 * Holds a table name and a start index of type TTT. It provides a shared parser, a descriptor
 * lookup, copies through the copy constructor and sW, and a text form from TTg.w.
 */
namespace dbo200c {
  internal sealed partial class Tvo : TTw<Tvo>, TTI, System.IEquatable<Tvo>, TTv<Tvo> {
    private static readonly TTZ<Tvo> _parser = new TTZ<Tvo>(() => new Tvo());
    private Tkk _unknownFields;
    
    public static TTZ<Tvo> Parser {
      get { return _parser; }
    }
    
    public static TDk Descriptor {
      // The descriptor is entry 25 of the list returned by Tue.u().y().
      get { return Tue.u().y()[25]; }
    }
    
    TDk TTI.r() {
      return Descriptor;
    }
    
    public Tvo() {
    }
    
    public Tvo(Tvo other) : this() {
      tableName_ = other.tableName_;
      startIndex_ = other.startIndex_;
      _unknownFields = Tkk.x(other._unknownFields);
    }
    
    public Tvo sW() {
      return new Tvo(this);
    }
    
    private string tableName_ = "";
    public string TableName {
      get { return tableName_; }
      set {
        tableName_ = TkN.v(value, "value");
      }
    }
    
    /// <summary>
    /// The field starts from TTT.F(), and the setter passes new values through TkN.v, just as the
    /// table name setter does.
    /// </summary>
    private TTT startIndex_ = TTT.F();
    public TTT StartIndex {
      get { return startIndex_; }
      set {
        startIndex_ = TkN.v(value, "value");
      }
    }
    
    public override bool Equals(object other) {
      return Equals(other as Tvo);
    }
    
    public override string ToString() {
      return TTg.w(this);
    }
  }
  
}
