/*
 * Holds a consumer network string, a producer project string and an optional Tvu key, with a
 * parser that fills them from tagged input. The strings are set through their setters, and the key
 * stays null until tag 26 is read.
 */
namespace dbo200c {
  internal sealed partial class TvY : TTw<TvY>, TTI, System.IEquatable<TvY>, TTv<TvY> {
    private static readonly TTZ<TvY> _parser = new TTZ<TvY>(() => new TvY());
    private Tkk _unknownFields;
    
    public static TTZ<TvY> Parser {
      get { return _parser; }
    }
    
    public static TDk Descriptor {
      get { return Tue.u().y()[22]; }
    }
    
    public TvY() {
    }
    
    public TvY sW() {
      return new TvY(this);
    }
    
    private string consumerNetwork_ = "";
    public string ConsumerNetwork {
      get { return consumerNetwork_; }
      set {
        consumerNetwork_ = TkN.v(value, "value");
      }
    }
    
    private string producerProject_ = "";
    public string ProducerProject {
      get { return producerProject_; }
      set {
        producerProject_ = TkN.v(value, "value");
      }
    }
    
    /// <summary>
    /// The key is null until it is set or parsed, and the setter stores whatever it is given
    /// without any check.
    /// </summary>
    private dbo200c.Tvu kmsKey_;
    public dbo200c.Tvu KmsKey {
      get { return kmsKey_; }
      set {
        kmsKey_ = value;
      }
    }
    
    public override bool Equals(object other) {
      return Equals(other as TvY);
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
            ConsumerNetwork = input.Hc();
            break;
          }
          case 18: {
            ProducerProject = input.Hc();
            break;
          }
          case 26: {
            // The key is created only the first time tag 26 is seen. A later tag 26 in the same
            // input is merged into the existing Tvu by input.x instead of replacing it.
            if (kmsKey_ == null) {
              kmsKey_ = new global::dbo200c.Tvu();
            }
            input.x(kmsKey_);
            break;
          }
        }
      }
    }
    
  }
  
}
