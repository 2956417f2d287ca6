/*
 * Holds an id string, a Tvu column reference and a TPr policy, with a parser that reads tags 10,
 * 18 and 26 into them. The two nested fields start null and are created the first time their tag
 * appears during parsing.
 */
namespace dbo200c {
  internal sealed partial class Tvg : TTw<Tvg>, TTI, System.IEquatable<Tvg>, TTv<Tvg> {
    private static readonly TTZ<Tvg> _parser = new TTZ<Tvg>(() => new Tvg());
    private Tkk _unknownFields;
    
    public static TTZ<Tvg> Parser {
      get { return _parser; }
    }
    
    public static TDk Descriptor {
      get { return Tue.u().y()[23]; }
    }
    
    public Tvg() {
    }
    
    public Tvg sW() {
      return new Tvg(this);
    }
    
    private string id_ = "";
    public string Id {
      get { return id_; }
      set {
        id_ = TkN.v(value, "value");
      }
    }
    
    /// <summary>
    /// The setter stores the instance it is given as is, with no null check or copy.
    /// </summary>
    private dbo200c.Tvu columnReference_;
    public dbo200c.Tvu ColumnReference {
      get { return columnReference_; }
      set {
        columnReference_ = value;
      }
    }
    
    private dbo200c.TPr policy_;
    public dbo200c.TPr Policy {
      get { return policy_; }
      set {
        policy_ = value;
      }
    }
    
    public override bool Equals(object other) {
      return Equals(other as Tvg);
    }
    
    public override string ToString() {
      return TTg.w(this);
    }
    
    public void sM(TTk input) {
      uint tag;
      while ((tag = input.u()) != 0) {
        switch(tag) {
          default:
            _unknownFields = Tkk.n(_unknownFields, input);
            break;
          case 10: {
            Id = input.Hc();
            break;
          }
          case 18: {
            // The reference is created only the first time tag 18 is seen, so repeated tag 18
            // entries are merged into one Tvu through input.x.
            if (columnReference_ == null) {
              columnReference_ = new global::dbo200c.Tvu();
            }
            input.x(columnReference_);
            break;
          }
          case 26: {
            // This follows the same create-once-then-merge pattern as the column reference, here
            // for tag 26, which is field 3.
            if (policy_ == null) {
              policy_ = new global::dbo200c.TPr();
            }
            input.x(policy_);
            break;
          }
        }
      }
    }
    
  }
  
}
