/*
 * Wraps a context and reads its connection, query, state store, page provider and rows@next value
 * once, at construction, so later changes to those context entries are not seen through this
 * object.
 */
namespace ixberia {
  internal class IKF {
    private IIG context;
    private jU connection;
    private GZU query;
    private GIR stateStore;
    private GWA pageProvider;
    private string nextPage;

    public IKF(IIG source) {
      context = source;
      connection = (jU)source.Aq("connection");
      query = (GZU)source.Aq("query");
      stateStore = (GIR)source.Aq("statestore");
      pageProvider = (GWA)source.Aq("pageProvider");
      // A non-empty value lets IKA resume a stored iterator.
      nextPage = source.AT("rows@next");
    }

    public IIG G() {
      IIG result = context;
      return result;
    }

    public jU c() {
      jU result = connection;
      return result;
    }

    public GZU m() {
      GZU result = query;
      return result;
    }

    public string y() {
      string result = nextPage;
      return result;
    }
  }
}
