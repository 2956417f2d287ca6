/*
 * Wraps one Box API request. Callers set the relative path with m(path), the verb with U and the
 * body with Q, then call m() to send it. The response text is read from G and the status from R.
 * The constructor copies the operation's input item once, so each request made through an instance
 * uses the same copied attributes.
 */
namespace dwo240f
{
  internal class JhE
  {
    private MelmeTro.RSBContext operationContext;
    private MelmeTro.RSBItem requestItem;
    private JZ collector;
    private int statusCode;
    private string body = "";
    private string method = "";
    private string url = "";
    public static string[] djf;
    public static string[] X;

    static JhE()
    {
      JhE.djf = new string[2]
      {
        "/json/message",
        "/json/context_info/errors/*/message"
      };
      JhE.X = new string[1]
      {
        "/json/status"
      };
    }

    public JhE(MelmeTro.RSBContext context)
    {
      this.operationContext = context;
      this.requestItem = context.CreateItem();
      LA.bP(this.operationContext.GetInputItem(), this.requestItem, false);
      LA.oa(this.requestItem, JhE.X, JhE.djf);
    }

    public void m()
    {
      VJ vJ = new VJ(this.requestItem, IO.cQ(this.operationContext));
      vJ.Q("Bearer " + this.requestItem.GetAttr("accesstoken"));
      vJ.H("*/*");
      vJ.G("Expect", "100-Continue");
      vJ.G("Proxy-Connection", "Keep-Alive");
      vJ.jQ(this.url);
      string asUserId = this.operationContext.GetInput("AsUserId");
      if (!LA.Gh(asUserId))
        vJ.G("As-User", asUserId);
      // The collector exists only after m() runs, so calling G earlier throws a
      // NullReferenceException, and R returns 0.
      this.collector = new JZ();
      Ju ju = new Ju(vJ);
      ju.S((Jg) this.collector);
      ju.c(this.body);
      try
      {
        ju.U(this.method);
      }
      finally
      {
        ju.v();
      }
      // statusCode is read after ju.v() in finally, and only when ju.U did not throw.
      this.statusCode = ju.BB();
    }

    public string G()
    {
      string str = this.collector.j();
      return str;
    }

    public void m(string path)
    {
      // path is appended directly after the 2.0 base, for example folders/0/items.
      this.url = "https://api.box.com/2.0/" + path;
    }

    public void U(string requestMethod)
    {
      this.method = requestMethod;
    }

    public void Q(string requestBody)
    {
      this.body = requestBody;
    }

    public int R()
    {
      int num = this.statusCode;
      return num;
    }
  }
}
