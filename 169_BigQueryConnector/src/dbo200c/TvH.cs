/*
 * Holds a record made of three strings, a flag and two enum values. It provides a shared parser, a
 * descriptor, deep copies through the copy constructor and sW, and a text form from TTg.w. Each
 * string setter passes its value through TkN.v before storing it, while the flag and enum setters
 * store the value as given.
 */
namespace dbo200c {
  internal sealed partial class TvH : TTw<TvH>, TTI, System.IEquatable<TvH>, TTv<TvH> {
    private static readonly TTZ<TvH> _parser = new TTZ<TvH>(() => new TvH());
    private Tkk _unknownFields;
    
    public static TTZ<TvH> Parser {
      get { return _parser; }
    }
    
    public static TDk Descriptor {
      // The descriptor is found by position: entry 26 of the list returned by Tue.u().y(). If that
      // list is reordered, this type reports a different descriptor.
      get { return Tue.u().y()[26]; }
    }
    
    public TvH() {
    }
    
    public TvH(TvH other) : this() {
      catalog_ = other.catalog_;
      name_ = other.name_;
      url_ = other.url_;
      virtual_ = other.virtual_;
      lifecycle_ = other.lifecycle_;
      releaseLevel_ = other.releaseLevel_;
      // Unknown fields go through Tkk.x, while every other field is copied by plain assignment.
      _unknownFields = Tkk.x(other._unknownFields);
    }
    
    public TvH sW() {
      return new TvH(this);
    }
    
    private string catalog_ = "";
    public string Catalog {
      get { return catalog_; }
      set {
        catalog_ = TkN.v(value, "value");
      }
    }
    
    private string name_ = "";
    public string Name {
      get { return name_; }
      set {
        name_ = TkN.v(value, "value");
      }
    }
    
    private string url_ = "";
    public string Url {
      get { return url_; }
      set {
        url_ = TkN.v(value, "value");
      }
    }
    
    private bool virtual_;
    public bool Virtual {
      get { return virtual_; }
      set {
        virtual_ = value;
      }
    }
    
    /// <summary>
    /// Both enums default to their zero members, Alpha and Supported.
    /// </summary>
    private Types.Lifecycle lifecycle_ = Types.Lifecycle.Alpha;
    public Types.Lifecycle Lifecycle {
      get { return lifecycle_; }
      set {
        lifecycle_ = value;
      }
    }
    
    private Types.ReleaseLevel releaseLevel_ = Types.ReleaseLevel.Supported;
    public Types.ReleaseLevel ReleaseLevel {
      get { return releaseLevel_; }
      set {
        releaseLevel_ = value;
      }
    }
    
    #region Nested types
    public static class Types {
      public enum Lifecycle {
        /// <summary>
        /// Each TDx string gives a member its upper-case name, which is separate from its numeric
        /// value.
        /// </summary>
        [TDx("ALPHA")] Alpha = 0,
        [TDx("BETA")] Beta = 1,
        [TDx("GA")] Ga = 2,
        [TDx("DEPRECATED")] Deprecated = 3,
      }
      
      public enum ReleaseLevel {
        [TDx("SUPPORTED")] Supported = 0,
        [TDx("TESTING")] Testing = 1,
        [TDx("NOT_SUPPORTED")] NotSupported = 2,
      }
      
    }
    #endregion
    
    public override bool Equals(object other) {
      return Equals(other as TvH);
    }
    
    public override string ToString() {
      return TTg.w(this);
    }
  }
  
}
