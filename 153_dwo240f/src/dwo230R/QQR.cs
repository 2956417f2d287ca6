using MelmeTro;

namespace dwo230R {
  /// <summary>
  /// This class parses a namedKVPair string into items.
  /// </summary>
  sealed class QQR : Qx {

    private Gj parser;

    internal QQR(RSBContext context) {
      parser = new Gj(context);
      parser.Uo(false);
      parser.UB(10);
      parser.UE(this);
    }

    /// <summary>
    /// Parses the given named key/value pairs.
    /// </summary>
    /// <param name="namedKVPair"> parameter value in name value pair format.</param>
    internal void setNamedKVPair(string namedKVPair) {
      parser.W(namedKVPair);
    }



    private BmU<RSBItem> result = new BmU<RSBItem>();

    internal BmU<RSBItem> getItem() {
      BmU<RSBItem> ret = result;
      return ret;
    }

    public void jt(RSBContext c) {
    }

    public void jx(BmU<RSBItem> c) {
      result.R(c);
    }
  }
}
