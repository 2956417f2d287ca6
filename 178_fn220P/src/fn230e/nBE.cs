/*
 * Shared base for REST operations that send one request through nMH and check the reply for error
 * elements. A subclass calls e (or Y) first, which reads the base URL, builds the client from the
 * connection and registers this object with nMH. It then sets the URL and body, sends, and may
 * call U to raise an EP from the reply or m to read it as text.
 */
using System;

namespace fn230e {
  internal class nBE : nBW {

    protected internal nMH n;
    protected internal nz o;
    protected internal string X;

    /// <summary>
    /// Y derives the content type from the format flag, so Y(obj, true) uses application/xml.
    /// </summary>
    public void Y(Ofn obj, bool bXML) { e(obj, bXML, (bXML ? "application/xml" : "application/json")); }
    public void e(Ofn obj, bool bXML, string contenttype) {

      this.c = obj;
      this.r = bXML;
      this.D = this.c.ir("baseurl");
      this.cyp = this.c.aT();
      this.o = Qu.xQ((yx)this.c.iW("connection"));

      this.o.X("application/" + (bXML ? "xml" : "json"));
      this.o.MK(contenttype);

      // Bearer is the default scheme; a UseNewOAuthVersion value that aB.Md reads as true switches
      // the prefix to OAuth.
      if (!aB.Md(obj.ir("UseNewOAuthVersion"), false)) {
        this.o.MM("Bearer " + obj.ir("accesstoken"));
      } else {
        this.o.MM("OAuth " + obj.ir("accesstoken"));
      }

      SetErrorPaths();

      this.n = new nMH(this.o, null);
      this.n.R(this);

    }
    private void SetErrorPaths() {
      OdG<string, string[]> paths = new OdG<string, string[]>();

      // Only the XML set gets an errorcodepath entry; JSON replies are matched on message paths
      // alone.
      if (this.r)
        paths.dW("errormessagepath", new string[] { "/Error", "/Error/Server-Time", "/Error/Message" });
      else
        paths.dW("errormessagepath", new string[] { "/json/Message", "json/Error/Message", "json/detail" });

      if (this.r)
        paths.dW("errorcodepath", new string[] { "/Error/Id" });

      this.o.MC(paths);
    }
    protected internal void U() { Od json; WSP xml; EP error; if (this.r) { xml = new WSP(); xml.G(true); xml.LX("CacheContent=False"); xml.LX("Charset=utf-8"); xml.vG(m()); error = FindXmlError(xml); } else { json = new Od(); json.U(true); json.a("CacheContent=False"); json.a("Charset=utf-8"); json.e(m()); error = FindJsonError(json); } if (error != null) throw error; }
    protected internal string m() {
      byte[] a = this.n.B();
      string s = aB.n(a, 0, a.Length, "utf-8");
      return s;
    }
    private EP FindXmlError(WSP xml) {
      nOu<string> names = this.o.kO();
      for (int i = 0; i < names.G(); i++) {
        string name = names.O(i);
        if (xml.LS(name)) {
          string pd = name;
          string po = null;
          // A name with '@' before its last character is split into an element path and the text
          // after it, e.g. '/Error@code' gives pd '/Error' and po 'code'. A trailing '@' leaves
          // the name unsplit.
          if (name.IndexOf('@') > -1 && name.IndexOf('@') < name.Length - 1) {
            pd = nnE.S(name, 0, name.IndexOf('@'));
            po = nnE.D(name, name.IndexOf('@') + 1);
          }
          if (xml.LS(pd)) {
            xml.Lj(pd);
            string val = "";
            if (po != null)
              val = aB.Vk(xml.LY(po));
            else
              val = aB.Vk(xml.l());
            // The first name yielding a non-empty value becomes an EP with code 500; if none
            // matches, null is returned.
            if (!aB.yj(val))
              return new EP("500", val);
	} // if LS(pd)
        } // if LS(name)
            } // for
      return null;
    }
    private EP FindJsonError(Od json) {
      nOu<string> names = this.o.kO();
      for (int i = 0; i < names.G(); i++) {
        string name = names.O(i);
        if (json.I(name)) {
          json.B(name);
          string val = aB.SW(json.B(), true);
          if (!aB.yj(val))
            return new EP("500", val);
	} // if 
            } // for
      return null;
    }
    public void Tc(int pos, byte[] bField, EP eRetVal) { if (eRetVal != null) throw eRetVal; }
    /// <summary>
    /// Any content type without application/json is handled as XML, e.g. text/plain sets X to
    /// application/xml and r to true.
    /// </summary>
    public void aM(string dl) {
      if (aB.gn(dl, "application/json", true)) {
        this.X = "application/json";
        this.r = false;
      } else {
        if (aB.gn(dl, "text/xml", true))
          this.X = "text/xml";
        else
          this.X = "application/xml";

        this.r = true;
      }
    }
    protected internal Ofn c = null;
    protected internal nVB cyp = null;
    protected internal string D = "";
    protected internal bool r = false;
  }
}
