/*
 * Defines a container mapping strings to lists, and a flat record whose key k is derived from H, p
 * and c. M derives k in place. L copies every other field onto a target and then derives the
 * target's k from the copied values, so no separate call to M is needed after L.
 */
using System;

namespace dno220A
{
  sealed class BlZ
  {
    public UEM<string, UGl<UHE>> H = new UEM<string, UGl<UHE>>();
  }

  sealed class BRS
  {
    public string H = "";
    public string p = "";
    public string b = "";
    public string O = "";
    public string G = "";
    public string djq = "";
    public string y = "";
    public string E = "";
    public string c = "";
    public string q = "";
    public string t = "";
    public string a = "";
    public string V = "";
    public string N = "";
    public string W = "";
    public string U = "";
    /// <summary>
    /// Only M and L assign this, so it always reflects H, p and c at the time of the last call.
    /// </summary>
    public string k = "";
    public bool djr = false;
    public bool R = true;
    public bool djs = false;
    public bool o = false;
    public bool P = false;
    public bool l = false;
    public bool djt = true;

    public void M()
    {
      string name = this.H;
      // Because && binds tighter than ||, this is false only when H ends with "_name" and either c
      // is one of the four special kinds or p ends with ",name". For example, H "Abc_name" with c
      // "_image" yields k "abc".
      bool check = !c.Equals("_multipleSelect") && !c.Equals("_document") && 
          !c.Equals("_image") && !c.Equals("_listRecord") && 
          !this.p.EndsWith(",name") || !this.H.EndsWith("_name");

      if (!check)
        k = name.ToLower().Substring(0, name.LastIndexOf('_'));
      else
      {
        // This is false when H has an underscore after index 0 and p has a dot after index 0, or
        // when c is special and H contains an underscore. For example, H "Abc_id" with p "x.y"
        // gives "abc", while H "Abc" gives "abc" unchanged.
        check = (this.H.IndexOf('_') <= 0 || this.p.IndexOf('.') <= 0) && 
            (!c.Equals("_multipleSelect") && !c.Equals("_document") && 
            !c.Equals("_image") && !c.Equals("_listRecord") || 
            !(this.H.IndexOf('_') > -1));

        if (!check)
          k = name.ToLower().Substring(0, name.LastIndexOf('_'));
        else
          k = this.H.ToLower();
      }
    }

    /// <summary>
    /// Copies every field except k into target, then sets target.k from the copied values, so the key
    /// lands on target.
    /// </summary>
    public void L(BRS target)
    {
      target.H = this.H;
      target.a = a;
      target.b = b;
      target.V = V;
      target.N = this.N;
      target.p = this.p;
      target.O = O;
      target.G = this.G;
      target.djq = djq;
      target.y = this.y;
      target.E = this.E;
      target.c = c;
      target.q = this.q;
      target.t = t;
      target.W = this.W;
      target.R = this.R;
      target.djs = djs;
      target.o = this.o;
      target.P = P;
      target.l = this.l;
      target.djt = djt;
      target.djr = djr;
      target.U = this.U;
      string name = target.H;
      // These are the same two tests as in M, evaluated on the values just copied into target.
      bool check = !target.c.Equals("_multipleSelect") && !target.c.Equals("_document") && !target.c.Equals("_image") && !target.c.Equals("_listRecord") && !target.p.EndsWith(",name") || !target.H.EndsWith("_name");

      if (!check)
        target.k = name.ToLower().Substring(0, name.LastIndexOf('_'));
      else
      {
        check = (this.H.IndexOf('_') <= 0 || this.p.IndexOf('.') <= 0) && (!c.Equals("_multipleSelect") && !c.Equals("_document") && !c.Equals("_image") && !c.Equals("_listRecord") || !(this.H.IndexOf('_') > -1));

        if (!check)
          target.k = name.ToLower().Substring(0, name.LastIndexOf('_'));
        else
          target.k = this.H.ToLower();
      }
    }
  }
}
