namespace ixberia {
  internal class IHs {
    public IHs() {
    }

    public override string ToString() {
      string result = F(true);
      return result;
    }

    public string F(bool encode) {
      string baseUrl = H(encode);
      IVq builder = new IVq(baseUrl);
      string query = d(encode);
      if ((!OG.BU(query))) builder.PD("?").PD(query);
      string result = builder.ToString();
      return result;
    }

    public string H(bool encode) {
      IVq builder = new IVq();
      if (!(scheme == null)) builder.PD(scheme).PD("://");
      string authority = n();
      if (!(authority == null)) builder.PD(authority);
      string path = x(encode);
      builder.PD(path);
      string result = builder.ToString();
      return result;
    }

    public string x(bool encode) {
      GqI<string> segments;
      // Encoding fills a new list, so the stored segments keep their raw text.
      if (encode) {
        segments = new GqI<string>(pathSegments.ek());
        using (IYX<string> items = pathSegments.a()) {
          while (items.MoveNext()) {
            string segment = items.get_Current();
            segments.Add(OG.BD(segment));
          }
        }
      } else {
        segments = pathSegments;
      }
      IVq builder = new IVq();
      // With no segments the path is empty, and it becomes a lone slash when trailingSlash is set.
      if (segments.ek() != 0) builder.PD("/").PD(OG.hV("/", segments));
      if (trailingSlash) builder.PD("/");
      string result = builder.ToString();
      return result;
    }

    public string d(bool encode) {
      IVq builder = new IVq();
      string[] keys = OG.hU(this.queryParameters);
      for (int index = 0; index < keys.Length; index++) {
        string key = keys[index];
        string value = queryParameters.u(key);
        string encodedKey = encode ? OG.BD(key) : key;
        string encodedValue = encode ? OG.BD(value) : value;
        builder.PD(encodedKey).PD("=").PD(encodedValue).PD("&");
      }
      // Drops the final '&'; with no pairs the builder is empty and nothing is removed.
      if (builder.H() != 0) builder.d(builder.H() - 1);
      string result = builder.ToString();
      return result;
    }

    public string n() {
      string result;
      if ((host == null)) result = null;
      else if ((port < 0)) result = host;
      else result = host + (":" + port);
      return result;
    }

    private string scheme;
    private string host;
    /// <summary>
    /// A negative port means none, and n then returns the host without ':port'.
    /// </summary>
    private int port = -1;
    private readonly GqI<string> pathSegments = new GqI<string>();
    private readonly WNL<string, string> queryParameters = new WNL<string, string>();
    private bool trailingSlash = false;

}
}
